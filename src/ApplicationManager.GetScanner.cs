using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.ComponentModel;
using System.ServiceProcess;

using NGScannerCommunication;
using NGSolutionGlobals;
using NGDataManager;
using NGStatistics;
using NGReportGen;
using NGSynapseCodec;
using NGSMSPackage;
using NGWebServiceManager;
using NGADFMachine;
using NGDLParsingCodec;
using NGPluginManager;

using Attribute = NGSolutionGlobals.Attribute;

namespace DorriLia
{
    public partial class ApplicationManager : IScannerDataProvider
    {
        #region Methods
        #region Get Scanner_Sync
        /// <summary>
        /// Creates a scanner from a plug-in version, reads its ADF, DLP and BARCODE capabilities
        /// into working values, and builds the ADF parameter category and the DL parsing category
        /// from them. The two device overloads call this first and stop unless the result is Valid.
        /// </summary>
        public Scanner GetScanner(ScannerPlugInVersion SelectedScannerVersion)
        {
            

            // An unavailable plug-in gives a NotValid scanner without asking pluginManager for
            // anything.
            if (!SelectedScannerVersion.IsAvailable)
                return new Scanner() { State = GlobalEnumerations.ScannerObjectStates.NotValid };
            try
            {
                Scanner tempScanner = pluginManager.GetScanner(SelectedScannerVersion);
                // The scanner is marked Valid before the setup below. Any later exception discards
                // this object, and the handler at the end returns a new NotValid scanner instead.
                tempScanner.State = GlobalEnumerations.ScannerObjectStates.Valid;
                tempScanner.Plugin = SelectedScannerVersion;
                // CreateConfigOptions catches its own exceptions, so a problem with the option
                // setup never changes this scanner's state.
                CreateConfigOptions(tempScanner);
                // These defaults are used when the ADF capability does not report the matching
                // attribute.
                string tempADFVersion = "1.0";
                int tempDataBufferSize = 200;
                int tempActionBufferSize = 50;
                int tempCriteriaBufferSize = 50;
                bool simpleDataFormat = false;
                bool supportSuffix2 = false;
                List<string> tempBarcodeTypes = new List<string>();
              
                // These DL parsing defaults are used when there is no DLP capability or it lacks
                // these attributes.
                string tempDLParsingVersion = "1.8";

                int tempDLParsingBufferSize = 100;


                // The "ADF" and "DLP" capabilities are both looked up inside the ADF capability
                // group. Items that are not Capability objects are skipped.
                if (tempScanner.Capabilities.ContainsKey(GlobalEnumerations.NGScannerCapabilities.ADF))
                {
                    foreach (object capabilityItem in tempScanner.Capabilities[GlobalEnumerations.NGScannerCapabilities.ADF].Capabilities)
                    {
                        if (capabilityItem is Capability)
                        {
                            Capability tempCap = (Capability)capabilityItem;
                            if (tempCap.ID == "ADF")
                            {
                                foreach (object attributeItem in tempCap.Attributes)
                                {
                                    if (attributeItem is Attribute)
                                    {
                                        Attribute tempAttr = (Attribute)attributeItem;

                                        switch (tempAttr.ID)
                                        {
                                            case "ADF-VERSION":
                                                // Only the first three characters are kept, so
                                                // "2.10.5" becomes "2.1". A value shorter than three
                                                // characters throws, which sends control to the
                                                // outer handler and makes the scanner NotValid.
                                                tempADFVersion = tempAttr.Value.Substring(0, 3);
                                                break;
                                            case "BUFF-SIZE":
                                                int.TryParse(tempAttr.Value,out tempDataBufferSize);
                                                break;
                                            case "ACTION-BUFF-SIZE-PER-RULE":
                                                int.TryParse(tempAttr.Value, out tempActionBufferSize);
                                                break;
                                            case "CRITERIA-BUFF-SIZE-PER-RULE":
                                                int.TryParse(tempAttr.Value, out tempCriteriaBufferSize);
                                                break;
                                            case "SIMPLE-DATA-FORMAT":
                                                // The match is exact and case-sensitive, so "True"
                                                // or "TRUE" leaves the flag false.
                                                simpleDataFormat = tempAttr.Value == "true" ? true : false;
                                                break;
                                            case "SUPPORT-SUFFIX2":
                                                supportSuffix2 = tempAttr.Value == "true" ? true : false;
                                                break;
                                        }
                                    }
                                }
                            }
                            if (tempCap.ID == "DLP")
                            {
                                foreach (object attributeItem in tempCap.Attributes)
                                {
                                    if (attributeItem is Attribute)
                                    {
                                        Attribute tempAttr = (Attribute)attributeItem;

                                        switch (tempAttr.ID)
                                        {
                                            case "DLP-VERSION":
                                                // The version string is used as given and only
                                                // matters later if raw parameters 645 and 646 both
                                                // exist.
                                                tempDLParsingVersion = tempAttr.Value; 
                                                break;
                                            case "DLP-BUFF-SIZE":
                                                // TryParse writes 0 when it fails, so the default is
                                                // restored explicitly. For example, "abc" ends as
                                                // 100, not 0.
                                                if (!int.TryParse(tempAttr.Value, out tempDLParsingBufferSize))                                       
                                                    tempDLParsingBufferSize = 100;                                              
                                                break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Each capability ID under BARCODE becomes a barcode type name passed to
                // InitialiseADF. With no BARCODE group, the list stays empty.
                if (tempScanner.Capabilities.ContainsKey(GlobalEnumerations.NGScannerCapabilities.BARCODE))
                {
                    foreach (object capabilityItem in tempScanner.Capabilities[GlobalEnumerations.NGScannerCapabilities.BARCODE].Capabilities)
                    {
                        if (capabilityItem is Capability)
                        {
                            Capability tempCap = (Capability)capabilityItem;
                            tempBarcodeTypes.Add(tempCap.ID);
                        }
                    }
                }

                // The version, barcode types and three buffer sizes collected above all feed a
                // single ADF global data object.
                ADFGlobalData tempADFData = ADFRuleMachine.Instance.InitialiseADF(tempADFVersion, tempBarcodeTypes, tempActionBufferSize, tempCriteriaBufferSize, tempDataBufferSize);
                Dictionary<int, ADFRuleSet> ruleSets = new Dictionary<int, ADFRuleSet>();
                // Five rule sets, keyed 0 to 4 and named "Default" and "Ruleset 1" to "Ruleset 4",
                // are all built on the same tempADFData, which is passed by reference.
                ruleSets.Add(0, new ADFRuleSet(0, "Default", ref tempADFData));
                ruleSets.Add(1, new ADFRuleSet(1, "Ruleset 1", ref tempADFData));
                ruleSets.Add(2, new ADFRuleSet(2, "Ruleset 2", ref tempADFData));
                ruleSets.Add(3, new ADFRuleSet(3, "Ruleset 3", ref tempADFData));
                ruleSets.Add(4, new ADFRuleSet(4, "Ruleset 4", ref tempADFData));
                tempScanner.AddADFRules(new ADFParaCat(tempADFData));
                tempScanner.ADFParameterCat.RuleSets = ruleSets;
                // A prefix or suffix is required only when SIMPLE-DATA-FORMAT was "true" and the
                // plug-in has raw parameter 235.
                tempScanner.ADFParameterCat.IsPrefixSuffixRequired = (simpleDataFormat && tempScanner.RawParameterDictionary.ContainsKey("235"));
                tempScanner.ADFParameterCat.ADFSetting = GlobalEnumerations.ADFSettings.Contiguous3OutOf3Match;
                tempScanner.ADFParameterCat.SupportSuffix2 = supportSuffix2;
                tempScanner.ADFParameterCat.PrefixSuffixSetting = GlobalEnumerations.PrefixSuffixSettings.IncludeTrigger;
                // Each flag needs both parameters of its pair. The blocks below each read the pair
                // they test: 99/105 set Prefix, 98/104 set Suffix1, and 100/106 set Suffix2.
                bool hasPrefix = (tempScanner.RawParameterDictionary.ContainsKey("98") && tempScanner.RawParameterDictionary.ContainsKey("104"));
                bool hasSuffix1 = tempScanner.RawParameterDictionary.ContainsKey("100") && tempScanner.RawParameterDictionary.ContainsKey("106");
                bool hasSuffix2 = tempScanner.RawParameterDictionary.ContainsKey("99") && tempScanner.RawParameterDictionary.ContainsKey("105");

                bool breakFlag = false;

                int keyCodeASCII;
            
                // The 99/105 pair decides Prefix and PrefixDefault.
                if(hasSuffix2)
                {                           
                    try
                    {
                        // Combines two parts of the parameter values into one key code. The
                        // characters 2 and 3 of each value are read as hex; the first gives the
                        // thousands, the second the rest. For example,
                        // "0x07" and "0x0D" give 7*1000 + 0x0D = 7013.
                        keyCodeASCII = Convert.ToInt32(tempScanner.RawParameterDictionary["99"].CurrentValue.Value.Trim().Substring(2, 2), 16) * 1000 + Convert.ToInt32(tempScanner.RawParameterDictionary["105"].CurrentValue.Value.Trim().Substring(2, 2), 16);
                    }
                    catch
                    {
                        // If the conversion fails for any reason, such as a value shorter than
                        // four characters, non-hex digits or a missing current value, the lookup
                        // uses 7013.
                        keyCodeASCII = 7 * 1000 + 13;
                    }
                    // All key code groups are searched and the first key whose KeyCodeASCII
                    // matches wins. If nothing matches, Prefix and PrefixDefault keep whatever
                    // they held.
                    foreach (ADFKeyCodeGroup group in tempScanner.ADFParameterCat.GlobalData.KeyCodeGroups.Values)
                    {
                        foreach (ADFKeyCode key in group.KeyCodes.Values)
                        {
                            if (key.KeyCodeASCII == keyCodeASCII)
                            {
                                tempScanner.ADFParameterCat.Prefix = key;
                                tempScanner.ADFParameterCat.PrefixDefault = key;
                                // The inner break only leaves the inner loop, so this flag lets
                                // the outer loop stop as well.
                                breakFlag = true;
                                break;
                            }

                        }
                        if (breakFlag == true)
                            break;
                    }
                    // The flag is reset so the next lookup block starts from false.
                    breakFlag = false;
                }
                
                // The 98/104 pair decides Suffix1 and Suffix1Default, using the same decoding,
                // fallback and search as the block above.
                if(hasPrefix)
                {
                    try
                    {
                        keyCodeASCII = Convert.ToInt32(tempScanner.RawParameterDictionary["98"].CurrentValue.Value.Trim().Substring(2, 2), 16) * 1000 + Convert.ToInt32(tempScanner.RawParameterDictionary["104"].CurrentValue.Value.Trim().Substring(2, 2), 16);
                    }
                    catch
                    {
                        keyCodeASCII = 7 * 1000 + 13;
                    }
                    foreach (ADFKeyCodeGroup group in tempScanner.ADFParameterCat.GlobalData.KeyCodeGroups.Values)
                    {
                        foreach (ADFKeyCode key in group.KeyCodes.Values)
                        {
                            if (key.KeyCodeASCII == keyCodeASCII)
                            {
                                tempScanner.ADFParameterCat.Suffix1 = key;
                                tempScanner.ADFParameterCat.Suffix1Default = key;
                                breakFlag = true;
                                break;
                            }

                        }
                        if (breakFlag == true)
                            break;
                    }    
                    breakFlag = false;                
                }

                // The 100/106 pair is used only when SUPPORT-SUFFIX2 was "true". It sets Suffix2
                // and Suffix2Default. No reset of breakFlag follows because nothing later reads
                // it.
                if (hasSuffix1 && tempScanner.ADFParameterCat.SupportSuffix2)
                {
                    try
                    {
                        keyCodeASCII = Convert.ToInt32(tempScanner.RawParameterDictionary["100"].CurrentValue.Value.Trim().Substring(2, 2), 16) * 1000 + Convert.ToInt32(tempScanner.RawParameterDictionary["106"].CurrentValue.Value.Trim().Substring(2, 2), 16);
                    }
                    catch
                    {
                        keyCodeASCII = 7 * 1000 + 13;
                    }
                    foreach (ADFKeyCodeGroup group in tempScanner.ADFParameterCat.GlobalData.KeyCodeGroups.Values)
                    {
                        foreach (ADFKeyCode key in group.KeyCodes.Values)
                        {
                            if (key.KeyCodeASCII == keyCodeASCII)
                            {
                                tempScanner.ADFParameterCat.Suffix2 = key;
                                tempScanner.ADFParameterCat.Suffix2Default = key;
                                breakFlag = true;
                                break;
                            }

                        }
                        if (breakFlag == true)
                            break;
                    }                
                }

                // A full DL parsing category is built only when raw parameters 645 and 646 both
                // exist. Otherwise an empty category with null parameter and data, but the same
                // buffer size, is attached, so every scanner that gets this far has one.
                if ((tempScanner.RawParameterDictionary.ContainsKey("646")) && (tempScanner.RawParameterDictionary.ContainsKey("645")))
                {
                    DLParsingGlobalData tempDLParseData = DLParsingCodec.GetDLParsingGlobalData(tempDLParsingVersion);
                    DLParsingParaCat tempDLParsing = new DLParsingParaCat(tempScanner.RawParameterDictionary["645"], tempDLParseData, tempDLParsingBufferSize);
                    tempScanner.AddDLParsingRules(tempDLParsing);
                    // The default comes from parameter 646's DefaultValue and is applied after the
                    // category has been attached to the scanner.
                    DLParsingCodec.SetDefault(tempDLParsing, tempScanner.RawParameterDictionary["646"].DefaultValue.Value);
                }
                else
                    tempScanner.AddDLParsingRules(new DLParsingParaCat(null, null, tempDLParsingBufferSize));


                // A scanner built only from the plug-in starts with IsCableSettingChanged false.
                // The RSM overload later sets it to true.
                tempScanner.IsCableSettingChanged = false;
                return tempScanner;
            }
            catch (Exception ex)
            {
                // Any exception in the setup gives a brand-new NotValid scanner, and the partly
                // built one is dropped.
                return new Scanner() { State = GlobalEnumerations.ScannerObjectStates.NotValid };
            }
        }

        /// <summary>
        /// Fills the scanner's configuration options from the application settings XML and stored
        /// preferences, then trims the choices of options 100302 and 100300 to what the scanner's
        /// programming barcode types allow.
        /// </summary>
        private void CreateConfigOptions(Scanner tempScanner)
        {
            // Every exception is swallowed here. For example, a missing "100302" entry throws
            // KeyNotFoundException, which stops all later steps and leaves the options only partly
            // set.
            try
            {
                // The XPath selects every child element of config-preferences.
                XmlNodeList requiredNodes = ApplicationResource.GetManager().GetSettingXMLNodeList("/child::appconfig/child::settings/child::config-preferences/child::*");
                // When no nodes are found, ConfigOptions keeps whatever the plug-in scanner
                // already had, and that is what gets flattened next.
                if (requiredNodes != null)
                {
                    tempScanner.ConfigOptions = this.pluginManager.ReadParameters(requiredNodes);
                }
                readParameterTreeToDictionary(tempScanner.ConfigOptions, tempScanner.ConfigOptionsDictionary);
                foreach (Parameter config in tempScanner.ConfigOptionsDictionary.Values)
                {
                    // A non-empty stored preference replaces the option's current value, and an
                    // empty one leaves it alone.
                    if (ApplicationResource.GetManager().PreferenceGet(config.ID) != string.Empty)
                        config.SetCurrentValue(ApplicationResource.GetManager().PreferenceGet(config.ID));
                }

                // The per-row limit comes from the CODE128 programming barcode type, or is 6 when
                // the scanner does not support it.
                ProgrammingBarcodeType type = tempScanner.SupportedProgrammingBarcodeTypes.FirstOrDefault(s => (s.BarcodeID == "PBC-CODE128"));

                int maxBarcodesPerRow = 0;
                if (type != null)
                    maxBarcodesPerRow = type.MaxBarcodesPerPage;
                else
                    maxBarcodesPerRow = 6;

                int tempIndex = 0;
                List<string> valuesToRemove = new List<string>();
                // Keys are collected first and removed afterwards, because removing entries from
                // the collection while enumerating its keys would throw.
                foreach (string key in tempScanner.ConfigOptionsDictionary["100302"].ParaValues.Keys)
                {
                    tempIndex = Int32.MaxValue;
                    int.TryParse(tempScanner.ConfigOptionsDictionary["100302"].ParaValues[key].Caption, out tempIndex);
                    // With a limit of 6 and captions "1" to "10", the entries captioned "7" to
                    // "10" are removed.
                    if (tempIndex > maxBarcodesPerRow)
                    {
                        valuesToRemove.Add(key);
                    }
                }
                foreach (string key in valuesToRemove)
                {
                    tempScanner.ConfigOptionsDictionary["100302"].ParaValues.Remove(key);
                }
                // The current value becomes the last remaining entry in enumeration order. If
                // every entry was removed, Last throws and the catch ends the method before option
                // 100300 is touched.
                tempScanner.ConfigOptionsDictionary["100302"].SetCurrentValue(tempScanner.ConfigOptionsDictionary["100302"].ParaValues.Last().Value.Value);

                int totalValues = 0;
                // Weights are summed for every supported type: DATAMATRIX 8, PDF417 4,
                // CODE128CONCAT 2, CODE128 1. Other IDs add nothing, and a repeated type adds its
                // weight again.
                foreach (ProgrammingBarcodeType bcType in tempScanner.SupportedProgrammingBarcodeTypes)
                {
                    switch (bcType.BarcodeID)
                    {
                        case "PBC-DATAMATRIX":
                            totalValues = totalValues + 8;
                            break;
                        case "PBC-PDF417":
                            totalValues = totalValues +4;
                            break;
                        case "PBC-CODE128CONCAT":
                            totalValues = totalValues + 2;
                            break;
                        case "PBC-CODE128":
                            totalValues = totalValues + 1;
                            break;
                    }

                }
                // The thresholds decide which choices of option 100300 remain. For example, PDF417
                // plus CODE128 gives 5, which removes only "3". CODE128 alone gives 1, which
                // removes "3", "2" and "1". DATAMATRIX alone gives 8 and keeps all three.
                if (totalValues < 8)
                {
                    tempScanner.ConfigOptionsDictionary["100300"].ParaValues.Remove("3");   
                    
                }
                
                if (totalValues < 4)
                {
                    tempScanner.ConfigOptionsDictionary["100300"].ParaValues.Remove("2"); 
                    
                }
                if (totalValues < 2)
                {
                    tempScanner.ConfigOptionsDictionary["100300"].ParaValues.Remove("1");                   
                }
                // As with 100302, the current value becomes the last remaining choice, and an
                // empty collection throws into the silent catch.
                tempScanner.ConfigOptionsDictionary["100300"].SetCurrentValue(tempScanner.ConfigOptionsDictionary["100300"].ParaValues.Last().Value.Value);
            }
            catch { }
        }

        /// <summary>
        /// Builds a scanner for an RSM-connected device. It starts from the plug-in scanner, then
        /// reads parameter values from the device in separate requests for the bulk list, the USB
        /// configuration name, array parameters and single parameters. After decoding ADF, DLP and
        /// Synapse data, it writes the configuration name back to the device.
        /// </summary>
        public Scanner GetScanner(RSMScanner ConnectedScanner)
        {
            try
            {
                Scanner requiredScanner = GetScanner(ConnectedScanner.PlugIn);
                List<string> attribList = new List<string>();
                bool hasAttribList = false;
                // If the connected plug-in gives a NotValid scanner, the latest plug-in is tried
                // once instead.
                if (requiredScanner.State == GlobalEnumerations.ScannerObjectStates.NotValid)
                    requiredScanner = GetScanner(ConnectedScanner.LatestPlugIn);

                // For a device that is not RSM2, the plug-in is set to RSM version 1, provided a
                // plug-in was attached.
                if (ConnectedScanner.IsRSM2 == false && requiredScanner.Plugin != null)
                    requiredScanner.Plugin.RSMVersion = 1;

                // Any state other than Valid, including NotValid from both plug-ins, is returned
                // without talking to the device.
                if (requiredScanner.State != GlobalEnumerations.ScannerObjectStates.Valid)
                    return requiredScanner;

                try
                {
                    String query;
                    // The attribute list the device reports limits which parameters are requested.
                    // If the query fails or returns no attributes, hasAttribList stays false and every
                    // eligible parameter is requested.
                    if (rsmControl.GetAllScannerAttributes(ConnectedScanner, out query) == RSMStatus.Success)
                    {
                        XmlDocument tempXml = new XmlDocument();
                        tempXml.LoadXml(query);
                        foreach (XmlNode node in tempXml.SelectNodes(".//attribute"))
                        {
                            attribList.Add(node.InnerText);
                        }
                        if (attribList.Count > 0)
                        {
                            hasAttribList = true;
                            // Parameter 135 is added to a non-empty list, so it stays eligible
                            // even when the device does not report it.
                            attribList.Add("135");
                        }
                    }
                }
                catch (Exception ex)
                {
                }
                
                {
                    // These nested braces only open scopes and do not change the flow. The method
                    // returns from inside them.
                    string attribs = "";
                    {
                        string attribsVal = "";
                        {
                            string arrayParamIds = "";
                            {
                                List<string> simpleParams = new List<string>();
                                {
                                    List<string> arrayParams = new List<string>();
                                    {
                                        RSMStatus _status = RSMStatus.InProcess;
                                        foreach (Parameter para in requiredScanner.RawParameterDictionary.Values)
                                        {
                                            int numericId = -1;
                                            int.TryParse(para.ID, out numericId);
                                            // IDs from 45000 to 49999 are never read. IDs that are
                                            // not numeric are skipped too, because TryParse leaves
                                            // numericId at 0 only for a valid parse and sets it to 0 on
                                            // failure, and the check requires numericId >= 0 together
                                            // with "R W P" permission, so non-numeric IDs pass
                                            // this check only if they parse. Only readable,
                                            // writable parameters are requested.
                                            if (numericId >= 45000 && numericId <= 49999)
                                                continue;
                                            // An ID that is not numeric leaves numericId at 0
                                            // after TryParse, so it passes this range test. For
                                            // such IDs the permission, which must be exactly "R W
                                            // P", is what decides.
                                            if ((numericId >= 0) && (para.Permission == "R W P"))
                                            {
                                                // String and array parameters are read one request
                                                // at a time or as one array request. Every other
                                                // value type joins the single bulk list.
                                                if ((para.ValueType == "S") || (para.ValueType == "A"))
                                                {
                                                    // IDs in SAFE_ARRRAY_PARAMETER_LIST are gathered for
                                                    // one combined request. The USB configuration name
                                                    // is left out here because it is read on its own
                                                    // below.
                                                    if (GlobalConstants.SAFE_ARRRAY_PARAMETER_LIST.Contains(para.ID))
                                                    {
                                                        if (hasAttribList == false || attribList.Contains(para.ID))
                                                            arrayParams.Add(para.ID);
                                                    }
                                                    else if (para.ID != GlobalConstants.USB_CONFIG_NAME_PARAMETER)
                                                    {
                                                        if (hasAttribList == false || attribList.Contains(para.ID))
                                                            simpleParams.Add(para.ID);
                                                    }
                                                }
                                                else
                                                {
                                                    if (hasAttribList == false || attribList.Contains(para.ID))
                                                        attribs += para.ID + ",";
                                                }
                                            }
                                        }

                                        if (attribs.Length > 0)
                                        {
                                            // The trailing comma is dropped, so "1,2,3," becomes
                                            // "<attrib_list>1,2,3</attrib_list>".
                                            attribs = "<attrib_list>" + attribs.Substring(0, attribs.Length - 1) + "</attrib_list>";
                                            // The bulk list is first requested with the privilege
                                            // flag off.
                                            rsmControl.EnterPrivilegeModeWhenProgramming = false;
                                            _status = rsmControl.GetScannerAttributes(ConnectedScanner, attribs, out attribsVal);
                                            if (_status != RSMStatus.Success)
                                            {
                                                if (_status == RSMStatus.PrivilegeRequired)
                                                {
                                                    // On PrivilegeRequired, ID 533 is put at the front
                                                    // of the list and the request is sent once more, for
                                                    // example "<attrib_list>533,1,2,3</attrib_list>".
                                                    attribs = attribs.Replace("<attrib_list>", "<attrib_list>533,");
                                                    rsmControl.EnterPrivilegeModeWhenProgramming = false;

                                                    _status = rsmControl.GetScannerAttributes(ConnectedScanner, attribs, out attribsVal);
                                                }

                                                if (_status != RSMStatus.Success)
                                                {
                                                    // If the request still fails, the scanner is
                                                    // returned as Failed, and none of the later groups
                                                    // are requested.
                                                    requiredScanner.State = GlobalEnumerations.ScannerObjectStates.Failed;
                                                    return requiredScanner;
                                                }
                                            }
                                            readAttribList(requiredScanner, attribsVal, true);
                                        }

                                        // The configuration name is read only if the plug-in
                                        // defines its parameter. A failed read is not fatal and
                                        // gives the name "Untitled_USB".
                                        if ((requiredScanner.RawParameterDictionary.ContainsKey(GlobalConstants.USB_CONFIG_NAME_PARAMETER)))
                                        {
                                            attribs = "<attrib_list>533," + GlobalConstants.USB_CONFIG_NAME_PARAMETER + "</attrib_list>";
                                            rsmControl.EnterPrivilegeModeWhenProgramming = false;
                                            _status = rsmControl.GetScannerAttributes(ConnectedScanner, attribs, out attribsVal);
                                            if (_status == RSMStatus.Success)
                                            {
                                                readAttribList(requiredScanner, attribsVal, true);
                                                // Trimming removes the padding that is added when
                                                // the name is written back at the end of this
                                                // method.
                                                requiredScanner.ConfigName = requiredScanner.RawParameterDictionary[GlobalConstants.USB_CONFIG_NAME_PARAMETER].CurrentValue.Value.Trim();
                                            }
                                            else
                                            {
                                                requiredScanner.ConfigName = "Untitled_USB";
                                            }
                                        }
                                        else
                                        {
                                            // Unable to read the configuration name but it will still be allowed to load.
                                            requiredScanner.ConfigName = "Untitled_USB";
                                        }


                                        if (arrayParams.Count > 0)
                                        {
                                            // The IDs are ordered with compareStringAsInt before
                                            // the list is built.
                                            arrayParams.Sort(new Comparison<string>((s1, s2) => compareStringAsInt(s1, s2)));

                                            foreach (string id in arrayParams)
                                            {
                                                arrayParamIds += id + ",";
                                            }
                                            // Only a single array parameter gets 533 in front. For
                                            // example, ["300"] gives
                                            // "<attrib_list>533,300</attrib_list>", while
                                            // ["300","301"] gives
                                            // "<attrib_list>300,301</attrib_list>".
                                            if (arrayParams.Count == 1)
                                                attribs = "<attrib_list>533," + arrayParamIds.Substring(0, arrayParamIds.Length - 1) + "</attrib_list>";
                                            else
                                                attribs = "<attrib_list>" + arrayParamIds.Substring(0, arrayParamIds.Length - 1) + "</attrib_list>";
                                            

                                            // Array parameters are requested with the privilege
                                            // flag on, and a failure makes the scanner Failed.
                                            rsmControl.EnterPrivilegeModeWhenProgramming = true;
                                            _status = rsmControl.GetScannerAttributes(ConnectedScanner, attribs, out attribsVal);
                                            if (_status != RSMStatus.Success)
                                            {
                                                requiredScanner.State = GlobalEnumerations.ScannerObjectStates.Failed;
                                                return requiredScanner;
                                            }
                                            readAttribList(requiredScanner, attribsVal, true);
                                        }

                                        if (simpleParams.Count > 0)
                                        {
                                            foreach (string id in simpleParams)
                                            {
                                                // Parameter 135 is the only single parameter
                                                // requested with the privilege flag on.
                                                if (id == "135")
                                                    rsmControl.EnterPrivilegeModeWhenProgramming = true;
                                                else
                                                    rsmControl.EnterPrivilegeModeWhenProgramming = false;

                                                attribs = "<attrib_list>533," + id + "</attrib_list>";
                                                _status = rsmControl.GetScannerAttributes(ConnectedScanner, attribs, out attribsVal);
                                                if (_status != RSMStatus.Success)
                                                {
                                                    // A failed read of 614 is tolerated. readAttribList
                                                    // is still called with whatever the failed call
                                                    // returned in attribsVal.
                                                    if (id != "614")
                                                    {
                                                        requiredScanner.State = GlobalEnumerations.ScannerObjectStates.Failed;
                                                        return requiredScanner;
                                                    }
                                                }
                                                readAttribList(requiredScanner, attribsVal, true);
                                            }
                                        }
                                        // A failure in processADF marks the scanner ADFInvalid,
                                        // but the remaining steps still run and the scanner is
                                        // still returned.
                                        if (requiredScanner.RawParameterDictionary.ContainsKey("392"))
                                        {
                                            try
                                            {
                                                processADF(requiredScanner);
                                            }
                                            catch (Exception ex)
                                            {
                                                requiredScanner.State = GlobalEnumerations.ScannerObjectStates.ADFInvalid;
                                            }
                                            
                                        }

                                        if (requiredScanner.RawParameterDictionary.ContainsKey("646"))
                                        {
                                            try
                                            {
                                                processDLP(requiredScanner);
                                            }
                                            catch (Exception ex)
                                            {
                                                // A DLP decoding failure uses the same ADFInvalid
                                                // state as an ADF failure.
                                                requiredScanner.State = GlobalEnumerations.ScannerObjectStates.ADFInvalid;
                                            }

                                        }

                                        if (requiredScanner.RawParameterDictionary.ContainsKey("135"))
                                        {
                                            try
                                            {
                                                DecodeSynapseBuffer(requiredScanner, string.Empty);
                                            }
                                            catch (Exception ex)
                                            {
                                                // A Synapse decoding failure gives
                                                // ADFAndCableInvalid if ADF or DLP processing
                                                // already failed, and CableInvalid otherwise.
                                                requiredScanner.State = requiredScanner.State == GlobalEnumerations.ScannerObjectStates.ADFInvalid ? GlobalEnumerations.ScannerObjectStates.ADFAndCableInvalid : GlobalEnumerations.ScannerObjectStates.CableInvalid;

                                            }
                                        }

                                        rsmControl.EnterPrivilegeModeWhenProgramming = false;
                                        // The configuration name is written back padded with
                                        // spaces to 16 characters, and the result of this call is
                                        // not checked. PadRight does not shorten a name that is
                                        // already longer than 16.
                                        rsmControl.SetAttributes(ConnectedScanner, "<attrib_list><attribute><id>" + GlobalConstants.USB_CONFIG_NAME_PARAMETER + "</id><datatype>S</datatype><value>" + requiredScanner.ConfigName.PadRight(16, ' ') + "</value></attribute></attrib_list>", true);
                                        // After the write, the shared rsmControl is left with the
                                        // privilege flag on.
                                        rsmControl.EnterPrivilegeModeWhenProgramming = true;

                                        // A scanner read over RSM reaches this point with
                                        // IsCableSettingChanged true, unlike the other two
                                        // overloads.
                                        requiredScanner.IsCableSettingChanged = true;

                                        return requiredScanner;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception anywhere outside the inner handlers gives a new NotResponding
                // scanner.
                return new Scanner() { State = GlobalEnumerations.ScannerObjectStates.NotResponding };
            }
        }
        /// <summary>
        /// Builds a scanner for an SPCI-connected device from one full configuration read. It
        /// decodes ADF, DLP and Synapse data from that reply and then releases the device.
        /// </summary>
        public Scanner GetScanner(SPCIScanner ConnectedScanner)
        {
            // Without a plug-in, the result is Failed before anything else is done.
            if (ConnectedScanner.PlugIn == null)
                return new Scanner() { State = GlobalEnumerations.ScannerObjectStates.Failed };

            Scanner requiredScanner = GetScanner(ConnectedScanner.PlugIn);
            if (requiredScanner.State != GlobalEnumerations.ScannerObjectStates.Valid)
                return requiredScanner;

            try
            {
                string attribs = "";
                // The whole configuration arrives as one text in attribs. The same text is parsed
                // below and searched again for parameter 135.
                SPCIStatus _status = spciControl.GetConfiguration(ConnectedScanner, true, out attribs);
                if (_status != SPCIStatus.Success)
                {
                    // CommunicationFailed, Failed and NoResponse map to NotResponding, ScannerBusy
                    // maps to Failed, and every other status maps to UnExpectedErrorOccurred.
                    switch (_status)
                    {
                        case SPCIStatus.CommunicationFailed:
                        case SPCIStatus.Failed:
                        case SPCIStatus.NoResponse:
                            requiredScanner.State = GlobalEnumerations.ScannerObjectStates.NotResponding;
                            break;
                        case SPCIStatus.ScannerBusy:
                            requiredScanner.State = GlobalEnumerations.ScannerObjectStates.Failed;
                            break;
                        case SPCIStatus.ScannerConnected:
                        case SPCIStatus.ScannerDisconnected:
                        case SPCIStatus.ScannerPresent:
                        case SPCIStatus.ScannerNotPresent:
                        case SPCIStatus.None:
                        default:
                            requiredScanner.State = GlobalEnumerations.ScannerObjectStates.UnExpectedErrorOccurred;
                            break;
                    }
                }
                if (requiredScanner.State != GlobalEnumerations.ScannerObjectStates.Valid)
                    return requiredScanner;

                readAttribList(requiredScanner, attribs, false);
                // SPCI devices always get the fixed name "Untitled_RS232", because no name is read
                // from them.
                requiredScanner.ConfigName = "Untitled_RS232";

                if (requiredScanner.RawParameterDictionary.ContainsKey("392"))
                {
                    try
                    {
                        processADF(requiredScanner);
                    }
                    catch (Exception ex)
                    {
                        requiredScanner.State = GlobalEnumerations.ScannerObjectStates.ADFInvalid;
                    }

                }

                if (requiredScanner.RawParameterDictionary.ContainsKey("646"))
                {
                    try
                    {
                        processDLP(requiredScanner);
                    }
                    catch (Exception ex)
                    {
                        requiredScanner.State = GlobalEnumerations.ScannerObjectStates.ADFInvalid;
                    }

                }
        
                // When parameter 135 is in the raw dictionary, the Synapse data is decoded from
                // it. Otherwise the value of attribute 135 is taken from the configuration text.
                if (requiredScanner.RawParameterDictionary.ContainsKey("135"))
                {
                    try
                    {
                        DecodeSynapseBuffer(requiredScanner, string.Empty);
                    }
                    catch (Exception ex)
                    {
                        requiredScanner.State = requiredScanner.State == GlobalEnumerations.ScannerObjectStates.ADFInvalid ? GlobalEnumerations.ScannerObjectStates.ADFAndCableInvalid : GlobalEnumerations.ScannerObjectStates.CableInvalid;
                    }
                }
                else
                {
                    // An empty result from getAttributeValue means no Synapse data, so decoding is
                    // skipped and the state is unchanged.
                    string syncBytes = getAttributeValue(attribs, "135");
                    if (syncBytes != string.Empty)
                    {
                        try
                        {
                            DecodeSynapseBuffer(requiredScanner, syncBytes);
                        }
                        catch (Exception ex)
                        {
                            requiredScanner.State = requiredScanner.State == GlobalEnumerations.ScannerObjectStates.ADFInvalid ? GlobalEnumerations.ScannerObjectStates.ADFAndCableInvalid : GlobalEnumerations.ScannerObjectStates.CableInvalid;
                        }

                    }
                }
                try
                {
                    // The device is released after decoding, and any exception from the release is
                    // ignored.
                    this.SPCIControl.ReleaseScanner(ConnectedScanner);
                }
                catch (Exception ex) { }         
                requiredScanner.IsCableSettingChanged = false;
                return requiredScanner;
            }
            catch (Exception ex)
            {
                // An exception in the main work gives a new Failed scanner, so a partly read one
                // is never returned.
                return new Scanner() { State = GlobalEnumerations.ScannerObjectStates.Failed };
            }
        }
        /// <summary>
        /// Loading from a file path passes true as the second argument of the two-argument
        /// GetScanner overload.
        /// </summary>
        public Scanner GetScanner(string FilePath)
        {
            return GetScanner(FilePath, true);
        }

        #endregion
        #endregion
    }
}
