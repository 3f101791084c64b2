/*
 * Turns a scanner's raw parameter values into ADF settings and prefix/suffix key codes, and reads,
 * saves, emails, exports and resets scanner statistics. processADF reads the rule parameter 392,
 * the mode parameter 235 and the action/key-code pairs 98–103 and 104–109 from
 * RawParameterDictionary, then writes the results into ADFParameterCat. The ADFSetting chosen from
 * the rule string can later be overridden by the suffix-1 step and by the final prefix/suffix
 * check. Statistics come either from a file, through Get123Scan2FileInfo and statisticsManager, or
 * from a connected scanner, through StatisticsManager.GetManager(). SaveScannerStatistics writes
 * the XML statistics file, and EmailScannerStatistics relies on it to build the attachment it
 * sends.
 */
using NGADFMachine;
using NGDLParsingCodec;
using NGEmailClient;
using NGReportGen;
using NGScannerCommunication;
using NGSolutionGlobals;
using NGSynapseCodec;
using NGVendor;
using NGWebServiceManager;
using NGStatistics;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.ServiceProcess;
using System.IO;
using System.Xml;
using System.Text;
using System.Windows;
using NGValidator;
using PluginManager.Classes;
using PluginManager.Classes.Enumerations;
using System.Globalization;
using PluginManager;

