/*
 * Converts between a scanner's cable parameters and an encoded synapse buffer, and looks up,
 * matches and lists the locally installed scanner plug-ins for offline and connected scanners.
 * Decoding writes values into the scanner's raw parameters and fills up to two ConfiguredCables
 * slots. Encoding later reads those same slots back to choose which cable groups to serialize.
 * Plug-in lookups go through pluginManager, while the online list starts from scanners reported by
 * RSMControl and attaches a compatible local plug-in version to each. The remaining members clone
 * a scanner by saving and reloading its configuration, email a saved copy, and write a text report
 * of the installed plug-ins.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using NGSolutionGlobals;
using NGSMSPackage;

namespace DorriLia
{
    public partial class ApplicationManager : IScannerDataProvider
    {
        /// <summary>
        /// Loads cable settings into ScannerObject from parameter 135 or, when that parameter is
        /// absent, from SynapseBuffer. It then records which cable groups are in use in the two
        /// ConfiguredCables slots and picks the reboot default cable from parameter 383. Returns
        /// false only when decoding or applying the buffer throws. When neither source is present
        /// it skips decoding, still scans the raw parameters, and returns true.
        /// </summary>
        public bool DecodeSynapseBuffer(Scanner ScannerObject, string SynapseBuffer)
        {
            // Starts as a fresh group rather than null, so the cable-name lookups below still run
            // when the scanner has no CABLE group. The loop replaces it with the first sub-group
            // whose UIType is CABLE.
            ParameterGroup cableParaGrp = new ParameterGroup();
            foreach (ParameterItem item in ScannerObject.ScannerParameters)
            {
                if (item.ItemType == GlobalEnumerations.NGItemTypes.GROUP && ((ParameterGroup)item.Item).Name == "CABLE")
                {
                    foreach (ParameterItem cableitem in ((ParameterGroup)item.Item).Items)
                    {
                        if (cableitem.ItemType == GlobalEnumerations.NGItemTypes.GROUP && ((ParameterGroup)cableitem.Item).UIType == "CABLE")
                        {
                            cableParaGrp = ((ParameterGroup)cableitem.Item);
                            break;
                        }
                    }
                    // Only the first top-level group named CABLE is examined, whether or not a
                    // CABLE sub-group was found inside it.
                    break;
                }
            }

            string cableName = "";

            // Parameter 135 takes precedence over the passed buffer: when both exist, the
            // SynapseBuffer argument is not used.
            if (ScannerObject.RawParameterDictionary.ContainsKey("135") || SynapseBuffer != String.Empty)
            {
                try
                {
                    Dictionary<int, string> decodedBuffer = new Dictionary<int, string>();

                    if (ScannerObject.RawParameterDictionary.ContainsKey("135"))
                    {
                        decodedBuffer = synapseCodec.GetCableConfiguration(ScannerObject.RawParameterDictionary["135"].CurrentValue.Value.Trim(), "1.0");
                    }
                    else
                    {
                        decodedBuffer = synapseCodec.GetCableConfiguration(SynapseBuffer.Trim(), "1.0");
                    }

                    // Each decoded ID is mapped to the name of the cable group holding it.
                    // GetCableNameForID returns an empty string for unknown IDs. While a slot is
                    // still empty, ContainsValue("") is true; once both slots are filled, neither
                    // equals "". So an empty name is never stored.
                    foreach (int paraID in decodedBuffer.Keys)
                    {
                        cableName = GetCableNameForID(cableParaGrp, paraID);
                        if (!ScannerObject.ConfiguredCables.ContainsValue(cableName))
                        {
                            // Slot 1 fills before slot 2. A third distinct cable name finds both
                            // slots taken and is not recorded.
                            if (ScannerObject.ConfiguredCables[1] == "")
                            {
                                ScannerObject.ConfiguredCables[1] = cableName;
                            } 
                            else if (ScannerObject.ConfiguredCables[2] == "")
                            {
                                ScannerObject.ConfiguredCables[2] = cableName;
                            }
                        }

                        // Values for IDs the scanner has no raw parameter for are dropped,
                        // although their cable still counts as configured above.
                        if (ScannerObject.RawParameterDictionary.ContainsKey(paraID.ToString()))
                        {
                            ScannerObject.RawParameterDictionary[paraID.ToString()].SetCurrentValue(decodedBuffer[paraID]);
                        }
                    }

                    Parameter hostType = null;
                    // After the update, host type parameter 45001 must hold a value listed in its
                    // ParaValues. An unlisted current value is reset to "0" if that key exists,
                    // otherwise to the value of the first entry.
                    if (ScannerObject.RawParameterDictionary.TryGetValue("45001", out hostType) && hostType.ParaValues.Count > 0)
                    {
                        if (!hostType.ParaValues.ContainsKey(hostType.CurrentValue.Value))
                        {
                            if (hostType.ParaValues.ContainsKey("0"))
                            {
                                hostType.SetCurrentValue("0");
                            } 
                            else
                            {
                                hostType.SetCurrentValue(hostType.ParaValues.First().Value);
                            }
                        }
                    }
                }
                catch (NGSynapseCodec.BufferDecodingFailedException)
                {
                    // Decoder failures and any other exception during decoding or applying both
                    // end in false. Parameters set before the failure keep their new values.
                    return false;
                }
                catch (Exception)
                {
                    return false;
                }
            }

            // This second pass runs whether or not a buffer was decoded. Every parameter in the
            // 45000 to 49999 range whose current value differs from its default marks its cable as
            // configured, using the same two-slot rule. IDs that fail to parse become 0 and fall
            // outside the range.
            foreach (Parameter para in ScannerObject.RawParameterDictionary.Values)
            {
                int paraID = 0;
                int.TryParse(para.ID, out paraID);
                if (paraID >= 45000 && paraID <= 49999 && para.CurrentValue.Value != para.DefaultValue.Value)
                {
                    cableName = GetCableNameForID(cableParaGrp, paraID);

                    if (!ScannerObject.ConfiguredCables.ContainsValue(cableName))
                    {
                        if (ScannerObject.ConfiguredCables[1] == "")
                        {
                            ScannerObject.ConfiguredCables[1] = cableName;
                        }
                        else if (ScannerObject.ConfiguredCables[2] == "")
                        {
                            ScannerObject.ConfiguredCables[2] = cableName;
                        }
                    }
                }
            }

            // Parameter 383 selects the reboot default cable through the host type mapping, but
            // only when the scanner has a parameter group with the mapped name. A value that fails
            // to parse leaves hostID at 0, since TryParse always writes its out argument.
            if (ScannerObject.RawParameterDictionary.ContainsKey("383"))
            {
                Dictionary<int, string> hostTypeMapping = GlobalEnumerations.HostTypeMapping();
                int hostID = 1;
                int.TryParse(ScannerObject.RawParameterDictionary["383"].CurrentValue.Value, out hostID);
                if (hostTypeMapping.ContainsKey(hostID))
                {
                    if (ScannerObject.SearchScannerParaGroup(ScannerObject.ScannerParameters, hostTypeMapping[hostID]) != null)
                    {
                        ScannerObject.RebootDefaultCable = hostTypeMapping[hostID];
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Searches CableGroup's sub-groups recursively for a parameter whose ID equals paraID. It
        /// returns the name of the direct sub-group of CableGroup that contains it, at any depth
        /// below. A match directly inside the searched group returns the marker "found", which
        /// nested calls only need to be non-empty. The top-level call also returns "found" for a
        /// parameter sitting directly in CableGroup, and an empty string when nothing matches.
        /// </summary>
        private string GetCableNameForID(ParameterGroup CableGroup, int paraID)
        {
            foreach (ParameterItem item in CableGroup.Items)
            {
                if (item.ItemType == GlobalEnumerations.NGItemTypes.GROUP)
                {
                    ParameterGroup grp = ((ParameterGroup)item.Item);
                    // Nameless groups are renamed in place to untitled as they are visited. The
                    // search therefore changes the parameter tree, and a match inside such a group
                    // is reported under that name.
                    if (grp.Name == "")
                    {
                        grp.Name = "untitled";
                    }
                    // Example: with CableGroup > USB > Advanced > parameter 45010, the call on
                    // Advanced returns "found", the call on USB returns "Advanced", and the
                    // top-level call returns "USB".
                    string strCableName = GetCableNameForID(grp, paraID);
                    if (strCableName != "")
                    {
                        return grp.Name;
                    }
                }

                if (item.ItemType == GlobalEnumerations.NGItemTypes.PARAMETER && ((Parameter)item.Item).ID == paraID.ToString().Trim())
                {
                    return "found";
                }
            }

            return "";
        }

        /// <summary>
        /// Builds the buffer from every parameter in the 45000 to 49999 range inside the cable
        /// groups named in ConfiguredCables, the same slots DecodeSynapseBuffer fills. Returns an
        /// empty string when the scanner has no CABLE group, and also when the codec throws.
        /// </summary>
        public string EncodeSynapseBuffer(Scanner ScannerObject)
        {
            string EncodedBuffer = "";
            Dictionary<int, string> dictionaryList = new Dictionary<int, string>();
            ParameterGroup CableGrp = ScannerObject.SearchScannerParaGroup(ScannerObject.ScannerParameters, "CABLE");
            if (CableGrp == null)
            {
                return "";
            }

            // Blank slots are skipped, and a name with no matching group under CABLE contributes
            // nothing. With no usable slot, the codec receives an empty dictionary.
            foreach (string strCableName in ScannerObject.ConfiguredCables.Values)
            {
                if (strCableName.Trim() == "")
                {
                    continue;
                }
                ParameterGroup paraGroup = ScannerObject.SearchScannerParaGroup(CableGrp, strCableName);
                if (paraGroup != null)
                {
                    // Dictionary.Add throws on a repeated ID, and this call sits outside the try
                    // below. An ID shared by two configured cable groups therefore makes the
                    // exception leave this method.
                    CreateParameterList(dictionaryList, paraGroup);
                }
            }

            try
            {
                EncodedBuffer = synapseCodec.GetSynapseBuffer(dictionaryList, "1.0");
            }
            catch (Exception)
            {
                EncodedBuffer = "";
            }

            return EncodedBuffer;
        }

        /// <summary>
        /// Recursively copies into inputData the current value of each parameter whose ID parses to
        /// an integer from 45000 to 49999, walking nested groups depth first. Other parameters and
        /// non-numeric IDs are skipped.
        /// </summary>
        private void CreateParameterList(Dictionary<int, string> inputData, ParameterGroup ParameterGroup)
        {
            foreach (ParameterItem item in ParameterGroup.Items)
            {
                if (item.ItemType == GlobalEnumerations.NGItemTypes.PARAMETER)
                {
                    Parameter para = (item.Item as Parameter);
                    int paraID = 0;
                    if (int.TryParse(para.ID, out paraID))
                    {
                        if (paraID >= 45000 && paraID <= 49999)
                        {
                            inputData.Add(paraID, para.CurrentValue.Value);
                        }
                    }
                }
                else if (item.ItemType == GlobalEnumerations.NGItemTypes.GROUP)
                {
                    CreateParameterList(inputData, item.Item as ParameterGroup);
                }
            }
        }

        /// <summary>
        /// Copies a scanner by writing its configuration to a file and loading a new Scanner from
        /// that file. When the file does not exist afterwards, returns false with a newly
        /// constructed Scanner in ScannerClone.
        /// </summary>
        public bool CloneScanner(Scanner ScannerSource, out Scanner ScannerClone)
        {
            string clonedScannerFileName = SaveScannerConfiguration(ScannerSource);

            if (File.Exists(clonedScannerFileName))
            {
                ScannerClone = GetScanner(clonedScannerFileName);
                // A source whose only raw parameter group is IMAGING has GetImageSettingsOnly
                // applied to the clone after loading.
                if (ScannerSource.RawParameterGroups.Count == 1 && ScannerSource.RawParameterGroups.ContainsKey("IMAGING"))
                {
                    GetImageSettingsOnly(ScannerClone);
                }
                return true;
            }
            else
            {
                ScannerClone = new Scanner();
                return false;
            }
        }

        /// <summary>
        /// Saves a copy of the configuration to the temp folder under the scanner's file name and
        /// sends it as an attachment through EmailClient, with an empty recipient list. The body is
        /// the vendor template with its % placeholders replaced. Returns false if any step throws.
        /// </summary>
        public bool EmailScannerConfiguration(Scanner ScannerObject)
        {
            try
            {
                // The file name and modified date are captured here and written back after the
                // saves, so the scanner keeps these two values whatever the saves set.
                string fileNameWithoutExt = Path.GetFileNameWithoutExtension(ScannerObject.ConfigFileName); 
                string originalConfigFileName = ScannerObject.ConfigFileName;
                DateTime originalFileDate = ScannerObject.ConfigFileModifiedDate;
                string emailBody = NGVendor.VendorInfo.GetText("config-email-body");
                emailBody = emailBody.Replace("%family%", ScannerObject.Family)
                            .Replace("%configfilename%", Path.GetFileName(ScannerObject.ConfigFileName))
                            .Replace("%configname%", ScannerObject.ConfigName)
                            .Replace("%version%", ScannerObject.ConfigFileVersion)
                            .Replace("%configfilemodifieddate%", ScannerObject.ConfigFileModifiedDate.ToString())
                            .Replace("%pluginname%", ScannerObject.Plugin.FullNameEx)
                            .Replace("%notes%", ScannerObject.Notes);

                string attachmentFileName = Paths.Temp + "\\" + Path.GetFileName(ScannerObject.ConfigFileName);
                // An existing temp file is deleted before saving. If the delete or the save fails,
                // the configuration is saved to local storage instead, and the path that call
                // returns becomes the attachment.
                if (File.Exists(attachmentFileName))
                {
                    try
                    {
                        File.Delete(attachmentFileName);
                        SaveScannerConfiguration(ScannerObject, attachmentFileName);
                    }
                    catch (Exception)
                    {
                        attachmentFileName = SaveScannerConfiguration(ScannerObject, GlobalEnumerations.EConfigurationProtocols.localstorage);
                    }
                }
                else
                {
                    SaveScannerConfiguration(ScannerObject, attachmentFileName);
                }

                ScannerObject.ConfigFileModifiedDate = originalFileDate;
                ScannerObject.ConfigFileName = originalConfigFileName;

                NGEmailClient.EmailClient emailClient = new NGEmailClient.EmailClient();

                ArrayList attachments = new ArrayList();
                attachments.Add(attachmentFileName);
                // The subject uses the name captured before saving: the family, a dash, the file
                // name without extension, then Configuration Options.
                emailClient.SendEmail(new ArrayList(), ScannerObject.Family + " - " + fileNameWithoutExt + " Configuration Options", attachments, emailBody);
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the first version that has a config XML file and whose filled-in capability
        /// allows firmware upgrade, taken in the order the local plug-ins and their version lists
        /// are enumerated. That version is marked available. No local plug-in, no qualifying
        /// version, or any exception yields a new version with IsAvailable false.
        /// </summary>
        public NGSolutionGlobals.ScannerPlugInVersion GetLatestScannerPluginVersion(string Model)
        {
            try
            {

                List<NGSolutionGlobals.ScannerPlugIn> lstPlugIn = pluginManager.GetLocalPluginListByModel(Model);
                if (lstPlugIn.Count > 0)
                {
                    foreach (var plugin in lstPlugIn)
                    {
                        foreach (var pluginversion in plugin.ScannerPlugInVersionList.Values)
                        {
                            if (pluginversion.FilePaths.ContainsKey(GlobalEnumerations.ScannerPluginFileTypes.CONFIGXML))
                            {
                                // Capabilities are filled in first so that
                                // FirmwareDownloadCapability is read after loading.
                                pluginManager.FillCapabilities(pluginversion);
                                if (pluginversion.FirmwareDownloadCapability == GlobalEnumerations.FirmwareDownloadCapabilities.UPGRADEONLY ||
                                    pluginversion.FirmwareDownloadCapability == GlobalEnumerations.FirmwareDownloadCapabilities.UPGRADEDOWNGRADE)
                                {
                                    pluginversion.IsAvailable = true;
                                    return pluginversion;
                                }
                            }
                        }
                    }

                    return new NGSolutionGlobals.ScannerPlugInVersion() { IsAvailable = false };
                }
                else
                {
                    return new NGSolutionGlobals.ScannerPlugInVersion() { IsAvailable = false };
                }
            }
            catch (Exception)
            {
                return new NGSolutionGlobals.ScannerPlugInVersion() { IsAvailable = false };
            }
        }

        /// <summary>
        /// Returns the full offline list minus the families whose names appear in the excluded
        /// list. Exceptions during filtering are swallowed, and the list is returned as it stands
        /// at that point.
        /// </summary>
        public Dictionary<string, ScannerFamily> GetOfflineSMSScannerList()
        {
            Dictionary<string, ScannerFamily> offlineScannerList = GetOfflineScannerList();
            try
            {
                //Ignore these mode types.
                string modelTypes = "LS1203, CS30x0, MT20x0, CS1504";
                // String.Contains makes this a substring test against the whole list text. A
                // family name that is part of any entry, or of the separators, is removed too, and
                // an empty name is always contained.
                List<string> ignoredModelKeys = new List<string>();
                foreach (var model in offlineScannerList.Keys)
                {
                    if (modelTypes.Contains(offlineScannerList[model].Name))
                    {
                        ignoredModelKeys.Add(model);
                    }
                }
                // Keys are collected first and removed in a second loop, because removing entries
                // during the Keys enumeration would invalidate it.
                foreach (var model in ignoredModelKeys)
                {
                    offlineScannerList.Remove(model);
                }
            }
            catch(Exception)
            {

            }

            return offlineScannerList;
        }

        /// <summary>
        /// Returns the installed plug-in families, sorted by their own comparison and keyed by
        /// family name; Dictionary.Add throws if two families share a name. Each version of each
        /// plug-in is passed back through AddPluginVersion on the plug-in that already lists it.
        /// </summary>
        public Dictionary<string, ScannerFamily> GetOfflineScannerList()
        {
            List<ScannerFamily> lstScanners = pluginManager.GetLocalPluginList();
            lstScanners.Sort();
            Dictionary<string, ScannerFamily> dltList = new Dictionary<string, ScannerFamily>();
            foreach (ScannerFamily family in lstScanners)
            {
                dltList.Add(family.Name, family);
                foreach (ScannerPlugIn pIn in family.ScannerPlugInList)
                {
                    foreach (ScannerPlugInVersion pInV in pIn.ScannerPlugInVersionList.Values)
                    {
                        pIn.AddPluginVersion(pInV);         
                    }                           
                }
            }        
            return dltList;
        }

        /// <summary>
        /// Builds the list of connected scanners, keyed by plug-in name, in two passes. First, each
        /// scanner reported by RSMControl whose plug-in is not available is given the name, family,
        /// models and type of a local plug-in. Scanners sharing a plug-in name are gathered as
        /// versions of one ScannerPlugIn. Then each entry whose latest version is not available
        /// gets a compatible local version and a state describing the match.
        /// </summary>
        public Dictionary<string, ScannerPlugIn> GetOnlineScannerList()
        {
            List<RSMScanner> lstScanners;
            try
            {
                // If the scanner query throws, the method carries on with no scanners and returns
                // an empty dictionary.
                lstScanners = RSMControl.GetLocalScanners();
            }
            catch (Exception)
            {
                lstScanners = new List<RSMScanner>();
            }


            Dictionary<string, ScannerPlugIn> dltList = new Dictionary<string, ScannerPlugIn>(); 
            foreach (RSMScanner rsmScanner in lstScanners)
            {
                if (!rsmScanner.PlugIn.IsAvailable) //Compatible PlugIn.
                {
                    List<ScannerPlugIn> lstPlugIns = new List<ScannerPlugIn>();
                    // Scanners reporting a secondary model are looked up by both models first. If
                    // that finds nothing, or there is no secondary model, the primary model alone
                    // is used.
                    if (!String.IsNullOrEmpty(rsmScanner.SecondaryModel))
                    {
                        lstPlugIns = pluginManager.GetLocalPluginListByModels(rsmScanner.Model, rsmScanner.SecondaryModel);
                    }
                    if (lstPlugIns.Count == 0)
                    {
                        lstPlugIns = pluginManager.GetLocalPluginListByModel(rsmScanner.Model);
                    }

                    if (lstPlugIns.Count > 0)
                    {
                        try
                        {
                            bool foundExact = false;
                            // Picks the first candidate whose latest firmware compares as anything
                            // but NO_MATCH against the scanner's firmware. With no such candidate,
                            // or if the comparison throws, the first candidate is used. RSMVersion
                            // is 2 for RSM2 scanners and 1 otherwise in every branch.
                            foreach (ScannerPlugIn pIn in lstPlugIns)
                            {
                                if (this.CompareFirmware(rsmScanner.Firmware, pIn.LatestPlugIn.Firmware) != GlobalEnumerations.FirmwareCompareReturnCodes.NO_MATCH)
                                {
                                    rsmScanner.PlugIn.Name = pIn.LatestPlugIn.Name;
                                    rsmScanner.PlugIn.Family = pIn.LatestPlugIn.Family;
                                    rsmScanner.PlugIn.Models = pIn.LatestPlugIn.Models;
                                    rsmScanner.PlugIn.Type = pIn.LatestPlugIn.Type;
                                    rsmScanner.PlugIn.RSMVersion = rsmScanner.IsRSM2 ? 2 : 1;
                                    foundExact = true;
                                    break;
                                }
                            }
                            
                            if(!foundExact)
                            {
                                rsmScanner.PlugIn.Name = lstPlugIns[0].LatestPlugIn.Name;
                                rsmScanner.PlugIn.Family = lstPlugIns[0].LatestPlugIn.Family;
                                rsmScanner.PlugIn.Models = lstPlugIns[0].LatestPlugIn.Models;
                                rsmScanner.PlugIn.Type = lstPlugIns[0].LatestPlugIn.Type;
                                rsmScanner.PlugIn.RSMVersion = rsmScanner.IsRSM2 ? 2 : 1;
                            }
                        }
                        catch(Exception)
                        {
                            rsmScanner.PlugIn.Name = lstPlugIns[0].LatestPlugIn.Name;
                            rsmScanner.PlugIn.Family = lstPlugIns[0].LatestPlugIn.Family;
                            rsmScanner.PlugIn.Models = lstPlugIns[0].LatestPlugIn.Models;
                            rsmScanner.PlugIn.Type = lstPlugIns[0].LatestPlugIn.Type;
                            rsmScanner.PlugIn.RSMVersion = rsmScanner.IsRSM2 ? 2 : 1;
                        }
                    }
                }
 
                // Every scanner is marked connected and filed under its plug-in name, matched or
                // not. Two scanners with the same plug-in name therefore become two versions of
                // one entry.
                rsmScanner.PlugIn.IsConnected = true;
                if (!dltList.ContainsKey(rsmScanner.PlugIn.PluginName))
                {
                    dltList.Add(rsmScanner.PlugIn.PluginName, new ScannerPlugIn(rsmScanner.PlugIn.Family, rsmScanner.PlugIn.Name));
                }
                dltList[rsmScanner.PlugIn.PluginName].AddPluginVersion(rsmScanner.PlugIn);
            }

            foreach (var pluginAll in dltList.Values)
            {
                // Only entries whose latest version is not available get a compatible local
                // version. It is looked up by the first and last model when there are several,
                // otherwise, or on no result, by the first model alone.
                if (pluginAll.ScannerPlugInVersionList.Count >= 1 && !pluginAll.LatestPlugIn.IsAvailable)
                {
                    List<ScannerPlugIn> lstPlugIns = new List<ScannerPlugIn>();

                    if (pluginAll.LatestPlugIn.Models.Count > 1)
                    {
                        lstPlugIns = pluginManager.GetLocalPluginListByModels(pluginAll.LatestPlugIn.Models[0], pluginAll.LatestPlugIn.Models[pluginAll.LatestPlugIn.Models.Count-1]);
                    }

                    if (lstPlugIns.Count == 0)
                    {
                        lstPlugIns = pluginManager.GetLocalPluginListByModel(pluginAll.LatestPlugIn.Models[0]);
                    }

                    if (lstPlugIns.Count > 0)
                    {
                        pluginAll.CompatiblePluginVersion = lstPlugIns[0].LatestPlugIn;
                        // Sets the compatible version's state. Without a config XML file it is
                        // NO_CONFIG_XML. Otherwise a BASE or NORMAL_MODE firmware comparison gives
                        // EQUAL and anything else NO_MATCH, each replaced by its _IF_RSM form when
                        // the two RSM versions differ.
                        if (!pluginAll.CompatiblePluginVersion.FilePaths.ContainsKey(GlobalEnumerations.ScannerPluginFileTypes.CONFIGXML))
                        {
                            pluginAll.CompatiblePluginVersionState = GlobalEnumerations.CompatiblePluginVersionStates.NO_CONFIG_XML;
                        }
                        else
                        {
                            GlobalEnumerations.FirmwareCompareReturnCodes fwCompareResult = CompareFirmware(pluginAll.CompatiblePluginVersion.Firmware, pluginAll.LatestPlugIn.Firmware);
                            if (fwCompareResult == GlobalEnumerations.FirmwareCompareReturnCodes.BASE || fwCompareResult == GlobalEnumerations.FirmwareCompareReturnCodes.NORMAL_MODE)
                            {
                                if (pluginAll.CompatiblePluginVersion.RSMVersion != pluginAll.LatestPlugIn.RSMVersion)
                                {
                                    pluginAll.CompatiblePluginVersionState = GlobalEnumerations.CompatiblePluginVersionStates.EQUAL_IF_RSM;
                                }
                                else
                                {
                                    pluginAll.CompatiblePluginVersionState = GlobalEnumerations.CompatiblePluginVersionStates.EQUAL;
                                }
                            }
                            else
                            {
                                if (pluginAll.CompatiblePluginVersion.RSMVersion != pluginAll.LatestPlugIn.RSMVersion)
                                {
                                    pluginAll.CompatiblePluginVersionState = GlobalEnumerations.CompatiblePluginVersionStates.NO_MATCH_IF_RSM;
                                }
                                else
                                {
                                    pluginAll.CompatiblePluginVersionState = GlobalEnumerations.CompatiblePluginVersionStates.NO_MATCH;
                                }
                            }

                            // EQUAL, EQUAL_IF_RSM and NO_MATCH add the compatible version to the
                            // entry, flagged as latest and carrying the state. NO_MATCH_IF_RSM and
                            // NO_CONFIG_XML leave only CompatiblePluginVersionState set.
                            if (pluginAll.CompatiblePluginVersionState == GlobalEnumerations.CompatiblePluginVersionStates.EQUAL || pluginAll.CompatiblePluginVersionState == GlobalEnumerations.CompatiblePluginVersionStates.EQUAL_IF_RSM || pluginAll.CompatiblePluginVersionState == GlobalEnumerations.CompatiblePluginVersionStates.NO_MATCH)
                            {
                                pluginAll.CompatiblePluginVersion.IsLatest = true;
                                pluginAll.CompatiblePluginVersion.CompatiblePluginState = pluginAll.CompatiblePluginVersionState;
                                pluginAll.AddPluginVersion(pluginAll.CompatiblePluginVersion);
                            }
                        }
                    }
                }
            }

            return dltList;
        }

        /// <summary>
        /// Returns the same list narrowed to entries whose latest version has the filter's plug-in
        /// name. Removal runs in a second loop after the key enumeration ends.
        /// </summary>
        public Dictionary<string, ScannerPlugIn> GetOnlineScannerList(ScannerPlugInVersion filterScannerPluginVersion)
        {
            Dictionary<string, ScannerPlugIn> dltList = GetOnlineScannerList();
            List<string> ScannerListToRemove = new List<string>();
            foreach (string portName in dltList.Keys)
            {
                if (dltList[portName].LatestPlugIn.PluginName != filterScannerPluginVersion.PluginName)
                {
                    ScannerListToRemove.Add(portName);
                }
            }
            foreach (string portName in ScannerListToRemove)
            {
                dltList.Remove(portName);
            }
            return dltList;
        }

        /// <summary>
        /// Returns the local plug-in for the model that has a version whose firmware equals
        /// firmware after ToUpper on both sides; otherwise returns the first plug-in for the model.
        /// Versions whose comparison throws, as with a null firmware, are skipped. With no local
        /// plug-in, returns a new ScannerPlugIn using the model as both family and name.
        /// </summary>
        public ScannerPlugIn GetPlugin(string ScannerModel, string firmware)
        {
            List<ScannerPlugIn> lstPlugIn = pluginManager.GetLocalPluginListByModel(ScannerModel.Trim());
            if (lstPlugIn.Count > 0)
            {
                foreach (var plugin in lstPlugIn)
                {
                    foreach (var pluginversion in plugin.ScannerPlugInVersionList.Values)
                    {
                        try
                        {
                            if (pluginversion.Firmware.ToUpper() == firmware.ToUpper())
                            {
                                return plugin;
                            }
                        }
                        catch
                        {
                        }
                    }
                }
                return lstPlugIn[0];  // Return first if none found.
            }
            else
            {
                return new ScannerPlugIn(ScannerModel, ScannerModel);
            }
        }

        /// <summary>
        /// Fills capabilities on every version of every local plug-in for the model and merges the
        /// other plug-ins' versions into the first one, which is returned. An error on a single
        /// version skips only that version.
        /// </summary>
        public ScannerPlugIn GetPlugin(string ScannerModel)
        {
            List<ScannerPlugIn> lstPlugIn = pluginManager.GetLocalPluginListByModel(ScannerModel.Trim());
            if (lstPlugIn.Count > 0)
            {
                foreach (var plugin in lstPlugIn)
                {
                    foreach (var pluginVesion in plugin.ScannerPlugInVersionList.Values)
                    {
                        try
                        {
                            pluginManager.FillCapabilities(pluginVesion);
                            // The first plug-in's own versions are not re-added to it; adding them
                            // would change its version list while this loop is enumerating that
                            // same list.
                            if (!ReferenceEquals(plugin, lstPlugIn[0]))
                            {
                                lstPlugIn[0].AddPluginVersion(pluginVesion);
                            }
                        }
                        catch
                        {
                        }
                    }
                }
                return lstPlugIn[0];
            }
            else
            {
                return new ScannerPlugIn(ScannerModel, ScannerModel);
            }
        }

        public List<ScannerPlugIn> GetPluginList(string ScannerModel)
        {

            return pluginManager.GetLocalPluginListByModel(ScannerModel.Trim());
        }

        /// <summary>
        /// Splits the plug-in name at its first and last hyphens and reports how the installed
        /// plug-ins compare. FOUND means an exact FullNameEx match, NOTFOUND means no available
        /// version, and OLDER or NEWER compare the revision against the best installed one. BADNAME
        /// covers a name with no hyphen or any exception while parsing or searching.
        /// </summary>
        private GlobalEnumerations.PluginStates GetPlugin(string pluginName, out ScannerPlugInVersion Plugin)
        {
            // Plugin starts as a new version so the revision comparison below has a first
            // candidate. It stays that way when nothing in the family matches, and the IsAvailable
            // check then gives NOTFOUND.
            Plugin = new ScannerPlugInVersion();
            try
            {
                if (pluginName.IndexOf('-') == -1)
                {
                    Plugin.IsAvailable = false;
                    Plugin.Family = "";
                    return GlobalEnumerations.PluginStates.BADNAME;
                }

                string familyModel = pluginName.Substring(0, pluginName.IndexOf('-'));

                List<ScannerPlugIn> lstPlugIn = pluginManager.GetLocalPluginListByModel(familyModel);

                // The model runs from just after the first hyphen to six characters before the
                // end. For a 12-character name whose family part has 2 characters, start is 3 and
                // length is 12 - 7 - 2 = 3, giving characters 3 to 5. A negative length throws and
                // ends in BADNAME.
                string model = pluginName.Substring(familyModel.Length + 1, pluginName.Length - 7 - familyModel.Length);

                string revision = pluginName.Substring(pluginName.LastIndexOf('-') + 1);

                foreach (var plugin in lstPlugIn)
                {
                    foreach (var pluginVersion in plugin.ScannerPlugInVersionList.Values)
                    {
                        // The inner loop stops at the first version whose Name differs from the
                        // model, so only the leading run of matching versions in each plug-in is
                        // examined.
                        if (pluginVersion.Name != model)
                        {
                            break;
                        }

                        if (pluginVersion.Family == familyModel)
                        {
                            if (pluginName == pluginVersion.FullNameEx)
                            {
                                Plugin = pluginVersion;
                                return GlobalEnumerations.PluginStates.FOUND;
                            }

                            // Among the family's versions, the one whose Revision sorts highest
                            // under string.Compare, a text comparison rather than a numeric one,
                            // is kept as the best candidate.
                            if (string.Compare(Plugin.Revision, pluginVersion.Revision) < 0)
                            {
                                Plugin = pluginVersion;
                            }
                        }
                    }
                }

                if (!Plugin.IsAvailable)
                {
                    return GlobalEnumerations.PluginStates.NOTFOUND;
                }

                // A requested revision that sorts before the best installed one is OLDER; an equal
                // or later one is NEWER.
                if (string.Compare(revision, Plugin.Revision) < 0)
                {
                    return GlobalEnumerations.PluginStates.OLDER;
                }
                else
                {
                    return GlobalEnumerations.PluginStates.NEWER;
                }
            }
            catch (Exception)
            {
                Plugin = new ScannerPlugInVersion();
                Plugin.IsAvailable = false;
                Plugin.Family = "";
                return GlobalEnumerations.PluginStates.BADNAME;
            }
        }

        /// <summary>
        /// Writes a text report to the plug-in list folder and opens it in Notepad. It covers every
        /// installed plug-in, its revisions with firmware, and the supported models of its latest
        /// version. Returns FILE_OPEN_ERROR if writing the file or starting Notepad throws, else
        /// NO_ERROR.
        /// </summary>
        public NGSolutionGlobals.GlobalEnumerations.IOReturnCodes ShowPluginList()
        {
            List<ScannerFamily> lstScanners = pluginManager.GetLocalPluginList();
            
            int plugincnt = 0;
            StringBuilder PluginList = new StringBuilder();
            StringBuilder File_String = new StringBuilder();

            foreach (ScannerFamily sfamilly in lstScanners)
            {
                foreach (ScannerPlugIn pIn in sfamilly.ScannerPlugInList)
                {
                    plugincnt = plugincnt + 1;
                    PluginList.AppendLine(Environment.NewLine + "------------------------------------------------------------------------------------------");
                    PluginList.AppendLine(Environment.NewLine + "Plug-in          : " + pIn.FullName);
                    PluginList.Append(Environment.NewLine + "Revisions        : ");

                    foreach (ScannerPlugInVersion pInV in pIn.ScannerPlugInVersionList.Values)
                    {
                        PluginList.Append(pInV.FullName + "  (Firmware: " + pInV.Firmware + ")" + Environment.NewLine + "                   ");
                    }

                    PluginList.Append(Environment.NewLine + "Supported Models : ");

                    foreach (string model in pIn.LatestPlugIn.Models)
                    {
                        PluginList.Append(model + Environment.NewLine + "                   ");
                    }
                }
            }

            PluginList.AppendLine(Environment.NewLine + "------------------------------------------------------------------------------------------" + Environment.NewLine + Environment.NewLine);
            PluginList.AppendLine("123Scan2 Version : " + System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString());
            PluginList.AppendLine("Report Created   : " + DateTime.Now.ToString());
            // The header is built after the loop because it includes the plug-in count; the
            // per-plug-in text is then appended to it.
            File_String.AppendLine("123Scan2 - List of Supported Scanners and Plug-ins");
            File_String.AppendLine("==================================================" + Environment.NewLine);
            File_String.AppendLine("Total plug-ins: " + plugincnt.ToString() + Environment.NewLine);
            File_String.AppendLine("To search for a specific scanner model number within Notepad click 'Ctrl' and 'F' simultaneously." + Environment.NewLine);
            File_String.AppendLine("To print this report click Help / Supported scanners and plug-ins." + Environment.NewLine);

            File_String = File_String.Append(PluginList);

            try
            {
                // The file name carries the current date and time, with hh as the 12-hour hour. A
                // file of that name already present is deleted first.
                string file_name = "\\123Scan Scanners & Plugins_" + DateTime.Now.ToString("yyyy.MM.dd") + "_" + DateTime.Now.ToString("hh-mm-ss") + ".txt";
                if (System.IO.File.Exists(Paths.ScannerPluginListPath+file_name))
                {
                    System.IO.File.Delete(Paths.ScannerPluginListPath + file_name);
                }

                System.IO.File.WriteAllText(Paths.ScannerPluginListPath + file_name, File_String.ToString());
                System.Diagnostics.Process.Start("notepad.exe", Paths.ScannerPluginListPath + file_name);
            }
            catch (Exception)
            {
                return GlobalEnumerations.IOReturnCodes.FILE_OPEN_ERROR;
            }

            return GlobalEnumerations.IOReturnCodes.NO_ERROR;
        }
    }
}
