/*
 * Loads scanner configurations from XML files and finds which locally stored plug-in version
 * matches a scanner model, a firmware string or a pair of models. When nothing matches, it falls
 * back to placeholder objects marked unavailable. GetScanner reads a config file and resolves its
 * plug-in through GetPlugin. It then builds a Scanner from that plug-in and overwrites parameter
 * values, ADF and DL parsing rule names and config options with what the file holds. The plug-in
 * lookups query pluginManager and call FillCapabilities on a found version before its firmware
 * download capability is read or adjusted. Plug-in import, image setting download, compatibility
 * grading and a refresh of the local plug-in list sit alongside; several of these methods catch
 * exceptions and return a status code or fallback value instead of rethrowing.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Linq;
using System.ServiceProcess;
using System.IO;

using NGSolutionGlobals;
using NGReportGenAPI;
using NGVendorAPI;
using NGSynapseCodec;
using NGDLParsingCodec;
using NGEmailClient;
using NGStatistics;
using NGScannerCommunication;
using NGWebServiceManager;
using NGADFMachine;
using NGPluginManager;
using NGSFDManager;


using System.Windows.Forms;

namespace DorriLia
{
    public partial class ApplicationManager : NGSolutionGlobals.IScannerDataProvider
    {
        #region Public member functions

        /// <summary>
        /// Retrieve the scanner config object from some file stored locally
        /// </summary>
        /// <param name="FilePath">The full file path(including file name) of the local file</param>
        /// <returns></returns>
        public Scanner GetScanner(string FilePath, bool UpdateRecentFilelist)
        {
            // A missing file does not throw here: it yields an empty Scanner that keeps the path
            // and carries the FileNotFoundInRSMFile state.
            if (!File.Exists(FilePath)) return new Scanner(string.Empty, string.Empty, string.Empty)
            {
                ConfigFileName = FilePath,
                State = GlobalEnumerations.ScannerObjectStates.FileNotFoundInRSMFile
            };

            // The extension test goes through ToLower, so "X.STGCFG" is also handed to the SFD
            // reader, together with the recent-file flag.
            if (Path.GetExtension(FilePath).ToLower() == ".stgcfg")
                return GetScannerFromSFDConfig(FilePath, UpdateRecentFilelist);

            // Only files that IsValidFile accepts as device config files are parsed; any other
            // return code gives the InvalidConfigFile result in the else branch.
            if (IsValidFile(FilePath, GlobalEnumerations.FileTypes.DeviceConfigFile) == GlobalEnumerations.IOReturnCodes.Success)
            {
                try
                {
                    XmlDocument Doc = new XmlDocument();
                    // With the resolver cleared, XmlDocument does not fetch external DTDs or
                    // entities that the file refers to while loading.
                    Doc.XmlResolver = null;
                    Doc.Load(FilePath);

                    XmlNode Root = Doc.DocumentElement;


                    ScannerPlugInVersion pluginVersion;

                    // PluginState decides below whether a scanner is built; pluginVersion is the plug-in
                    // version found for the name in metadata/plug-in, and a missing node throws
                    // and ends in the InvalidConfigFile result.
                    GlobalEnumerations.PluginStates PluginState = GetPlugin(Root.SelectSingleNode("metadata/plug-in").InnerText, out pluginVersion);
                    // Both a missing version object and, in the next check, a version flagged
                    // IsAvailable false end the load with NGPluginNotAvailable before the plug-in
                    // state is examined.
                    if (pluginVersion == null)
                        return new Scanner()
                        {
                            State = GlobalEnumerations.ScannerObjectStates.NGPluginNotAvailable
                        };

                    if (pluginVersion.IsAvailable == false)
                        return new Scanner()
                    {
                        State = GlobalEnumerations.ScannerObjectStates.NGPluginNotAvailable
                    };


                    Scanner scanner;
                    // Return the scanner object
                    switch (PluginState)
                    {

                        // SetPluginInConfig, Exist and UpdatedImported all build the Scanner from
                        // the plug-in version in the same way and differ only in the PluginState
                        // copied onto it. Every other state, named or not, returns
                        // NGPluginNotAvailable.
                        case GlobalEnumerations.PluginStates.SetPluginInConfig:
                            scanner = GetScanner(pluginVersion);
                            scanner.PluginState = PluginState;

                            break;
                        case GlobalEnumerations.PluginStates.Exist:
                        case GlobalEnumerations.PluginStates.UpdatedImported:
                            scanner = GetScanner(pluginVersion);
                            scanner.PluginState = PluginState;

                            break;

                        default:
                        case GlobalEnumerations.PluginStates.InternalError:
                        case GlobalEnumerations.PluginStates.ScannerPluginFileInvalid:
                            return new Scanner()
                            {
                                State = GlobalEnumerations.ScannerObjectStates.NGPluginNotAvailable
                            };
                    }


                    // These metadata nodes are required: a missing one makes SelectSingleNode
                    // return null, the InnerText access throws, and the outer catch returns
                    // InvalidConfigFile.
                    scanner.ConfigName = Root.SelectSingleNode("metadata/config-name").InnerText;
                    scanner.ConfigFileVersion = Root.SelectSingleNode("metadata/config-version").InnerText;
                    scanner.Notes = Root.SelectSingleNode("metadata/config-notes").InnerText;
                    scanner.ConfigFileName = FilePath;

                    try
                    {
                        // Get the last modified date for this config file
                        System.IO.FileInfo fi = new System.IO.FileInfo(FilePath);

                        scanner.ConfigFileModifiedDate = fi.LastWriteTime;
                    }
                    catch (Exception ex)
                    {
                        // If the file's write time can't be read, the date falls back to
                        // DateTime.MinValue rather than failing the load.
                        scanner.ConfigFileModifiedDate = DateTime.MinValue;
                    }

                    scanner.ConfigFileVersion = Root.SelectSingleNode("metadata/config-version").InnerText;

                    #region Process Attribute Settings
                    // Each child of attrib_list must contain id and value nodes; a child missing
                    // either makes InnerText throw, and the whole load ends as InvalidConfigFile.
                    XmlNodeList AttrSettings = Root.SelectNodes("attrib_list/*");

                    foreach (XmlNode attr in AttrSettings)
                    {
                        // Only ids already defined in the plug-in's RawParameterDictionary are
                        // applied; unknown ids are skipped without notice.
                        if (scanner.RawParameterDictionary.ContainsKey(attr.SelectSingleNode("id").InnerText))
                        {
                            // Flag ("F") values are compared case-insensitively with "true":
                            // "True" becomes "1", and any other text, even "1", becomes "0". A
                            // text ("S") value stored as "Lobby   '" is set as "Lobby". The USB
                            // config name parameter, and values with no closing quote, are set
                            // exactly as stored.
                            if (scanner.RawParameterDictionary[attr.SelectSingleNode("id").InnerText].ValueType == "F")
                                scanner.RawParameterDictionary[attr.SelectSingleNode("id").InnerText].SetCurrentValue(attr.SelectSingleNode("value").InnerText.ToLower() == "true" ? "1" : "0");
                            // A text value is read without the padding and the "'" that the save adds to it.
                            else if (scanner.RawParameterDictionary[attr.SelectSingleNode("id").InnerText].ValueType == "S" && attr.SelectSingleNode("id").InnerText != GlobalConstants.USB_CONFIG_NAME_PARAMETER && attr.SelectSingleNode("value").InnerText.EndsWith("'"))
                                scanner.RawParameterDictionary[attr.SelectSingleNode("id").InnerText].SetCurrentValue(attr.SelectSingleNode("value").InnerText.Substring(0, attr.SelectSingleNode("value").InnerText.Length - 1).TrimEnd(' '));
                            else
                                scanner.RawParameterDictionary[attr.SelectSingleNode("id").InnerText].SetCurrentValue(attr.SelectSingleNode("value").InnerText);
                        }
                    }

                    // When present, display-adf-buffer is applied to parameter 392 after the
                    // attribute list, so it wins over any 392 entry in attrib_list.
                    if (Root.SelectSingleNode("display-adf-buffer") != null && scanner.RawParameterDictionary.ContainsKey("392"))
                    {                        
                        scanner.RawParameterDictionary["392"].SetCurrentValue(Root.SelectSingleNode("display-adf-buffer").InnerText);                                                                  
                    }

                    #endregion

                    //Process extended parameter list
                    XmlNodeList ExtAttrSettings = Root.SelectNodes("extended_attrib_list/*");

                    // Extended attributes follow the same conversion rules and run after the main
                    // list, so an id present in both lists ends with the extended value.
                    foreach (XmlNode attr in ExtAttrSettings)
                    {
                        if (scanner.RawParameterDictionary.ContainsKey(attr.SelectSingleNode("id").InnerText))
                        {
                            if (scanner.RawParameterDictionary[attr.SelectSingleNode("id").InnerText].ValueType == "F")
                                scanner.RawParameterDictionary[attr.SelectSingleNode("id").InnerText].SetCurrentValue(attr.SelectSingleNode("value").InnerText.ToLower() == "true" ? "1" : "0");
                            // A text value is read without the padding and the "'" that the save adds to it.
                            else if (scanner.RawParameterDictionary[attr.SelectSingleNode("id").InnerText].ValueType == "S" && attr.SelectSingleNode("id").InnerText != GlobalConstants.USB_CONFIG_NAME_PARAMETER && attr.SelectSingleNode("value").InnerText.EndsWith("'"))
                                scanner.RawParameterDictionary[attr.SelectSingleNode("id").InnerText].SetCurrentValue(attr.SelectSingleNode("value").InnerText.Substring(0, attr.SelectSingleNode("value").InnerText.Length - 1).TrimEnd(' '));
                            else
                                scanner.RawParameterDictionary[attr.SelectSingleNode("id").InnerText].SetCurrentValue(attr.SelectSingleNode("value").InnerText);
                        }
                    }

                    // Process Synapse attribute
                    try
                    {
                        // The Synapse buffer is decoded with an empty string as the second
                        // argument. Any failure is ignored and leaves the parameters as loaded
                        // above.
                        DecodeSynapseBuffer(scanner, string.Empty);
                    }
                    catch { }

                    // ADF rules and their names are handled in their own try, so a failure there
                    // does not stop the scanner load; names assigned before the failure stay set.
                    try
                    {

                        // Process ADF rules
                        processADF(scanner);

                        // Get the Rule Names

                        Dictionary<int, ADFRuleSet> RuleSets = scanner.ADFParameterCat.RuleSets;
                        // Names are matched by position, not by id: the counter i runs across all
                        // rule sets in the dictionary's enumeration order. With three names and
                        // two rule sets of two rules each, the first three rules get the names and
                        // the fourth becomes "Untitled"; extra names are ignored.
                        XmlNodeList RuleNames = Root.SelectNodes("rule-names/*");

                        int i = 0;

                        foreach (ADFRuleSet RuleSet in RuleSets.Values)
                        {
                            foreach (ADFRule rule in RuleSet.Rules)
                            {
                                if (i < RuleNames.Count)
                                {
                                    rule.Name = RuleNames[i].InnerText;
                                    i++;
                                }
                                else
                                    rule.Name = "Untitled";
                            }
                        }
                    }
                    catch (Exception ex)
                    { }

                    // DL parsing rules are read only when the plug-in defines parameter 646. Their
                    // names come from dlp-rule-names by position, as with ADF rule names, and any
                    // error here is ignored.
                    try
                    {
                        // Process DL Parsing rules
                        if (scanner.RawParameterDictionary.ContainsKey("646"))
                        {
                            processDLP(scanner);

                            // Get the Rule Names  
                            XmlNodeList RuleNames = Root.SelectNodes("dlp-rule-names/*");

                            int i = 0;
                            // A rule beyond the number of stored names is named "Untitled"; with
                            // no dlp-rule-names node at all, every rule gets that name.
                            foreach (NGSolutionGlobals.DLParsingRule rule in scanner.DLParsingParameterCat.Rules)
                            {
                                if (i < RuleNames.Count)
                                {
                                    rule.RuleName = RuleNames[i].InnerText;
                                    i++;
                                }
                                else
                                    rule.RuleName = "Untitled";
                            }
                        }
                    }
                    catch (Exception ex)
                    { }

                    //Process Scanner Configed Option list
                    if (Root.SelectSingleNode("/scannerconfig/metadata/config-options") != null)
                    {
                        // The absolute XPath matches only when the document element is named
                        // scannerconfig. Each option needs an id attribute; a missing one throws
                        // and the outer catch returns InvalidConfigFile. Ids not in
                        // ConfigOptionsDictionary are skipped, and the option's inner XML, not
                        // just its text, becomes the current value.
                        foreach (XmlNode option in Root.SelectNodes("/scannerconfig/metadata/config-options/child::*"))
                        {
                            if (scanner.ConfigOptionsDictionary.ContainsKey(option.Attributes["id"].Value))
                                scanner.ConfigOptionsDictionary[option.Attributes["id"].Value].SetCurrentValue(option.InnerXml);
                        }
                    }

                    // Update Recent file list
                    if (UpdateRecentFilelist)
                    {
                        try
                        {
                            // Failures while updating the recent-file list are swallowed and do
                            // not fail the load. The entry records the file's last access time,
                            // not its write time.
                            Resources.UpdateRecentFileList(new FileItem(
                                GlobalEnumerations.FileTypes.DeviceConfigFile,
                                scanner.ConfigName,
                                scanner.ConfigFileVersion,
                                FilePath,
                                scanner.Family,
                                System.IO.File.GetLastAccessTime(FilePath)
                                ));
                        }
                        catch (Exception ex)
                        { }
                    }

                    // The flag is cleared after all values are applied, so the returned scanner
                    // starts with IsCableSettingChanged false.
                    scanner.IsCableSettingChanged = false;

                    return scanner;
                }
                catch (Exception ex)
                {
                    // Any exception not caught by the inner blocks, such as a missing required
                    // node or malformed XML, gives an empty Scanner in the InvalidConfigFile state
                    // that keeps the path.
                    return new Scanner(string.Empty, string.Empty, string.Empty)
                    {
                        ConfigFileName = FilePath,
                        State = GlobalEnumerations.ScannerObjectStates.InvalidConfigFile
                    };
                }
            }
            else
            {
                return new Scanner(string.Empty, string.Empty, string.Empty)
                {
                    ConfigFileName = FilePath,
                    State = GlobalEnumerations.ScannerObjectStates.InvalidConfigFile
                };
            }
        }

        /// <summary>
        /// Get a scanner object based on the model name
        /// </summary>
        /// <param name="Model"></param>
        /// <returns></returns>
        public ScannerModel GetScannerModel(string Model)
        {
            // remove the "-" and subsequent
            if (Model.IndexOf('-') >= 0)
                return new ScannerModel(Model.Substring(0, Model.IndexOf('-')), Model);
            else
            {
                // With a dash, the part before the first dash is used, so "AB1234-XY" gives
                // "AB1234". Without a dash, names shorter than six characters, such as "ABC", are
                // kept whole so the six-character Substring below stays in range.
                if (Model.Length < 6)
                    return new ScannerModel(Model, Model);

                // Longer names without a dash are cut to six characters, so "ABCDEFGH" becomes
                // "ABCDEF"; the untouched name is always passed as the second argument.
                return new ScannerModel(Model.Substring(0, 6), Model);
            }
        }

        /// <summary>
        /// Get plug-in group based on the plug-in name.
        /// </summary>
        /// <param name="PluginName">The plug-in name</param>
        /// <returns></returns>
        public ScannerPlugInVersion GetScannerPluginVersion(string PluginName)
        {
            // A name without a dash can't give a model prefix and gets a placeholder version with
            // IsAvailable false and an empty family. The same placeholder comes back when nothing
            // matches or a step throws.
            try
            {
                ScannerPlugInVersion PluginVersion = new ScannerPlugInVersion();

                if (PluginName.IndexOf('-') == -1)
                {
                    PluginVersion.IsAvailable = false;
                    PluginVersion.Family = "";
                    return PluginVersion;
                }

                // The text before the first dash selects the model, so "AB12-Std" searches model
                // "AB12". Every version of each plug-in for that model is then compared with the
                // full name through FullNameEx, and the first exact, case-sensitive match is
                // returned.
                string ScannerModelName = PluginName.Substring(0, PluginName.IndexOf('-'));

                List<ScannerPlugIn> PlugIns = pluginManager.GetLocalPluginListByModel(ScannerModelName);

                foreach (ScannerPlugIn PlugIn in PlugIns)
                {
                    foreach (ScannerPlugInVersion Item in PlugIn.ScannerPlugInVersionList.Values)
                    {
                        if (Item.FullNameEx == PluginName)
                            return Item;
                    }
                }
                PluginVersion.IsAvailable = false;
                PluginVersion.Family = "";
                return PluginVersion;
            }
            catch (Exception ex)
            {
                return new ScannerPlugInVersion()
                {
                    IsAvailable = false,
                    Family = ""
                };
            }



        }

        public ScannerPlugInVersion GetScannerPluginVersion(string Model, string Firmware)
        {
            // Delegates to the three-argument overload with an empty combined firmware string.
            return GetScannerPluginVersion(Model, Firmware, "");
        }

        /// <summary>
        /// Get a combined firmware version for the material handling accessory
        /// </summary>
        /// <param name="Model">The combined model</param>
        /// <param name="Firmware"></param>
        /// <param name="CombinedFirmware"></param>
        /// <returns></returns>
        public ScannerPlugInVersion GetCombinedScannerPluginVersion(string Model, string Firmware, string CombinedFirmware, string SecondaryModel, string SecondaryFirmware, int BluetoothState)
        {
            // retValue and plugInAvailable are shared by five search stages that run in order.
            // Each stage runs only when the earlier ones found nothing, so the first stage that
            // sets plugInAvailable decides the result.
            ScannerPlugInVersion retValue = new ScannerPlugInVersion();
            bool plugInAvailable = false;

            try
            {
                //First, does the master scan engine firmware associate with the secondary firmware?
                List<ScannerPlugIn> PrimaryPluginList = pluginManager.GetLocalPluginListByModelFirmware(Model.Trim(), Firmware.Trim());
                // Both lists are looked up by model and firmware with surrounding spaces trimmed;
                // the secondary list is only used in stage three.
                List<ScannerPlugIn> SecondaryPluginList = pluginManager.GetLocalPluginListByModelFirmware(SecondaryModel.Trim(), SecondaryFirmware.Trim());

                foreach (ScannerPlugIn iPlugin in PrimaryPluginList)
                {
                    // Stage one takes the first primary-side plug-in that lists the secondary
                    // model and whose latest version includes the secondary firmware among its
                    // firmware components.
                    if (iPlugin.Models.Contains(SecondaryModel.Trim()) && iPlugin.LatestPlugIn.FirmwareComponents.Values.Contains(SecondaryFirmware.Trim()))
                    {
                        retValue = iPlugin.LatestPlugIn;
                        plugInAvailable = true;
                        break;
                    }
                }

                //Secondly, if not found above, search the available plugins using spectra model
                if (!plugInAvailable)
                {
                    // Stage two loosens stage one: it takes the first primary-side plug-in that
                    // lists the secondary model, whatever that plug-in's firmware components are.
                    foreach (ScannerPlugIn iPlugin in PrimaryPluginList)
                    {
                        if (iPlugin.Models.Contains(SecondaryModel.Trim()))
                        {
                            retValue = iPlugin.LatestPlugIn;
                            plugInAvailable = true;
                            break;

                        }
                    }
                }

                //Thirdly, if not found above, and SecondaryFirmware is found to associate with the primary model, then list the combined plugins using the primary model with secondary model
                if (!plugInAvailable)
                {
                    // Stage three searches from the secondary side: it takes the first plug-in
                    // found for the secondary model and firmware that also lists the primary
                    // model.
                    foreach (ScannerPlugIn iPlugin in SecondaryPluginList)
                    {
                        if (iPlugin.Models.Contains(Model.Trim()))
                        {
                            retValue = iPlugin.LatestPlugIn;
                            plugInAvailable = true;
                            break;
                        }
                    }
                }

                //Finally if not found using combined models, list the combined plugins with the primary model
                if (!plugInAvailable)
                {
                    // Stage four ignores firmware and searches every local plug-in of the primary
                    // model. There is no break, so the last plug-in listing the secondary model is
                    // the one kept.
                    List<ScannerPlugIn> AvailablePlugins = pluginManager.GetLocalPluginListByModel(Model.Trim());
                    foreach (ScannerPlugIn iPlugin in AvailablePlugins)
                    {
                        if (iPlugin.Models.Contains(SecondaryModel.Trim()))
                        {
                            retValue = iPlugin.LatestPlugIn;
                            plugInAvailable = true;
                        }
                    }


                }

                //Follow secondary model firmware
                if (!plugInAvailable)
                {
                    // Stage five does the same from the secondary model's plug-ins, again keeping
                    // the last one that lists the primary model.
                    List<ScannerPlugIn> AvailablePlugins = pluginManager.GetLocalPluginListByModel(SecondaryModel.Trim());
                    foreach (ScannerPlugIn iPlugin in AvailablePlugins)
                    {
                        if (iPlugin.Models.Contains(Model.Trim()))
                        {
                            retValue = iPlugin.LatestPlugIn;
                            plugInAvailable = true;
                        }
                    }

                    if (!plugInAvailable)
                    {
                        // With BluetoothState 2, the fallback list is replaced by the primary
                        // model's plug-ins; otherwise the secondary model's list is kept. In both
                        // cases the latest version of the list's first plug-in is taken when the
                        // list is not empty.
                        if (BluetoothState == 2)
                        {
                            AvailablePlugins = pluginManager.GetLocalPluginListByModel(Model.Trim());
                        }

                        if (AvailablePlugins.Count > 0)
                        {
                            retValue = AvailablePlugins[0].LatestPlugIn;
                            plugInAvailable = true;
                        }
                    }


                }

                if (plugInAvailable)
                {
                    var _pluginVersion = retValue;

                    // Capabilities are filled before they are read. When firmware download is not
                    // fully allowed and the plug-in's download driver version is below
                    // RSMDriverVersion, the capability is lowered to
                    // LegacyFirwmareDownloadAllowed.
                    this.pluginManager.FillCapabilities(_pluginVersion);

                    if (_pluginVersion.FirmwareDownloadCapability != GlobalEnumerations.FirmwareDownloadCapabilities.FirmwareDownloadAllowed)
                    {
                        if (_pluginVersion.FirmwareDownloadDriverVersion < this.RSMDriverVersion)
                        {
                            _pluginVersion.FirmwareDownloadCapability = GlobalEnumerations.FirmwareDownloadCapabilities.LegacyFirwmareDownloadAllowed;
                        }
                    }


                    return _pluginVersion;
                }
                else
                {
                    // Here comes the customized version
                    ScannerPlugInVersion preBuild = new ScannerPlugInVersion()
                    {
                        Models = { Model, SecondaryModel },
                        Firmware = Firmware,
                    };

                    // With no match, the placeholder carries both models, the primary firmware and
                    // the secondary firmware under an empty key, and is marked unavailable.
                    preBuild.FirmwareComponents.Add("", SecondaryFirmware);

                    preBuild.IsAvailable = false;

                    // A dash after the first character splits the model into family and name, so
                    // "AB12-XY" gives family "AB12" and name "XY". A leading dash, or no dash,
                    // leaves the whole model as the name with an empty family.
                    if (Model.IndexOf("-") > 0)
                    {
                        try
                        {
                            preBuild.Name = Model.Substring(Model.IndexOf("-") + 1);
                            preBuild.Family = Model.Substring(0, Model.IndexOf("-"));
                        }
                        catch { preBuild.Name = Model; preBuild.Family = ""; }
                    }
                    else
                    {
                        preBuild.Name = Model;
                        preBuild.Family = "";
                    }

                    return preBuild;
                }
            }
            catch
            {
                // If any lookup throws, a similar placeholder is returned, but the model is not
                // split on its dash.
                return new ScannerPlugInVersion()
                {
                    Models = { Model, SecondaryModel },
                    Firmware = Firmware,
                    FirmwareComponents = { { "", SecondaryFirmware } },
                    Name = Model,
                    IsAvailable = false,
                    Family = ""
                };
            }


        }

        public ScannerPlugInVersion GetLatestCombinedScannerPluginVersion(string Model, string SecondaryModel)
        {
            try
            {
                // Plug-ins are fetched for the model pair and their versions are checked plug-in
                // by plug-in in dictionary order. Only versions that have a firmware download file
                // get their capabilities filled and tested.
                List<ScannerPlugIn> AvailablePlugins = pluginManager.GetLocalPluginListByModels(Model, SecondaryModel);

                if (AvailablePlugins.Count > 0)
                {
                    foreach (ScannerPlugIn AvailablePlugIn in AvailablePlugins)
                    {
                        foreach (ScannerPlugInVersion AvailablePluginVersion in AvailablePlugIn.ScannerPlugInVersionList.Values)
                        {
                            if (AvailablePluginVersion.FilePaths.ContainsKey(GlobalEnumerations.ScannerPluginFileTypes.FirmwareDownload))
                            {
                                this.pluginManager.FillCapabilities(AvailablePluginVersion);

                                // The first version whose capability is RSMUpgradeAllowed or
                                // RSMUpgradeAllowedExcludeUpgradeCmd is marked available and
                                // returned. No match, an empty list or an exception all give a
                                // bare version with IsAvailable false.
                                if (AvailablePluginVersion.FirmwareDownloadCapability == GlobalEnumerations.FirmwareDownloadCapabilities.RSMUpgradeAllowed ||
                                    AvailablePluginVersion.FirmwareDownloadCapability == GlobalEnumerations.FirmwareDownloadCapabilities.RSMUpgradeAllowedExcludeUpgradeCmd)
                                {
                                    AvailablePluginVersion.IsAvailable = true;
                                    return AvailablePluginVersion;
                                }
                            }
                        }
                    }

                    return new ScannerPlugInVersion()
                    {
                        IsAvailable = false
                    };
                }
                else
                    return new ScannerPlugInVersion()
                    {
                        IsAvailable = false
                    };
            }
            catch (Exception ex)
            {
                return new ScannerPlugInVersion()
                {
                    IsAvailable = false
                };
            }
        }

        /// <summary>
        /// Get a scanner plugin object based on the model name and firmware version string
        /// </summary>
        /// <param name="Model"></param>
        /// <param name="Firmware"></param>
        /// <returns></returns>
        public ScannerPlugInVersion GetScannerPluginVersion(string Model, string Firmware, string CombinedFirmware)
        {
            CombinedFirmware = "";
            try
            {
                // Only the first plug-in found for the trimmed model and firmware is used. Its
                // latest version goes through the same capability fill and legacy downgrade as in
                // the combined lookup.
                List<ScannerPlugIn> AvailablePlugins = pluginManager.GetLocalPluginListByModelFirmware(Model.Trim(), Firmware.Trim());

                if (AvailablePlugins.Count > 0)
                {
                    var _pluginVersion = AvailablePlugins[0].LatestPlugIn;

                    this.pluginManager.FillCapabilities(_pluginVersion);

                    if (_pluginVersion.FirmwareDownloadCapability != GlobalEnumerations.FirmwareDownloadCapabilities.FirmwareDownloadAllowed)
                    {
                        if (_pluginVersion.FirmwareDownloadDriverVersion < this.RSMDriverVersion)
                        {
                            _pluginVersion.FirmwareDownloadCapability = GlobalEnumerations.FirmwareDownloadCapabilities.LegacyFirwmareDownloadAllowed;
                        }
                    }

                    return _pluginVersion;
                }
                else
                {
                    // Here comes the customized version
                    ScannerPlugInVersion preBuild = new ScannerPlugInVersion()
                    {
                        Models = { Model },
                        Firmware = Firmware,
                    };

                    // With no plug-in found, a single-model placeholder is built, marked
                    // unavailable and named by the same dash split as in the combined lookup.
                    preBuild.IsAvailable = false;

                    if (Model.IndexOf("-") > 0)
                    {
                        try
                        {
                            preBuild.Name = Model.Substring(Model.IndexOf("-") + 1);
                            preBuild.Family = Model.Substring(0, Model.IndexOf("-"));
                        }
                        catch { preBuild.Name = Model; preBuild.Family = ""; }
                    }
                    else
                    {
                        preBuild.Name = Model;
                        preBuild.Family = "";
                    }

                    return preBuild;
                }
            }
            catch
            {
                // If the lookup throws, the placeholder keeps the whole model as its name and an
                // empty family.
                return new ScannerPlugInVersion()
                {
                    Models = { Model },
                    Firmware = Firmware,
                    Name = Model,
                    IsAvailable = false,
                    Family = ""
                };
            }
        }

        /// <summary>
        /// Get the Plug-in list for the connected SPCI scanner
        /// </summary>
        /// <param name="ConnectedScanner">The connected scanner</param>
        /// <returns></returns>
        public List<ScannerPlugIn> GetSPCIPluginList(SPCIScanner ConnectedScanner)
        {
            try
            {
                List<ScannerPlugIn> PlugInList = pluginManager.GetLocalPluginListByFirmware(ConnectedScanner.Firmware);

                //This nested IF function right here is to provide compatibility for 8 digit firmware downloaded but not the correct 8 digit Plug-in
                if (PlugInList.Count == 0 && ConnectedScanner.Firmware.Length >= 8)
                {
                    // When the exact firmware finds nothing and the string has at least eight
                    // characters, the lookup is retried with its first five, so "ABCDE123" is
                    // retried as "ABCDE".
                    PlugInList = pluginManager.GetLocalPluginListByFirmware(ConnectedScanner.Firmware.Substring(0, 5));
                }

                return PlugInList;
            }
            catch (Exception ex)
            {
                // Any error while listing, including a null scanner or firmware, gives an empty
                // list.
                return new List<ScannerPlugIn>();
            }
        }

        public ScannerPlugIn GetSupportedPlugin(RSMScanner TargetScanner)
        {
            // For a scanner with BluetoothState 1, the topology is refreshed first. UpdateTopology
            // takes the scanner by ref, so TargetScanner may be replaced; a failed refresh skips
            // this block.
            if (TargetScanner.BluetoothState == 1 && this.rsmControl.UpdateTopology(ref TargetScanner) == RSMStatus.RSM_SUCCESS)
            {
                var _scanner = TargetScanner;
                if (_scanner != null)
                {

                    // If the refreshed scanner still has no secondary model, a latest plug-in that
                    // is unavailable or has more than one firmware component makes the method
                    // return a plug-in with Fake status, named after the model.
                    if (_scanner.BluetoothState == 1 && string.IsNullOrEmpty(_scanner.SecondaryModel))
                    {
                        if (!_scanner.LatestPlugIn.IsAvailable)
                        {
                            return new ScannerPlugIn(_scanner.Model, _scanner.Model) { Status = GlobalEnumerations.ScannerPluginStatuses.Fake };
                        }
                        else if (_scanner.LatestPlugIn.FirmwareComponents.Count > 1)
                        {
                            //Fake
                            return new ScannerPlugIn(_scanner.Model, _scanner.Model) { Status = GlobalEnumerations.ScannerPluginStatuses.Fake };
                        }
                    }

                    TargetScanner = _scanner;
                }
                else
                {
                    return new ScannerPlugIn(TargetScanner.Model, TargetScanner.Model);
                }
            }

            List<ScannerPlugIn> AvailablePlugins = new List<ScannerPlugIn>();

            // A secondary model narrows the search to plug-ins for the model pair. With none
            // found, or with no secondary model, all plug-ins for the primary model are used.
            if (!String.IsNullOrEmpty(TargetScanner.SecondaryModel))
                AvailablePlugins = pluginManager.GetLocalPluginListByModels(TargetScanner.Model, TargetScanner.SecondaryModel);

            //Try reboot mode
            if (AvailablePlugins.Count == 0)
                AvailablePlugins = pluginManager.GetLocalPluginListByModel(TargetScanner.Model);

            //Pratice: Most of the customized builds share the same model as Mainline TW plug-in, hence the listing "anti-firmware" algorithm.
            if (AvailablePlugins.Count > 0)
            {
                // Versions from every other plug-in are merged into the first plug-in, unless it
                // already has a version with the same firmware string. Each version first gets its
                // capabilities filled, and an exception on one version only skips that version.
                foreach (ScannerPlugIn plugIn in AvailablePlugins)
                {
                    foreach (ScannerPlugInVersion pluginVersionItem in plugIn.ScannerPlugInVersionList.Values)
                    {
                        try
                        {
                            this.pluginManager.FillCapabilities(pluginVersionItem);

                            if (!object.ReferenceEquals(plugIn, AvailablePlugins[0]))
                            {
                                if (AvailablePlugins[0].ScannerPlugInVersionList.Count(c => c.Value.Firmware == pluginVersionItem.Firmware) > 0)
                                    continue;

                                AvailablePlugins[0].AddPluginVersion(pluginVersionItem);
                            }
                        }
                        catch { }
                    }
                }


                //Still supporting the plugin (only FDC capable + SetPlugin)
                var versionKeysToRemove = new List<string>();

                // Keys are collected first and removed afterwards, because removing entries while
                // enumerating the collection's keys would break the enumeration. Only versions
                // allowed RSM upgrade, with or without the upgrade command, remain.
                foreach (var s in AvailablePlugins[0].ScannerPlugInVersionList.Keys)
                {
                    if (AvailablePlugins[0].ScannerPlugInVersionList[s].FirmwareDownloadCapability != GlobalEnumerations.FirmwareDownloadCapabilities.RSMUpgradeAllowed
                        && AvailablePlugins[0].ScannerPlugInVersionList[s].FirmwareDownloadCapability != GlobalEnumerations.FirmwareDownloadCapabilities.RSMUpgradeAllowedExcludeUpgradeCmd)
                    {
                        versionKeysToRemove.Add(s);
                    }
                }

                foreach (var s in versionKeysToRemove)
                {
                    AvailablePlugins[0].ScannerPlugInVersionList.Remove(s);
                }

                // The first plug-in is returned after the merge and the filter have changed it in
                // place, so its version list may end up empty.
                return AvailablePlugins[0];
            }
            else
            {
                // With no plug-ins found at all, an empty plug-in named after the model is
                // returned.
                return new ScannerPlugIn(TargetScanner.Model, TargetScanner.Model);
            }
        }

        /// <summary>
        /// Import a csaPlg to the local repository
        /// </summary>
        /// <param name="fileName">The file path of the csaPlg file</param>
        /// <param name="PluginName">The full name of the plug-in imported after import complete</param>
        /// <returns>IOReturnCode value</returns>
        public GlobalEnumerations.IOReturnCodes ImportPlugin(string fileName, out string PluginName)
        {

            string FirmwareName = "";
            // The firmware name produced by the three-argument overload is discarded.
            return ImportPlugin(fileName, out PluginName, out FirmwareName);
        }

        /// <summary>
        /// Import a csaPlg file to the local repository
        /// </summary>
        /// <param name="fileName">The file path of the csaPlg file</param>
        /// <param name="PluginName">The full name of the plug-in imported or the file name of the csaPlg file in exception case</param>
        /// <param name="FirmwareName">The firmware name of the plug-in imported, not necessarily the same as the firmware of the plug-in</param>
        /// <returns>IOReturnCode value</returns>
        public GlobalEnumerations.IOReturnCodes ImportPlugin(string fileName, out string PluginName, out string FirmwareName)
        {
            // The plug-in list is validated before anything else, even when the file later fails
            // its checks.
            pluginManager.ValidatePluginList();

            PluginName = "";
            FirmwareName = "";

            // Check If the file exist and valid
            GlobalEnumerations.IOReturnCodes Result = IsValidFile(fileName, GlobalEnumerations.FileTypes.ScannerPluginFile);

            if (Result != GlobalEnumerations.IOReturnCodes.Success)
            {
                // On a failed check, PluginName reports the file's name without its folder.
                PluginName = new FileInfo(fileName).Name;
                return Result;
            }
            string OutPluginName = PluginName;

            try
            {
                // GetFileStatus is given the application path and the file's size in bytes; any
                // non-success code is returned before the import starts.
                Result = GetFileStatus(Paths.App, true, new FileInfo(fileName).Length);

                if (Result != GlobalEnumerations.IOReturnCodes.Success)
                    return Result;

                pluginManager.ImportPlugin(fileName, out OutPluginName);

                Result = GlobalEnumerations.IOReturnCodes.Success;

                // The imported name is resolved back to a version so its firmware display name can
                // be reported. An unresolved name leaves FirmwareName empty while the result stays
                // Success.
                ScannerPlugInVersion Plugin = GetScannerPluginVersion(OutPluginName);

                if (Plugin != null && Plugin.IsAvailable)
                {
                    FirmwareName = Plugin.FirmwareDisplayName;
                }
                else
                {
                    FirmwareName = "";
                }

                PluginName = OutPluginName;

                // The image dictionary is refreshed only after an import that did not throw.
                Images.RefreshImageDictionary();
            }
            catch (Exception ex)
            {
                // Seems like the files to be imported is not a valid file;
                PluginName = new FileInfo(fileName).Name;

                // An IOException during the import counts as a corrupted plug-in file.
                if (ex is System.IO.IOException)
                {
                    Result = GlobalEnumerations.IOReturnCodes.PluginFileCorrupted;
                    return Result;
                }
                else
                {

                    if (ex is PluginManagerException)
                    {
                        PluginManagerException pluginException = (PluginManagerException)ex;

                        switch (pluginException.ID)
                        {
                            case ExceptionType.PluginZipFileCorrupted:
                                Result = GlobalEnumerations.IOReturnCodes.PluginFileCorrupted;
                                return Result;
                            case ExceptionType.PluginNameStructFileConflict:
                                // For a name conflict, the exception message is used as the
                                // conflicting plug-in's name. It is looked up for a firmware
                                // display name and returned in PluginName together with the
                                // conflict code.
                                ScannerPlugInVersion pluginVersion = this.GetScannerPluginVersion(pluginException.Message);

                                if (pluginVersion != null && pluginVersion.IsAvailable)
                                {
                                    FirmwareName = pluginVersion.FirmwareDisplayName;
                                }
                                else
                                {
                                    FirmwareName = "";
                                }


                                PluginName = pluginException.Message;
                                Result = GlobalEnumerations.IOReturnCodes.PluginNameStructFileConflict;
                                return Result;
                            // Every other plug-in manager error, listed or falling to default,
                            // maps to PluginFileCorrupted with PluginName set to the file name.
                            case ExceptionType.PluginFileNonExist:
                                Result = GlobalEnumerations.IOReturnCodes.PluginFileCorrupted;
                                return Result;
                            case ExceptionType.PluginLicenseIncomplete:
                                Result = GlobalEnumerations.IOReturnCodes.PluginFileCorrupted;
                                return Result;
                            case ExceptionType.PluginMetadataConflict:
                                Result = GlobalEnumerations.IOReturnCodes.PluginFileCorrupted;
                                return Result;
                            case ExceptionType.PluginFTDIFileConflict:
                                Result = GlobalEnumerations.IOReturnCodes.PluginFileCorrupted;
                                return Result;
                            case ExceptionType.PluginIsForUpdateOnly:
                                Result = GlobalEnumerations.IOReturnCodes.PluginFileCorrupted;
                                return Result;
                            default:
                                Result = GlobalEnumerations.IOReturnCodes.PluginFileCorrupted;
                                return Result;
                        }
                    }
                    else if (ex is Exception)
                    {
                        // Any exception that is neither an IOException nor a plug-in manager error
                        // also maps to PluginFileCorrupted.
                        Result = GlobalEnumerations.IOReturnCodes.PluginFileCorrupted;
                        return Result;
                    }
                }
            }

            return Result;
        }

        /// <summary>
        /// Activate a scanner with a specified image setting and store to scanner's memory temporarily/persistently
        /// </summary>
        /// <param name="TargetScanner">The target scanner to be activated</param>
        /// <param name="ScannerConfig">The rhe scanner object whose imaging setting will be downloaded to the scanner</param>
        /// <param name="Persistent">Whether the imaging setting will be persistent or temporarily stored in the scanner's memory</param>
        /// <returns></returns>
        public RSMStatus LoadImageSettings(RSMScanner TargetScanner, Scanner ScannerConfig, bool Persistent)
        {
            //Create an XmlDocument to store the imaging parameters
            XmlDocument Config = new XmlDocument();

            //Create a root node for the config
            XmlElement Root = Config.CreateElement("attrib_list");
            // The root element is attached before the IMAGING check, but nothing is sent when the
            // configuration has no IMAGING group.
            Config.AppendChild(Root);

            // For Loading Image Settings, if the imaging option is not included, return an error
            if (!ScannerConfig.RawParameterGroups.ContainsKey("IMAGING")) return RSMStatus.RSM_UNSUPPORTED_FUNCTION;

            try
            {
                //Generate the XML for all imaging parameters with valid ID
                foreach (Parameter parameter in ScannerConfig.RawParameterGroups["IMAGING"].Parameters)
                {
                    int ID = -1;
                    // TryParse writes 0 when parsing fails, so only IDs that parse to a negative
                    // number are left out; a non-numeric ID counts as 0 and is appended.
                    int.TryParse(parameter.ID, out ID);

                    if (ID >= 0)
                        AppendParameterToConfig(Config, Root, parameter, GlobalEnumerations.EConfigurationProtocols.ScannerConfigFile);
                }

                // All imaging parameters go to the scanner in one SetAttributes call, and
                // Persistent decides whether the scanner keeps them temporarily or persistently.
                return RSMControl.SetAttributes(TargetScanner, Config.InnerXml, Persistent);
            }
            catch (Exception ex)
            {
                return RSMStatus.RSM_EXCEPTION;
            }

        }

        public GlobalEnumerations.ConfigurationCompatibilities PluginScannerCompatibility(ScannerPlugInVersion scannerPluginVersion,Scanner scannerObject)
        {

            //Special Scenario: Animals scanner & HC500 matched by first 5 digit of the firmware string, and their related plug-ins are compatoble
            //Statement: Due to historical reasons and no plan to reverse it now, the model name is intended to be used for a physical scanning engine
            //while the firmware string is intended to be used identifying a configuration for a physical scanning engine.
            //It is legal for two different scanning engines to announce the same firmware string, and as the result,
            //they can use the same configuration and the same firmware
            if (scannerPluginVersion.IsAvailable == false &&
                scannerPluginVersion.Firmware.Length == 8 &&
                scannerPluginVersion.Firmware.Substring(0, 5) == scannerObject.Plugin.Firmware.Substring(0, 5))
            {
                // An unavailable version with an eight-character firmware whose first five
                // characters match the config plug-in's firmware is graded CFNotEqCFIsInsuffice;
                // for example, "ABCDE123" against "ABCDE456".
                return GlobalEnumerations.ConfigurationCompatibilities.CFNotEqCFIsInsuffice;
            }
            else
            {
                //Compatibility Checking
                if (scannerObject.Plugin.Name == scannerPluginVersion.Name &&
                    scannerObject.Plugin.Family == scannerPluginVersion.Family)
                {
                    // With matching name and family, the result depends on the plug-in type's >=
                    // operator. A config plug-in at or above the given version is sufficient; one
                    // below it is insufficient. A different name or family always gives
                    // CFNotEqCFIsNotSufficient.
                    if (scannerObject.Plugin >= scannerPluginVersion)
                    {
                        return GlobalEnumerations.ConfigurationCompatibilities.CFEqCFIsQuiteSufficice;
                    }
                    else
                    {
                        return GlobalEnumerations.ConfigurationCompatibilities.CFNotEqCFIsInsuffice;
                    }
                }
                else
                {
                    //Quite temporary processing: If Firmware does not match need be disabled by the caller
                    return GlobalEnumerations.ConfigurationCompatibilities.CFNotEqCFIsNotSufficient;
                }
            }
        }

        /// <summary>
        /// Scan the csaplgs in the default folder
        /// </summary>
        public void RefreshPluginList()
        {
            try
            {
                // Exceptions from the rescan are ignored, and the method returns without reporting
                // them.
                pluginManager.RefreshLocalPluginList();
            }
            catch (Exception ex)
            {

            }
        }
        #endregion

    }

}