namespace DorriLia
{
    public partial class ApplicationManager : IScannerDataProvider
    {
        /// <summary>
        /// Fills returnScanner.ADFParameterCat from the raw parameters in a fixed order: the rule
        /// string first, then the prefix/suffix mode, then the prefix, suffix 1 and suffix 2 key
        /// codes, and last a fallback for output that uses only a prefix or suffix. The order
        /// matters because later steps can overwrite the ADFSetting chosen from the rule string.
        /// When a parameter is absent, the matching PrefixSuffixSetting, Prefix or Suffix property
        /// is left as it was. Only ADFSetting is reset up front.
        /// </summary>
        private static void processADF(Scanner returnScanner)
        {
            // Each prefix or suffix needs both its action parameter and its key-code parameter. If
            // only one of the two is present, that prefix or suffix is skipped entirely.
            bool hasSuffix1Parameters = returnScanner.RawParameterDictionary.ContainsKey("98") && returnScanner.RawParameterDictionary.ContainsKey("104");
            bool hasSuffix2Parameters = returnScanner.RawParameterDictionary.ContainsKey("100") && returnScanner.RawParameterDictionary.ContainsKey("106");
            bool hasPrefixParameters = returnScanner.RawParameterDictionary.ContainsKey("99") && returnScanner.RawParameterDictionary.ContainsKey("105");
            bool hasRuleParameter = returnScanner.RawParameterDictionary.ContainsKey("392");
            bool hasPrefixSuffixModeParameter = returnScanner.RawParameterDictionary.ContainsKey("235");
            // Starting from None means that a scanner without parameter 392 ends with no
            // formatting rule, unless the prefix/suffix fallback at the end applies.
            returnScanner.ADFParameterCat.ADFSetting = GlobalEnumerations.ADFSettings.None;
            if (hasRuleParameter)
            {
                bool settingDecided = false;
                int length = "0x00 ".Length;
                int length2 = returnScanner.ADFParameterCat.GlobalData.AppendAnEnterADFBuffer.Length;
                int length3 = returnScanner.ADFParameterCat.GlobalData.AppendATabADFBuffer.Length;
                // A value starting with "0x00 " means no formatting rule, and settingDecided then skips
                // both the suffix checks and rule parsing. Prefix and suffix parameters are still
                // read further down.
                if (returnScanner.RawParameterDictionary["392"].CurrentValue.Value.ToUpper().StartsWith("0x00 ".ToUpper()))
                {
                    returnScanner.ADFParameterCat.ADFSetting = GlobalEnumerations.ADFSettings.None;
                    settingDecided = true;
                }
                // The Enter and Tab shortcut checks run only when the category does not require
                // prefix/suffix handling; otherwise such strings go through the full rule parser
                // below. If the value started with both buffers, the Tab check runs second and
                // wins.
                if (!returnScanner.ADFParameterCat.IsPrefixSuffixRequired && !settingDecided)
                {
                    if (returnScanner.RawParameterDictionary["392"].CurrentValue.Value.ToUpper().StartsWith(returnScanner.ADFParameterCat.GlobalData.AppendAnEnterADFBuffer.ToUpper()))
                    {
                        returnScanner.ADFParameterCat.ADFSetting = GlobalEnumerations.ADFSettings.SuffixEnter;
                        settingDecided = true;
                    }
                    if (returnScanner.RawParameterDictionary["392"].CurrentValue.Value.ToUpper().StartsWith(returnScanner.ADFParameterCat.GlobalData.AppendATabADFBuffer.ToUpper()))
                    {
                        returnScanner.ADFParameterCat.ADFSetting = GlobalEnumerations.ADFSettings.SuffixTab;
                        settingDecided = true;
                    }
                }
                if (!settingDecided)
                {
                    // The local copy of GlobalData is passed by ref to the parser, and the action
                    // library used below is read from this local variable after that call.
                    ADFGlobalData aDFGlobalData = returnScanner.ADFParameterCat.GlobalData;
                    Dictionary<int, ADFRuleSet> rules = new Dictionary<int, ADFRuleSet>();
                    try
                    {
                        // Any exception from the parser itself skips to the outer catch. That
                        // catch stores the rule sets parsed from "0x00 " and resets ADFSetting to
                        // None.
                        rules = ADFRuleMachine.Instance.GetADFRuleSets(returnScanner.RawParameterDictionary["392"].CurrentValue.Value, ref aDFGlobalData);
                        try
                        {
                            List<ADFAction> list = new List<ADFAction>();
                            // Builds six actions, one for each parameter pair from 98/104 to
                            // 103/109. Slot i holds the action selected by parameter 98+i, with
                            // the key code chosen by parameter 104+i. A missing parameter leaves
                            // action byte 7 and key-code index 13.
                            for (int i = 0; i < 6; i++)
                            {
                                string actionParameterId = (i + 98).ToString();
                                string keyCodeParameterId = (i + 104).ToString();
                                int actionByte = 7;
                                int keyCodeIndex = 13;
                                if (returnScanner.RawParameterDictionary.ContainsKey(actionParameterId))
                                {
                                    // Parsing starts after the two-character "0x" prefix. If
                                    // TryParse fails, actionByte becomes 0 rather than keeping the
                                    // default 7, so a malformed value selects action value 64.
                                    int.TryParse(returnScanner.RawParameterDictionary[actionParameterId].CurrentValue.Value.Substring(2), NumberStyles.HexNumber, null, out actionByte);
                                }
                                if (returnScanner.RawParameterDictionary.ContainsKey(keyCodeParameterId))
                                {
                                    int.TryParse(returnScanner.RawParameterDictionary[keyCodeParameterId].CurrentValue.Value.Substring(2), NumberStyles.HexNumber, null, out keyCodeIndex);
                                }
                                // The ADF value looked up is 64 plus the parsed byte; for example,
                                // "0x05" selects ADFValue 69. KeyCodeList is indexed directly, so
                                // an index outside the list throws, and the inner catch handles
                                // it.
                                ADFAction actionByADFValue = aDFGlobalData.ActionLibrary.GetActionByADFValue(64 + actionByte);
                                actionByADFValue.SetCurrentValue(actionByADFValue.KeyCodeList[keyCodeIndex]);
                                list.Add(actionByADFValue);
                            }

                            // Rule actions with ADFValue 113 to 118 are replaced by the six
                            // parameter-defined actions. For example, ADFValue 113 takes list[0]
                            // from pair 98/104, and 118 takes list[5] from pair 103/109. Each
                            // replacement is a clone, so no two rules share one action object.
                            foreach (ADFRuleSet ruleSet in rules.Values)
                            {
                                foreach (ADFRule rule in ruleSet.Rules)
                                {
                                    for (int j = 0; j < rule.ADFActions.Count; j++)
                                    {
                                        ADFAction aDFAction = rule.ADFActions[j];
                                        if (aDFAction.ADFValue > 112 && aDFAction.ADFValue < 119)
                                        {
                                            rule.EditAction(j, list[aDFAction.ADFValue - 113].Clone());
                                        }
                                    }
                                }
                            }
                        }
                        catch
                        {
                            // A failure while building or substituting actions only flags the
                            // scanner state. The parsed rules are still stored below, and
                            // placeholders not yet reached stay unreplaced.
                            returnScanner.State = GlobalEnumerations.ScannerObjectStates.Cannot_Analyse_ADF_String;
                        }
                        // When the parser returned rules, ADFSetting becomes Rule. The rules in
                        // each rule set are renamed "Unknown Rule 1", "Unknown Rule 2" and so on,
                        // with numbering restarting at 1 for every rule set.
                        if (rules != null)
                        {
                            returnScanner.ADFParameterCat.ADFSetting = GlobalEnumerations.ADFSettings.Rule;
                            foreach (ADFRuleSet ruleSet in rules.Values)
                            {
                                int ruleNumber = 1;
                                foreach (ADFRule rule in ruleSet.Rules)
                                {
                                    rule.Name = "Unknown Rule " + ruleNumber;
                                    ruleNumber++;
                                }
                            }

                            returnScanner.ADFParameterCat.RuleSets = rules;
                            // MemoryRefresh runs only on this path, after the new RuleSets have
                            // been assigned.
                            returnScanner.ADFParameterCat.MemoryRefresh();
                        }
                        else
                        {
                            // A null result is replaced by the rule sets parsed from "0x00 ".
                            // ADFSetting stays None here, because nothing in this branch has set
                            // it.
                            rules = ADFRuleMachine.Instance.GetADFRuleSets("0x00 ", ref aDFGlobalData);
                            returnScanner.ADFParameterCat.RuleSets = rules;
                        }
                    }
                    catch (Exception)
                    {
                        returnScanner.ADFParameterCat.RuleSets = ADFRuleMachine.Instance.GetADFRuleSets("0x00 ", ref aDFGlobalData);
                        returnScanner.ADFParameterCat.ADFSetting = GlobalEnumerations.ADFSettings.None;
                    }

                    settingDecided = true;
                }
            }
            if (hasPrefixSuffixModeParameter)
            {
                // Values "0" to "7" map to the prefix/suffix combinations. Any other string, such
                // as one with surrounding spaces, gives None, which the final check treats the
                // same as Disabled.
                switch (returnScanner.RawParameterDictionary["235"].CurrentValue.Value)
                {
                    case "0":
                        returnScanner.ADFParameterCat.PrefixSuffixSetting = GlobalEnumerations.PrefixSuffixSettings.Disabled;
                        break;
                    case "1":
                        returnScanner.ADFParameterCat.PrefixSuffixSetting = GlobalEnumerations.PrefixSuffixSettings.Suffix1;
                        break;
                    case "2":
                        returnScanner.ADFParameterCat.PrefixSuffixSetting = GlobalEnumerations.PrefixSuffixSettings.Suffix2;
                        break;
                    case "3":
                        returnScanner.ADFParameterCat.PrefixSuffixSetting = GlobalEnumerations.PrefixSuffixSettings.Suffix1AndSuffix2;
                        break;
                    case "4":
                        returnScanner.ADFParameterCat.PrefixSuffixSetting = GlobalEnumerations.PrefixSuffixSettings.Prefix;
                        break;
                    case "5":
                        returnScanner.ADFParameterCat.PrefixSuffixSetting = GlobalEnumerations.PrefixSuffixSettings.PrefixAndSuffix1;
                        break;
                    case "6":
                        returnScanner.ADFParameterCat.PrefixSuffixSetting = GlobalEnumerations.PrefixSuffixSettings.PrefixAndSuffix2;
                        break;
                    case "7":
                        returnScanner.ADFParameterCat.PrefixSuffixSetting = GlobalEnumerations.PrefixSuffixSettings.PrefixAndSuffix1AndSuffix2;
                        break;
                    default:
                        returnScanner.ADFParameterCat.PrefixSuffixSetting = GlobalEnumerations.PrefixSuffixSettings.None;
                        break;
                }
            }

            // keyCodeFound is shared by the three lookups and is reset after the prefix and
            // suffix-1 lookups, so a match in one does not cut the next search short.
            bool keyCodeFound = false;
            int keyCodeAscii = 0;
            if (hasPrefixParameters)
            {
                // The prefix key code is the hex byte after "0x" in parameter 99 times 1000 plus the
                // hex byte after "0x" in parameter 105; for example "0x01" and "0x0D" give 1 *
                // 1000 + 13 = 1013, which must equal a KeyCodeASCII in GlobalData. A value shorter
                // than four characters or with a non-hex digit there throws, and nothing in this
                // method catches it.
                keyCodeAscii = Convert.ToInt32(returnScanner.RawParameterDictionary["99"].CurrentValue.Value.Trim().Substring(2, 2), 16) * 1000 + Convert.ToInt32(returnScanner.RawParameterDictionary["105"].CurrentValue.Value.Trim().Substring(2, 2), 16);
                // Walks every key-code group in dictionary order and stops at the first key code
                // whose KeyCodeASCII matches. With no match, Prefix keeps its previous value.
                foreach (ADFKeyCodeGroup keyCodeGroup in returnScanner.ADFParameterCat.GlobalData.KeyCodeGroups.Values)
                {
                    foreach (ADFKeyCode keyCode in keyCodeGroup.KeyCodes.Values)
                    {
                        if (keyCode.KeyCodeASCII == keyCodeAscii)
                        {
                            returnScanner.ADFParameterCat.Prefix = keyCode;
                            keyCodeFound = true;
                            break;
                        }
                    }

                    if (keyCodeFound)
                    {
                        break;
                    }
                }

                keyCodeFound = false;
            }

            // Suffix 1 uses parameters 98 and 104, the same pair that supplies list slot 0 for
            // rule actions above. For example, "0x07" and "0x09" give 7 * 1000 + 9 = 7009 as the
            // key code to find.
            if (hasSuffix1Parameters)
            {
                keyCodeAscii = Convert.ToInt32(returnScanner.RawParameterDictionary["98"].CurrentValue.Value.Trim().Substring(2, 2), 16) * 1000 + Convert.ToInt32(returnScanner.RawParameterDictionary["104"].CurrentValue.Value.Trim().Substring(2, 2), 16);
                foreach (ADFKeyCodeGroup keyCodeGroup in returnScanner.ADFParameterCat.GlobalData.KeyCodeGroups.Values)
                {
                    foreach (ADFKeyCode keyCode in keyCodeGroup.KeyCodes.Values)
                    {
                        if (keyCode.KeyCodeASCII == keyCodeAscii)
                        {
                            returnScanner.ADFParameterCat.Suffix1 = keyCode;
                            keyCodeFound = true;
                            break;
                        }
                    }

                    if (keyCodeFound)
                    {
                        break;
                    }
                }

                // With mode "1" (suffix 1 only), the pairs 0x07/0x09 and 0x07/0x0d are treated as
                // a plain Tab or Enter suffix. They set ADFSetting without a reset, even when a
                // rule was chosen above. The comparison trims and lower-cases both values, so "
                // 0X0D " matches too.
                if (hasPrefixSuffixModeParameter && returnScanner.RawParameterDictionary["235"].CurrentValue.Value == "1")
                {
                    if (returnScanner.RawParameterDictionary["98"].CurrentValue.Value.Trim().ToLower() == "0x07" && returnScanner.RawParameterDictionary["104"].CurrentValue.Value.Trim().ToLower() == "0x09")
                    {
                        returnScanner.ADFParameterCat.SetADFSettingsWithoutReset(GlobalEnumerations.ADFSettings.SuffixTab);
                    }
                    else if (returnScanner.RawParameterDictionary["98"].CurrentValue.Value.Trim().ToLower() == "0x07" && returnScanner.RawParameterDictionary["104"].CurrentValue.Value.Trim().ToLower() == "0x0d")
                    {
                        returnScanner.ADFParameterCat.SetADFSettingsWithoutReset(GlobalEnumerations.ADFSettings.SuffixEnter);
                    }
                }

                keyCodeFound = false;
            }

            // Suffix 2 is read only when the category reports support for it. keyCodeFound is not
            // reset afterwards because no lookup follows.
            if (hasSuffix2Parameters && returnScanner.ADFParameterCat.SupportSuffix2)
            {
                keyCodeAscii = Convert.ToInt32(returnScanner.RawParameterDictionary["100"].CurrentValue.Value.Trim().Substring(2, 2), 16) * 1000 + Convert.ToInt32(returnScanner.RawParameterDictionary["106"].CurrentValue.Value.Trim().Substring(2, 2), 16);
                foreach (ADFKeyCodeGroup keyCodeGroup in returnScanner.ADFParameterCat.GlobalData.KeyCodeGroups.Values)
                {
                    foreach (ADFKeyCode keyCode in keyCodeGroup.KeyCodes.Values)
                    {
                        if (keyCode.KeyCodeASCII == keyCodeAscii)
                        {
                            returnScanner.ADFParameterCat.Suffix2 = keyCode;
                            keyCodeFound = true;
                            break;
                        }
                    }

                    if (keyCodeFound)
                    {
                        break;
                    }
                }
            }

            // If a real prefix/suffix mode is set but neither the rule string nor the suffix-1
            // shortcut chose a setting, the output is marked NoneButPrefixSuffix. For example,
            // parameter 392 starting with "0x00 " and parameter 235 equal to "4" ends here.
            if (returnScanner.ADFParameterCat.PrefixSuffixSetting != GlobalEnumerations.PrefixSuffixSettings.Disabled && returnScanner.ADFParameterCat.PrefixSuffixSetting != GlobalEnumerations.PrefixSuffixSettings.None && returnScanner.ADFParameterCat.ADFSetting == GlobalEnumerations.ADFSettings.None)
            {
                returnScanner.ADFParameterCat.SetADFSettingsWithoutReset(GlobalEnumerations.ADFSettings.NoneButPrefixSuffix);
            }
        }

        /// <summary>
        /// Does nothing for a null category; otherwise the codec resets DLPCategory in place.
        /// </summary>
        public void ResetToDefaults(DLParsingParaCat DLPCategory)
        {
            if (DLPCategory != null)
            {
                DLParsingCodec.SetToDefault(DLPCategory);
                bool isDefault = DLPCategory.IsDefault;
            }
        }

        /// <summary>
        /// Returns a new list of the local scanners whose plug-in lists the StatisticsOnline
        /// capability, in their original order. The list is empty when none qualify.
        /// </summary>
        public List<RSMScanner> GetOnlineStatisticsSupportedScannerList()
        {
            List<RSMScanner> localScanners = rsmControl.GetLocalScanners();
            List<RSMScanner> list = new List<RSMScanner>();
            foreach (RSMScanner item in localScanners)
            {
                if (item.PlugIn.Capabilities.ContainsKey(GlobalEnumerations.NGScannerCapabilities.StatisticsOnline))
                {
                    list.Add(item);
                }
            }

            return list;
        }

        /// <summary>
        /// Saves the statistics to an attachment file and mails it with the vendor's body template.
        /// Returns false when saving fails or any step throws. ScannerObject.Filename may be
        /// replaced by a generated name while the attachment is built; it is set back to the
        /// caller's value before sending.
        /// </summary>
        public bool EmailScannerStatistics(StatScanner ScannerObject)
        {
            try
            {
                Path.GetFileNameWithoutExtension(ScannerObject.Filename);
                string filename = ScannerObject.Filename;
                // Without a file name, one is generated from model, serial number and timestamp,
                // in the form "Statistics File_<model>_<serial>_<yyyy.MM.dd>_<hh-mm-ss>.scnstc".
                // Path.GetFileName below then yields a usable attachment name.
                if (string.IsNullOrEmpty(filename))
                {
                    string[] fileNameParts = new string[9]
                    {
                "Statistics File_",
                ScannerObject.Model,
                "_",
                ScannerObject.SerialNumber,
                "_",
                null,
                null,
                null,
                null
                    };
                    DateTime timeStamp = ScannerObject.TimeStamp;
                    fileNameParts[5] = timeStamp.ToString("yyyy.MM.dd");
                    fileNameParts[6] = "_";
                    timeStamp = ScannerObject.TimeStamp;
                    fileNameParts[7] = timeStamp.ToString("hh-mm-ss");
                    fileNameParts[8] = ".scnstc";
                    ScannerObject.Filename = string.Concat(fileNameParts);
                    Path.GetFileNameWithoutExtension(ScannerObject.Filename);
                }

                _ = ScannerObject.TimeStamp;
                // Each %…% token in the vendor's body template is replaced with the matching
                // scanner value. A token that the template does not contain is simply not found.
                string emailBody = VendorInfo.GetText("stat-email-body");
                emailBody = emailBody.Replace("%family%", ScannerObject.Plugin.Family).Replace("%configfilename%", Path.GetFileName(ScannerObject.Filename)).Replace("%model%", ScannerObject.Model)
                    .Replace("%serialno%", ScannerObject.SerialNumber);
                DateTime emailTimeStamp = ScannerObject.TimeStamp;
                emailBody = emailBody.Replace("%timestamp%", emailTimeStamp.ToString()).Replace("%pluginname%", ScannerObject.Plugin.FullNameEx).Replace("%notes%", ScannerObject.Notes);
                // The attachment goes into the Temp folder under the file's own name.
                // SaveScannerStatistics sets ScannerObject.Filename to this path on success, which
                // is why the name is restored below.
                string attachmentPath = Paths.Temp + "\\" + Path.GetFileName(ScannerObject.Filename);
                // An existing file with that name is deleted and rewritten. If the delete or the
                // save fails, a unique name is used instead: the empty file created by
                // Path.GetTempFileName is deleted and ".scnstc" is appended to its name. A second
                // failure returns false.
                if (File.Exists(attachmentPath))
                {
                    try
                    {
                        File.Delete(attachmentPath);
                        if (SaveScannerStatistics(ScannerObject, attachmentPath) != GlobalEnumerations.IOReturnCodes.Success)
                        {
                            throw new IOException();
                        }
                    }
                    catch (Exception)
                    {
                        attachmentPath = Path.GetTempFileName();
                        File.Delete(attachmentPath);
                        attachmentPath += ".scnstc";
                        if (SaveScannerStatistics(ScannerObject, attachmentPath) != GlobalEnumerations.IOReturnCodes.Success)
                        {
                            return false;
                        }
                    }
                }
                else if (SaveScannerStatistics(ScannerObject, attachmentPath) != GlobalEnumerations.IOReturnCodes.Success)
                {
                    return false;
                }

                // Restores the caller's file name, which may be empty or null.
                ScannerObject.Filename = filename;
                EmailClient emailClient = new EmailClient();
                ArrayList arrayList = new ArrayList();
                arrayList.Add(attachmentPath);
                // The subject joins model, serial number, timestamp and a fixed label with " - ".
                // The attachment list holds only the saved statistics file.
                emailClient.SendEmail(new ArrayList(), ScannerObject.Model + " - " + ScannerObject.SerialNumber + " - " + ScannerObject.TimeStamp.ToString() + " - Scanner Statistics", arrayList, emailBody);

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the statistics files (.scnstc or .stgstc, in any case) found directly in
        /// Folderpath and in the one subfolder checked below. A missing folder gives an empty list.
        /// </summary>
        public List<ScannerFileItem> GetStatFilesFromFolder(string Folderpath)
        {
            List<ScannerFileItem> list = new List<ScannerFileItem>();
            if (!Directory.Exists(Folderpath))
            {
                return list;
            }

            foreach (string item in (from f in Directory.GetFiles(Folderpath)
                                     where f.ToLower().EndsWith(".scnstc") || f.ToLower().EndsWith(".stgstc")
                                     select f).ToList())
            {
                ScannerFileItem scannerFileItem = Get123Scan2FileInfo(item, GlobalEnumerations.FileTypes.StatisticsScanner);
                // Files whose info cannot be read, that are not available, that lack a plug-in or
                // that are another file type are dropped without an error.
                if (scannerFileItem != null && scannerFileItem.FileAvailable && scannerFileItem.Plugin != null && scannerFileItem.FileTypes == GlobalEnumerations.FileTypes.StatisticsScanner)
                {
                    list.Add(scannerFileItem);
                }
            }

            // Files in the Pritatro\Statistic_Files subfolder are listed together with top-level
            // files. A file is kept only if it parses as a statistics file with a plug-in.
            if (Directory.Exists(Folderpath + "\\Pritatro\\Statistic_Files"))
            {
                foreach (string stagingFile in (from f in Directory.GetFiles(Folderpath + "\\Pritatro\\Statistic_Files")
                                          where f.ToLower().EndsWith(".scnstc") || f.ToLower().EndsWith(".stgstc")
                                          select f).ToList())
                {
                    ScannerFileItem stagingFileItem = Get123Scan2FileInfo(stagingFile, GlobalEnumerations.FileTypes.StatisticsScanner);
                    if (stagingFileItem != null && stagingFileItem.FileAvailable && stagingFileItem.Plugin != null && stagingFileItem.FileTypes == GlobalEnumerations.FileTypes.StatisticsScanner)
                    {
                        list.Add(stagingFileItem);
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Loads statistics from a file into a new StatScanner, which is assigned even on failure.
        /// Returns File_Not_Found for a missing file and File_Is_Not_Configuration when no file
        /// info is found. Returns File_Error when validation or loading fails; otherwise it returns
        /// the state reported by the statistics manager.
        /// </summary>
        public GlobalEnumerations.ScannerObjectStates GetScannerStatistics(string Filename, out StatScanner Scanner)
        {
            Scanner = new StatScanner();
            if (!File.Exists(Filename))
            {
                return GlobalEnumerations.ScannerObjectStates.File_Not_Found;
            }

            ScannerFileItem scannerFileItem = Get123Scan2FileInfo(Filename, GlobalEnumerations.FileTypes.StatisticsScanner);
            if (scannerFileItem != null)
            {
                Scanner.Plugin = scannerFileItem.Plugin;
                Scanner.Model = scannerFileItem.Model;
                Scanner.SerialNumber = scannerFileItem.SerialNumber;
                Scanner.ConfigName = scannerFileItem.ConfigName;
                Scanner.FirmwareDisplayName = scannerFileItem.FirmwareDisplayName;
                Scanner.IsSavedToPC = false;
                Scanner.Filename = Filename;
                // The access time is read before the file is validated and loaded, so the
                // recent-file entry records the time from before this load.
                DateTime lastAccessTime = File.GetLastAccessTime(Filename);
                if (IsValidFile(Filename, GlobalEnumerations.FileTypes.StatisticsScanner) == GlobalEnumerations.IOReturnCodes.Success)
                {
                    try
                    {
                        GlobalEnumerations.ScannerObjectStates statisticDataFromFile = statisticsManager.GetStatisticDataFromFile(ref Scanner);
                        // A file opened from the internet cache or the temp folder gets a name
                        // under StatisticsPath instead of its temporary location, and IsSavedToPC
                        // stays false.
                        if (Path.GetDirectoryName(Filename).ToUpper().Contains(Environment.GetFolderPath(Environment.SpecialFolder.InternetCache).ToUpper()) || Path.GetDirectoryName(Filename).ToUpper().Contains(Path.GetTempPath().ToUpper()))
                        {
                            Scanner.Filename = Paths.StatisticsPath + "\\" + Path.GetFileName(Filename);
                        }
                        else
                        {
                            // A file with the STGSTC extension is loaded without a file name.
                            // IsSavedToPC stays false for it, and it is not added to the
                            // recent-file list.
                            if (Path.GetExtension(Filename).ToUpper().Contains("STGSTC"))
                            {
                                Scanner.Filename = "";
                            }
                            else
                            {
                                Scanner.IsSavedToPC = true;
                                try
                                {
                                    // A failure to update the recent-file list is ignored, so it
                                    // cannot turn a successful load into an error.
                                    Resources.UpdateRecentFileList(new FileItem(GlobalEnumerations.FileTypes.StatisticsScanner, Scanner.ConfigName, "000", Filename, Scanner.Plugin.Family, lastAccessTime));
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                        return statisticDataFromFile;
                    }
                    catch
                    {
                        return GlobalEnumerations.ScannerObjectStates.File_Error;
                    }
                }

                return GlobalEnumerations.ScannerObjectStates.File_Error;
            }

            return GlobalEnumerations.ScannerObjectStates.File_Is_Not_Configuration;
        }

        /// <summary>
        /// Sends Scanner's statistics through the manager. The result depends only on Scanner being
        /// non-null afterwards, not on what the update reports.
        /// </summary>
        public GlobalEnumerations.ScannerObjectStates UpdateScannerStatistics(ref StatScanner Scanner)
        {
            StatisticsManager.GetManager().UpdateStats(Scanner, true);
            if (Scanner != null)
            {
                return GlobalEnumerations.ScannerObjectStates.Normal;
            }

            return GlobalEnumerations.ScannerObjectStates.Other_Error;
        }

        /// <summary>
        /// Copies identity fields from the connected scanner before checking the plug-in. Even an
        /// unsupported scanner therefore comes back with model, serial number, configuration and
        /// firmware name filled in.
        /// </summary>
        public GlobalEnumerations.ScannerObjectStates GetScannerStatistics(RSMScanner ConnectedScanner, out StatScanner Scanner)
        {
            Scanner = new StatScanner();
            Scanner.FirmwareDisplayName = ConnectedScanner.PlugIn.FirmwareDisplayName;
            Scanner.ConfigName = ConnectedScanner.ConfigName;
            Scanner.SerialNumber = ConnectedScanner.SerialNumber;
            Scanner.Model = ConnectedScanner.Model;
            if (!ConnectedScanner.LatestPlugIn.IsAvailable)
            {
                return GlobalEnumerations.ScannerObjectStates.Not_Supported_Scanner;
            }

            Scanner.Scanner = ConnectedScanner;
            _ = ConnectedScanner.PlugIn.Capabilities.Count;
            Scanner.IsSavedToPC = false;
            // Scanner is passed by ref, and Normal is returned whenever it is still non-null after
            // the call.
            StatisticsManager.GetManager().GetStatisticDataFromConnectedScanner(ref Scanner);

            if (Scanner != null)
            {
                return GlobalEnumerations.ScannerObjectStates.Normal;
            }

            return GlobalEnumerations.ScannerObjectStates.Other_Error;
        }

        /// <summary>
        /// Asks the scanner for attribute 15002 and treats the presence of that ID in the reply as
        /// support for statistics. A non-success status or any exception means false.
        /// </summary>
        public bool ScannerSupportStatistics(RSMScanner Scanner)
        {
            try
            {
                if (rsmControl.GetScannerAttributes(Scanner, "<attrib_list>15002</attrib_list>", out string ReturnedAttribute) == RSMStatus.Success && ReturnedAttribute.Contains("15002"))
                {
                    return true;
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Maps the manager's RSMStatus to Normal on Success and to Other_Error for any other
        /// status.
        /// </summary>
        public GlobalEnumerations.ScannerObjectStates RefreshScannerStatistics(ref StatScanner Scanner)
        {
            if (StatisticsManager.GetManager().RefreshScannerStatistics(ref Scanner) == RSMStatus.Success)
            {
                return GlobalEnumerations.ScannerObjectStates.Normal;
            }

            return GlobalEnumerations.ScannerObjectStates.Other_Error;
        }

        /// <summary>
        /// Resets one statistics group, identified by GroupID, and returns the manager's result
        /// unchanged.
        /// </summary>
        public bool ResetStatistics(ref StatScanner Scanner, string GroupID)
        {
            return StatisticsManager.GetManager().ResetStatistics(ref Scanner, GroupID);
        }

        public bool ResetAllStatistics(ref StatScanner Scanner)
        {
            return StatisticsManager.GetManager().ResetAllStatistics(ref Scanner);
        }

        /// <summary>
        /// Writes a comma-separated report with three parts. The first is a header block with
        /// model, serial number, plug-in, firmware and timestamp. Then comes one ID,Title,Value row
        /// per statistic, and last the time the report was printed. Values are written as they are,
        /// without quoting or escaping.
        /// </summary>
        public GlobalEnumerations.IOReturnCodes ExportStatisticsToCSV(StatScanner Scanner, string Filename)
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.AppendLine("Scanner Statistics Report");
            stringBuilder.AppendLine("Scanner Details:,Model: " + Scanner.Model + "  Serial No: " + Scanner.SerialNumber);
            stringBuilder.AppendLine("Scanner Plug-in:," + Scanner.Plugin.FullName);
            stringBuilder.AppendLine("Scanner Firmware:," + Scanner.FirmwareDisplayName);
            stringBuilder.AppendLine("Time Stamp:," + Scanner.TimeStamp.ToString("yyyy.MM.dd HH:mm:ss"));
            stringBuilder.AppendLine();
            stringBuilder.AppendLine("ID,Title,Value");
            foreach (StatItem statItem in Scanner.Statistics.Values)
            {
                stringBuilder.AppendLine(statItem.ID + "," + statItem.Name + "," + statItem.DisplayValue);
            }

            stringBuilder.AppendLine();
            stringBuilder.AppendLine("Printed Date:," + DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss"));
            try
            {
                // Any existing file is deleted before the new text is written.
                if (File.Exists(Filename))
                {
                    File.Delete(Filename);
                }

                File.WriteAllText(Filename, stringBuilder.ToString());
            }
            catch (Exception ex)
            {
                // Exceptions map to return codes. Access denied, a bad path, a file in use and a
                // full disk each have their own code. Everything else, including other
                // IOExceptions, becomes FileNotFound. The two IOException cases are recognised by
                // matching English message text.
                if (ex is UnauthorizedAccessException)
                {
                    return GlobalEnumerations.IOReturnCodes.AccessToDeviceIsDeniedOrFileIsRestricted;
                }

                if (ex is DirectoryNotFoundException || ex is NotSupportedException || ex is PathTooLongException)
                {
                    return GlobalEnumerations.IOReturnCodes.FileNotFound;
                }

                if (ex is IOException)
                {
                    if (ex.Message.ToLower().Contains("used by another process"))
                    {
                        return GlobalEnumerations.IOReturnCodes.FileInUse;
                    }

                    if (ex.Message.ToLower().Contains("not enough space"))
                    {
                        // On a full disk, a partly written report is removed, and any error from
                        // that delete is ignored.
                        if (File.Exists(Filename))
                        {
                            try
                            {
                                File.Delete(Filename);
                            }
                            catch (Exception)
                            {
                            }
                        }
                        return GlobalEnumerations.IOReturnCodes.NotEnoughSpace;
                    }
                }
                return GlobalEnumerations.IOReturnCodes.FileNotFound;
            }
            return GlobalEnumerations.IOReturnCodes.Success;
        }

        /// <summary>
        /// Builds the statistics XML: a metadata block with plug-in, model, serial, firmware,
        /// configuration name, timestamp and notes, then an attrib_list with one attribute per
        /// statistic. Each attribute holds an id, the datatype "D" and a value. After writing the
        /// file, it adds a self-hash and records the path in Scanner.Filename and in the
        /// recent-file list. Any unexpected exception gives OtherError.
        /// </summary>
        public GlobalEnumerations.IOReturnCodes SaveScannerStatistics(StatScanner Scanner, string Filename)
        {
            try
            {
                XmlDocument xmlDocument = new XmlDocument();
                XmlDeclaration newChild = xmlDocument.CreateXmlDeclaration("1.0", null, null);
                xmlDocument.AppendChild(newChild);
                XmlElement rootElement = xmlDocument.CreateElement("scanner-statistics");
                xmlDocument.AppendChild(rootElement);
                XmlElement metadataElement = xmlDocument.CreateElement("metadata");
                rootElement.AppendChild(metadataElement);
                XmlElement pluginElement = xmlDocument.CreateElement("plug-in");
                pluginElement.InnerText = Scanner.Plugin.FullNameEx;
                XmlElement modelElement = xmlDocument.CreateElement("model");
                modelElement.InnerText = Scanner.Model;
                XmlElement serialNumberElement = xmlDocument.CreateElement("serial-number");
                serialNumberElement.InnerText = Scanner.SerialNumber;
                XmlElement firmwareElement = xmlDocument.CreateElement("firmware");
                firmwareElement.InnerText = Scanner.Plugin.Firmware;
                XmlElement configNameElement = xmlDocument.CreateElement("config-name");
                configNameElement.InnerText = Scanner.ConfigName;
                XmlElement timeStampElement = xmlDocument.CreateElement("time-stamp");
                // Day, month and year come first, with a 24-hour clock. The "/" in the format is
                // the current culture's date separator.
                timeStampElement.InnerText = Scanner.TimeStamp.ToString("dd/MM/yyyy HH:mm:ss");
                XmlElement notesElement = xmlDocument.CreateElement("notes");
                notesElement.InnerText = Scanner.Notes;
                metadataElement.AppendChild(pluginElement);
                metadataElement.AppendChild(modelElement);
                metadataElement.AppendChild(serialNumberElement);
                metadataElement.AppendChild(firmwareElement);
                metadataElement.AppendChild(configNameElement);
                metadataElement.AppendChild(timeStampElement);
                metadataElement.AppendChild(notesElement);
                XmlElement attribListElement = xmlDocument.CreateElement("attrib_list");
                rootElement.AppendChild(attribListElement);
                foreach (StatItem statItem in Scanner.Statistics.Values)
                {
                    XmlElement attributeElement = xmlDocument.CreateElement("attribute");
                    XmlElement idElement = xmlDocument.CreateElement("id");
                    idElement.InnerText = statItem.ID;
                    XmlElement datatypeElement = xmlDocument.CreateElement("datatype");
                    datatypeElement.InnerText = "D";
                    XmlElement valueElement = xmlDocument.CreateElement("value");
                    valueElement.InnerText = statItem.CurrentValue.ToString();
                    attributeElement.AppendChild(idElement);
                    attributeElement.AppendChild(datatypeElement);
                    attributeElement.AppendChild(valueElement);
                    attribListElement.AppendChild(attributeElement);
                }

                // Checks the target with 1.2 times the XML text length; for example, a
                // 10,000-character document passes 12,000. Any status other than Success is
                // returned before anything is written.
                GlobalEnumerations.IOReturnCodes fileStatus = GetFileStatus(Filename, true, xmlDocument.OuterXml.Length * 1.2);
                if (fileStatus != GlobalEnumerations.IOReturnCodes.Success)
                {
                    return fileStatus;
                }

                // The document is written beside the file first, so an existing file is replaced
                // only once the write has succeeded.
                string tempPath = Filename + ".tmp";
                try
                {
                    // The writer uses Encoding.Default. It is closed in finally, so the .tmp file
                    // is released before the move even if Save throws.
                    XmlTextWriter xmlTextWriter = new XmlTextWriter(tempPath, Encoding.Default);
                    try
                    {
                        xmlTextWriter.Formatting = Formatting.Indented;
                        xmlDocument.Save(xmlTextWriter);
                        xmlTextWriter.Flush();
                    }
                    finally
                    {
                        xmlTextWriter.Close();
                    }
                    // The two-argument File.Move does not overwrite, so an existing target is
                    // deleted just before the move.
                    if (File.Exists(Filename))
                    {
                        File.Delete(Filename);
                    }
                    File.Move(tempPath, Filename);
                }
                catch (Exception ex)
                {
                    // Uses the same exception mapping as ExportStatisticsToCSV, except that on a
                    // full disk the .tmp file is removed instead of the target.
                    if (ex is UnauthorizedAccessException)
                    {
                        return GlobalEnumerations.IOReturnCodes.AccessToDeviceIsDeniedOrFileIsRestricted;
                    }

                    if (ex is DirectoryNotFoundException || ex is NotSupportedException || ex is PathTooLongException)
                    {
                        return GlobalEnumerations.IOReturnCodes.FileNotFound;
                    }

                    if (ex is IOException)
                    {
                        if (ex.Message.ToLower().Contains("used by another process"))
                        {
                            return GlobalEnumerations.IOReturnCodes.FileInUse;
                        }

                        if (ex.Message.ToLower().Contains("not enough space"))
                        {
                            if (File.Exists(tempPath))
                            {
                                try
                                {
                                    File.Delete(tempPath);
                                }
                                catch (Exception)
                                {
                                }
                            }

                            return GlobalEnumerations.IOReturnCodes.NotEnoughSpace;
                        }
                    }
                    return GlobalEnumerations.IOReturnCodes.FileNotFound;
                }

                // The self-hash is added to the final file after the move. If that fails, the file
                // stays on disk, but OtherError is returned and Scanner.Filename is not updated.
                if (!Validator.AddSelfHash(Filename))
                {
                    return GlobalEnumerations.IOReturnCodes.OtherError;
                }

                Scanner.Filename = Filename;
                try
                {
                    Resources.UpdateRecentFileList(new FileItem(GlobalEnumerations.FileTypes.StatisticsScanner, Scanner.ConfigName, "000", Filename, Scanner.Plugin.Family, File.GetLastAccessTime(Filename)));
                }
                catch (Exception)
                {
                }

                return GlobalEnumerations.IOReturnCodes.Success;
            }
            catch (Exception)
            {
                return GlobalEnumerations.IOReturnCodes.OtherError;
            }
        }
    }
}
