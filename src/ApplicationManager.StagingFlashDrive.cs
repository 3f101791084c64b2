/*
 * Turns SMS and staging packages into Scanner parameter trees for display, loads and saves staging
 * packages, sorts local scanner plug-in families into supported and unsupported sets, reads an SFC
 * configuration file into a Scanner, and groups staging configuration files found under a folder
 * into a device tree. The two tree builders share one pattern. Fixed parent groups are created
 * first, then filled with one group per SMSRule. Each displayed value is created through
 * GetNewSMSItem or GetNewSFDItem, which also registers it in the scanner's raw groups and raw
 * dictionary. That shared registration means the raw group for a category must exist before any
 * item of that category is made.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml;

using NGSolutionGlobals;
using NGSMSPackage;
using NGSFDManager;

namespace DorriLia
{
    public partial class ApplicationManager : IScannerDataProvider
    {
        // Purpose: get complete tree structure of scanner package : Scanner Object & ParameterGroups for single scanner 
        // return :  Scanner object
        public Scanner GetSMSScannerDOM(SMSPackage Package)
        {
            // Builds a fresh Scanner from the package and never changes the package. Header fields
            // come first, then the category structure, then device, trigger and log rows.
            // Parameter IDs are numbered in the order the rows are created below.
            Scanner retScanner = new Scanner();
            retScanner.ConfigName = Package.Name;

            // With no file name on the package, a name is made from the package name and today's
            // local date in yyyy.MM.dd form, with the .smspkg extension; a package named "Line1"
            // gives "SMS Package_Line1_" plus the date plus ".smspkg". Otherwise only the file
            // part of the stored path is kept.
            if (string.IsNullOrEmpty(Package.Filename))
                retScanner.ConfigFileName = "SMS Package_" + Package.Name + "_" + DateTime.Now.ToString("yyyy.MM.dd") + ".smspkg";
            else
                retScanner.ConfigFileName = Path.GetFileName(Package.Filename);
            retScanner.Notes = Package.Notes;

            retScanner.ConfigFileVersion = Package.Version;



            // These three groups stay empty here and are filled after the loop. DEV gets one group
            // per rule, LOG gets the logging group, and ACT gets the activation group followed by
            // one trigger group per rule.
            ParameterGroup pgTmp_DevTarget = new ParameterGroup();
            pgTmp_DevTarget.UIType = "DEFAULT";
            pgTmp_DevTarget.Name = "DEV";
            pgTmp_DevTarget.Title = "Devices";

            ParameterGroup pgTmp_Logs = new ParameterGroup();
            pgTmp_Logs.UIType = "DEFAULT";
            pgTmp_Logs.Name = "LOG";
            pgTmp_Logs.Title = "Log Files";


            ParameterGroup pgTmp_Actions = new ParameterGroup();
            pgTmp_Actions.UIType = "DEFAULT";
            pgTmp_Actions.Name = "ACT";
            pgTmp_Actions.Title = "Activation and Triggering";


            // The loop index selects both the category name and, through the switch below, which
            // fixed group is attached: 0 gives SYMBOLOGIES with DEV, 1 gives IMAGING with LOG, 2
            // gives GENERAL with ACT. The bound of 3 matches this array's length.
            String[] TmpCatNames = { "SYMBOLOGIES", "IMAGING", "GENERAL" };

            for (int iCounter = 0; iCounter < 3; iCounter++)
            {
                ParameterItem pitTmpCat = new ParameterItem();
                pitTmpCat.ItemType = GlobalEnumerations.NGItemTypes.GROUP;

                ParameterItem pitTmpCat1 = new ParameterItem();
                pitTmpCat1.ItemType = GlobalEnumerations.NGItemTypes.GROUP;

                ParameterItem pitTmpCatLevel1 = new ParameterItem();
                pitTmpCatLevel1.ItemType = GlobalEnumerations.NGItemTypes.GROUP;


                ParameterGroup pgTmp = new ParameterGroup();
                pgTmp.Name = TmpCatNames[iCounter];
                pgTmp.UIType = "CATEGORY";
                // Titles are numbered by index, so the category groups are titled "CAT0", "CAT1"
                // and "CAT2".
                pgTmp.Title = "CAT" + iCounter.ToString();
                pgTmp.Items.Add(pitTmpCat1);


                ParameterGroup pgTmp1 = new ParameterGroup();
                pgTmp1.Name = TmpCatNames[iCounter];
                pgTmp1.UIType = "DEFAULT";
                pgTmp1.Title = "CAT-LEVEL" + iCounter.ToString();
                pgTmp1.Items.Add(pitTmpCatLevel1);



                // Only pitTmpCat is added to ScannerParameters, so the scanner ends with exactly
                // three top-level entries, one per category.
                pitTmpCat.Item = pgTmp;
                retScanner.ScannerParameters.Add(pitTmpCat);
                switch (iCounter)
                {
                    case 0:
                        pitTmpCatLevel1.Item = pgTmp_DevTarget;
                        break;
                    case 1:
                        pitTmpCatLevel1.Item = pgTmp_Logs;
                        break;
                    case 2:
                        pitTmpCatLevel1.Item = pgTmp_Actions;
                        break;
                }

                pitTmpCat = null;
                pitTmpCat1 = null;
                pgTmp = null;
            }

            // Device groups are numbered from 1 in rule order; the counter is raised once per rule
            // at the end of the loop body.
            int iDevCount = 1;

            //For Raw Dictionaries
            retScanner.RawParameterGroups.Add("SYMBOLOGIES", new RawParameterGroup("SYMBOLOGY", "Device Groups"));
            // The keys here must equal Categories.ToString() for SYMBOLOGIES, IMAGING and GENERAL,
            // because GetNewSMSItem looks up its raw group by that string. Every category used
            // below therefore needs a key registered before the first item is created.
            retScanner.RawParameterGroups.Add("IMAGING", new RawParameterGroup("IMAGING", "Log File"));
            retScanner.RawParameterGroups.Add("GENERAL", new RawParameterGroup("GENERAL", "Activation and Triggering"));


            List<string> lstDevNames = new List<string>();

            // The activation group is added to ACT before the rule loop, so the operation-mode row
            // always comes before every trigger group.
            ParameterItem activationItem = new ParameterItem();
            activationItem.ItemType = GlobalEnumerations.NGItemTypes.GROUP;

            ParameterGroup tmpParamGrp = new ParameterGroup();
            tmpParamGrp.Title = "Activation";
            tmpParamGrp.UIType = "DEFAULT";
            // Besides returning the display item, this call adds the parameter to the GENERAL raw
            // group and the raw dictionary. It is created first, so it receives ID "1" on a fresh
            // scanner.
            tmpParamGrp.Items.Add(GetNewSMSItem("SMS Operation Mode", Package.ExecutionMode.Caption, retScanner, Categories.GENERAL, "Activation"));

            activationItem.Item = tmpParamGrp;
            pgTmp_Actions.Items.Add(activationItem);


            // Each rule produces two groups that share one number. For the third rule these are
            // "Device Group 3", added to DEV, and "Device Group 3 Triggers", added to ACT.
            foreach (SMSRule tmpDevTrig in Package.Rules)
            {
                ParameterItem p = new ParameterItem();
                p.ItemType = GlobalEnumerations.NGItemTypes.GROUP;

                ParameterGroup pg = new ParameterGroup();
                pg.Title = "Device Group " + iDevCount.ToString();
                lstDevNames.Add(pg.Title + System.Environment.NewLine);
                pg.ShowTitle = true;
                pg.UIType = "DEFAULT";

                ParameterItem triggerItem = new ParameterItem();
                triggerItem.ItemType = GlobalEnumerations.NGItemTypes.GROUP;

                ParameterGroup triggerGroup = new ParameterGroup();
                triggerGroup.Title = "Device Group " + iDevCount.ToString() + " Triggers";
                triggerGroup.ShowTitle = true;
                triggerGroup.UIType = "DEFAULT";



                // A rule with no plug-in, or one whose plug-in is not available, shows a single
                // "Plug-in" row reading "Not Selected". It gets no model, protocol, configuration
                // or firmware rows, but its trigger rows are still added below.
                if (object.ReferenceEquals(tmpDevTrig.Plugin, null) || !(tmpDevTrig.Plugin.IsAvailable))
                    pg.Items.Add(GetNewSMSItem("Plug-in", "Not Selected", retScanner, Categories.SYMBOLOGIES, pg.Title));
                else
                {
                    pg.Items.Add(GetNewSMSItem("Plug-in", tmpDevTrig.Plugin.Family + "-" + tmpDevTrig.Plugin.Name, retScanner, Categories.SYMBOLOGIES, pg.Title));
                    // The first model is labelled "Supported Models" and later ones get a
                    // single-space label, so they read as a continuation. The test compares
                    // values, so a later model string equal to Models[0] also gets the label.
                    // Models {A, B} give rows "Supported Models"=A and " "=B.
                    foreach (string model in tmpDevTrig.Plugin.Models)
                        pg.Items.Add(GetNewSMSItem((tmpDevTrig.Plugin.Models[0] == model) ? "Supported Models" : " ", model, retScanner, Categories.SYMBOLOGIES, pg.Title));
                    pg.Items.Add(GetNewSMSItem("Management Protocol", tmpDevTrig.ManagementProtocol.Caption, retScanner, Categories.SYMBOLOGIES, pg.Title));
                    // The configuration row appears only when scanner configuration is enabled,
                    // and it shows just the file name of ConfigFileSource, without the folder.
                    if (tmpDevTrig.EnableConfigureScanner)
                        pg.Items.Add(GetNewSMSItem("Configuration File", Path.GetFileName(tmpDevTrig.ConfigFileSource), retScanner, Categories.SYMBOLOGIES, pg.Title));
                    if (tmpDevTrig.EnableFirmwareDownload)
                        pg.Items.Add(GetNewSMSItem("Update Firmware to", tmpDevTrig.Plugin.FullName + " (" + tmpDevTrig.Plugin.Firmware + ")", retScanner, Categories.SYMBOLOGIES, pg.Title));
                }

                // Trigger rows are added for every rule, whatever its plug-in state. Each boolean
                // is shown as "Enable" or "Disable". "Run Immediately" is read from the
                // package-wide GlobalData, not from the rule itself.
                triggerGroup.Items.Add(GetNewSMSItem("Start of SMS Service", tmpDevTrig.EventOnServiceStart ? "Enable" : "Disable", retScanner, Categories.GENERAL, triggerGroup.Title));
                triggerGroup.Items.Add(GetNewSMSItem("Power up/Cable Connection", tmpDevTrig.EventOnScannerConnect ? "Enable" : "Disable", retScanner, Categories.GENERAL, triggerGroup.Title));
                triggerGroup.Items.Add(GetNewSMSItem("Run Immediately", tmpDevTrig.GlobalData.EventOnPackageDownload ? "Enable" : "Disable", retScanner, Categories.GENERAL, triggerGroup.Title));
                triggerGroup.Items.Add(GetNewSMSItem("Date and Time", tmpDevTrig.EventOnDateTime ? "Enable" : "Disable", retScanner, Categories.GENERAL, triggerGroup.Title));
                // Start time and recurrence rows exist only when the date-and-time trigger is on.
                // The time is formatted as day without a leading zero, full month name, four-digit
                // year and 12-hour time with AM/PM.
                if (tmpDevTrig.EventOnDateTime)
                {
                    triggerGroup.Items.Add(GetNewSMSItem("Start Time", tmpDevTrig.OnDateTimeComplete.ToString("d, MMMM, yyyy hh:mm tt"), retScanner, Categories.GENERAL, triggerGroup.Title));
                    // The recurrence row is left out when the pattern's Value is "no" in any
                    // letter case, because the Value is lower-cased before the comparison.
                    if (tmpDevTrig.RecurrentPattern.Value.ToLower() != "no") triggerGroup.Items.Add(GetNewSMSItem("Reoccurrence Interval", tmpDevTrig.RecurrentPattern.Caption, retScanner, Categories.GENERAL, triggerGroup.Title));
                }

                triggerItem.Item = triggerGroup;

                p.Item = pg;
                pgTmp_DevTarget.Items.Add(p);

                // Trigger groups are appended in rule order after the activation item, so ACT
                // keeps the order activation, then rule 1 triggers, then rule 2 triggers, and so
                // on.
                pgTmp_Actions.Items.Add(triggerItem);

                iDevCount++;
            }

            //Logs

            {
                // The log section is one item wrapping a group whose title is a single space. The
                // same blank string is passed as every row's path.
                ParameterItem logsItem = new ParameterItem();
                logsItem.ItemType = GlobalEnumerations.NGItemTypes.GROUP;

                {
                    ParameterGroup logsGroup = new ParameterGroup();
                    logsGroup.Title = " ";
                    logsGroup.ShowTitle = true;
                    logsGroup.UIType = "DEFAULT";

                    // "Generate Log File" is always shown. The per-rule rows and the location,
                    // method and size rows appear only when logging is enabled for the whole
                    // package.
                    logsGroup.Items.Add(GetNewSMSItem("Generate Log File", Package.EnableLogging ? "Enable" : "Disable", retScanner, Categories.IMAGING, " "));

                    if (Package.EnableLogging)
                    {
                        // One row per rule is titled with the rule's DeviceName, so rules with the
                        // same device name produce rows with the same title but separate IDs.
                        foreach (SMSRule tmpDevTrig in Package.Rules)
                            logsGroup.Items.Add(GetNewSMSItem(tmpDevTrig.DeviceName, tmpDevTrig.EnableLogging ? "Logging enabled" : "Logging disabled", retScanner, Categories.IMAGING, " "));

                        logsGroup.Items.Add(GetNewSMSItem("Log File Location", Package.LogPath, retScanner, Categories.IMAGING, " "));
                        logsGroup.Items.Add(GetNewSMSItem("Log Method", Package.LogMethod.Caption, retScanner, Categories.IMAGING, " "));
                        // The size is shown with a " KB" suffix; a LogFileSize of 512 displays as
                        // "512 KB".
                        logsGroup.Items.Add(GetNewSMSItem("Log File Size", Package.LogFileSize.ToString() + " KB", retScanner, Categories.IMAGING, " "));
                    }
                    logsItem.Item = logsGroup;

                    pgTmp_Logs.Items.Add(logsItem);
                }
            }
            return retScanner;
        }

        // Stroing value of key in raw dictionary
        private ParameterItem GetNewSMSItem(string Name, string Value, Scanner targetScanner, Categories Category, String Path)
        {
            // The ID is the raw dictionary's current count plus one, so IDs run "1", "2", "3" in
            // creation order, as long as entries are only ever added this way. A scanner whose
            // dictionary already holds 4 entries gets "5" next. The Path argument is stored as
            // AbsolutePath and holds the title of the owning group, not a file path.
            ParameterItem pit = new ParameterItem();
            pit.ItemType = GlobalEnumerations.NGItemTypes.PARAMETER;

            Parameter parameter = new Parameter();
            parameter.ID = (targetScanner.RawParameterDictionary.Count() + 1).ToString();
            parameter.Title = Name;
            parameter.AbsolutePath = Path;
            // Current and default values are both set to the display string, so an item never
            // starts out differing from its default.
            parameter.CurrentValue = new ParameterValue(Value, Value);
            parameter.DefaultValue = new ParameterValue(Value, Value);
            parameter.IsRealParameter = true;
            parameter.UIType = "STRING";
            parameter.Permission = "R W P";
            parameter.ValueType = "STRING";

            // The parameter is stored in two places, the category's raw group list and the flat
            // dictionary keyed by ID. The Category must already have a raw group registered on
            // targetScanner.
            targetScanner.RawParameterGroups[Category.ToString()].Parameters.Add(parameter);
            targetScanner.RawParameterDictionary.Add(parameter.ID, parameter);

            pit.Item = parameter;
            return pit;
        }


        // Added Getsfdpackage to Get SFD or RSM Package
        public SMSPackage GetSFDPackage()
        {
            // Returns the package manager's current package marked as saved. Unlike the overload
            // that takes a folder, it does not check status, check a folder or resolve plug-ins.
            SMSPackage mySFDPackage = smsPackageManager.GetSMSPackage();
            mySFDPackage.GlobalData.IsSaved = true;
            return mySFDPackage;
        }

        /// <summary>
        /// Properly sets the Plugin member for all SMSRule objects in the Rules collection for a given SMSPackage and determines the availability. Call Immediately after opening or creating an SMSPackage.
        /// </summary>
        /// <param name="FolderPath">Folder the package is read from</param>
        /// <returns>SMSPackage</returns>
        public SMSPackage GetSFDPackage(string FolderPath)
        {
            // If the package manager reports any status other than OK, the package is returned
            // untouched, with that status still set.
            SMSPackage mySFDPackage = smsPackageManager.GetSMSPackage();

            if (mySFDPackage.Status != GlobalEnumerations.SMSPackageStates.OK)
                return mySFDPackage;

            // The folder is only checked for existence here. A missing folder is reported through
            // PATH_ERROR on the returned package rather than by throwing.
            if (!Directory.Exists(FolderPath))
            {
                mySFDPackage.Status = GlobalEnumerations.SMSPackageStates.PATH_ERROR;
                return mySFDPackage;
            }

            ScannerPlugInVersion pluginVersion;
            GlobalEnumerations.PluginStates PlugState;

            foreach (SMSRule tmpRule in mySFDPackage.Rules)
            {
                // Each rule's plug-in is looked up by its stored full name, and both the version
                // found and the lookup state are written back onto the rule. This is what later
                // code reads through Plugin and PluginState.
                PlugState = GetPlugin(tmpRule.PluginFullname, out pluginVersion);
                tmpRule.Plugin = pluginVersion;
                tmpRule.PluginState = PlugState;
            }
            // On the OK path an empty package receives one new rule with firmware download
            // enabled, so the package returned there always holds at least one rule.
            if (mySFDPackage.Rules.Count == 0)
            {
                SMSRule tmpRule;
                mySFDPackage.AddNewRule(out tmpRule);
                tmpRule.EnableFirmwareDownload = true;
            }
            // Marked as saved last, so the plug-in resolution and the default rule added above are
            // not counted as user changes.
            mySFDPackage.GlobalData.IsSaved = true;
            return mySFDPackage;
        }

        // Added Get Flash Driver List to show 
        // Attach removable drives
        public List<string> GetRemovableFlashDriveList()
        {
            // Only drives reporting DriveType.Removable are kept. Names are drive roots such as
            // "E:\", in the order DriveInfo.GetDrives returns them, and an empty list means no
            // removable drive was found.
            List<string> driveList = new List<string>();
            DriveInfo[] allDrives = DriveInfo.GetDrives();

            foreach (DriveInfo d in allDrives)
            {
                if (d.DriveType == DriveType.Removable)
                    driveList.Add(d.Name);
            }
            return driveList;
        }

        /// <summary>
        /// Checks whether the SFD folder exists for the given SMSPackage.
        /// </summary>
        /// <param name="Package"></param>
        /// <param name="FolderPath"></param>
        /// <returns>GlobalEnumerations.IOReturnCodes</returns>
        public GlobalEnumerations.IOReturnCodes IsSDFFolderExist(SMSPackage Package, string FolderPath)
        {
            return sfdManager.IsSDFFolderExist(Package, FolderPath);
        }

        /// <summary>
        /// Saves an SMSPackage object to the specified folder.
        /// </summary>
        /// <param name="Package"></param>
        /// <param name="FolderPath"></param>
        /// <returns>GlobalEnumerations.IOReturnCodes</returns>
        public GlobalEnumerations.IOReturnCodes SaveSFDPackage(SMSPackage Package, string FolderPath)
        {
            // Maps rule Id to the location returned by SaveScannerConfiguration for a
            // factory-defaults configuration. These locations are passed to the SFD manager
            // together with the package.
            Dictionary<int, string> dctScannerConfigTempLocations = new Dictionary<int, string>();

            //generate a temporary factory defaults config file for rules without a custom configuration.
            foreach (SMSRule tmpRule in Package.Rules)
            {
                // A defaults file is made only for rules that have a plug-in and no custom
                // configuration. Rules with a custom file need none, and rules without a plug-in
                // cannot be turned into a Scanner. Two rules sharing an Id would make this
                // Dictionary.Add throw.
                if (!tmpRule.EnableConfigureScanner && !object.ReferenceEquals(null, tmpRule.Plugin))
                {
                    Scanner tmpScanner = GetScanner(tmpRule.Plugin);
                    // The generated configuration is named "Defaults" before it is saved, so the
                    // stored file carries that configuration name.
                    tmpScanner.ConfigName = "Defaults";
                    dctScannerConfigTempLocations.Add(tmpRule.Id, SaveScannerConfiguration(tmpScanner));
                }
            }

            return sfdManager.SaveSFDPackage(Package, FolderPath, dctScannerConfigTempLocations);
        }


        // Builds the Scanner DOM for an SFD package
        public Scanner GetSFDScannerDOM(SMSPackage Package)
        {

            // Mirrors GetSMSScannerDOM but builds only the device category. The file name always
            // starts with "Staging Package_", has no extension and ignores Package.Filename.
            Scanner retScanner = new Scanner();
            retScanner.ConfigName = Package.Name;
            retScanner.ConfigFileName = "Staging Package_" + Package.Name + "_" + DateTime.Now.ToString("yyyy.MM.dd");
            retScanner.Notes = Package.Notes;
            retScanner.ConfigFileVersion = Package.Version;

            ParameterGroup pgTmp_DevTarget = new ParameterGroup();
            pgTmp_DevTarget.UIType = "DEFAULT";
            pgTmp_DevTarget.Name = "DEV";
            pgTmp_DevTarget.Title = "Devices";

            // Only pitTmpCat is added to ScannerParameters, so this scanner has a single top-level
            // category entry.
            ParameterItem pitTmpCat = new ParameterItem();
            pitTmpCat.ItemType = GlobalEnumerations.NGItemTypes.GROUP;

            ParameterItem pitTmpCat1 = new ParameterItem();
            pitTmpCat1.ItemType = GlobalEnumerations.NGItemTypes.GROUP;

            ParameterItem pitTmpCatLevel1 = new ParameterItem();
            pitTmpCatLevel1.ItemType = GlobalEnumerations.NGItemTypes.GROUP;

            {
                ParameterGroup pgTmp = new ParameterGroup();
                pgTmp.Name = "SYMBOLOGIES";
                pgTmp.UIType = "CATEGORY";
                pgTmp.Title = "CAT-SYMBOLOGIES";
                pgTmp.Items.Add(pitTmpCat1);

                ParameterGroup pgTmp1 = new ParameterGroup();
                pgTmp1.Name = "SYMBOLOGIES";
                pgTmp1.UIType = "DEFAULT";
                pgTmp1.Title = "CAT-LEVEL-SYMBOLOGIES";
                pgTmp1.Items.Add(pitTmpCatLevel1);

                pitTmpCat.Item = pgTmp;
                pitTmpCatLevel1.Item = pgTmp_DevTarget;
                retScanner.ScannerParameters.Add(pitTmpCat);
            }

            // Only the SYMBOLOGIES raw group is registered next, so every GetNewSFDItem call in
            // this method must use Categories.SYMBOLOGIES.
            int iDevCount = 1;

            //For Raw Dictionaries
            retScanner.RawParameterGroups.Add("SYMBOLOGIES", new RawParameterGroup("SYMBOLOGY", "Device Groups"));

            List<string> lstDevNames = new List<string>();
            foreach (SMSRule tmpDevTrig in Package.Rules)
            {
                ParameterItem p = new ParameterItem();
                p.ItemType = GlobalEnumerations.NGItemTypes.GROUP;

                ParameterGroup pg = new ParameterGroup();
                pg.Title = "Device Group " + iDevCount.ToString();
                lstDevNames.Add(pg.Title + System.Environment.NewLine);
                pg.ShowTitle = true;
                pg.UIType = "DEFAULT";


                // The unavailable-plug-in rule is the same as in the SMS builder: one "Not
                // Selected" row and nothing else for that rule. There are no trigger or management
                // protocol rows in this tree.
                if (object.ReferenceEquals(tmpDevTrig.Plugin, null) || !(tmpDevTrig.Plugin.IsAvailable))
                    pg.Items.Add(GetNewSFDItem("Plug-in", "Not Selected", retScanner, Categories.SYMBOLOGIES, pg.Title));
                else
                {
                    pg.Items.Add(GetNewSFDItem("Plug-in", tmpDevTrig.Plugin.Family + "-" + tmpDevTrig.Plugin.Name, retScanner, Categories.SYMBOLOGIES, pg.Title));
                    foreach (string model in tmpDevTrig.Plugin.Models)
                        pg.Items.Add(GetNewSFDItem((tmpDevTrig.Plugin.Models[0] == model) ? "Supported Models" : " ", model, retScanner, Categories.SYMBOLOGIES, pg.Title));

                    // Unlike the SMS tree, a configuration row is always present. It shows either
                    // the custom file name or "Factory Defaults", which matches SaveSFDPackage
                    // generating a defaults file for rules without custom configuration.
                    if (tmpDevTrig.EnableConfigureScanner)
                        pg.Items.Add(GetNewSFDItem("Configuration File", Path.GetFileName(tmpDevTrig.ConfigFileSource), retScanner, Categories.SYMBOLOGIES, pg.Title));
                    else
                        pg.Items.Add(GetNewSFDItem("Configuration File", "Factory Defaults", retScanner, Categories.SYMBOLOGIES, pg.Title));
                    // The firmware row shows the plug-in full name followed by its firmware in
                    // parentheses.
                    if (tmpDevTrig.EnableFirmwareDownload)
                        pg.Items.Add(GetNewSFDItem("Update Firmware to", tmpDevTrig.Plugin.FullName + " (" + tmpDevTrig.Plugin.Firmware + ")", retScanner, Categories.SYMBOLOGIES, pg.Title));
                }

                p.Item = pg;
                pgTmp_DevTarget.Items.Add(p);
                iDevCount++;
            }

            return retScanner;
        }



        // Added New SFD items when recreating DOM
        // from SFD Package 
        private ParameterItem GetNewSFDItem(string Name, string Value, Scanner targetScanner, Categories Category, String Path)
        {
            // Works the same way as GetNewSMSItem: the ID is the dictionary count plus one, the
            // value is used as both current and default, and the parameter is registered in the
            // category's raw group and the raw dictionary.
            ParameterItem pit = new ParameterItem();
            pit.ItemType = GlobalEnumerations.NGItemTypes.PARAMETER;

            Parameter parameter = new Parameter();
            parameter.ID = (targetScanner.RawParameterDictionary.Count() + 1).ToString();
            parameter.Title = Name;
            parameter.AbsolutePath = Path;

            parameter.CurrentValue = new ParameterValue(Value, Value);
            parameter.DefaultValue = new ParameterValue(Value, Value);
            parameter.IsRealParameter = true;
            parameter.UIType = "STRING";
            parameter.Permission = "R W P";
            parameter.ValueType = "STRING";

            targetScanner.RawParameterGroups[Category.ToString()].Parameters.Add(parameter);
            targetScanner.RawParameterDictionary.Add(parameter.ID, parameter);

            pit.Item = parameter;
            return pit;
        }

        #region plugin management
        /// <summary>
        /// Get a local list of supported scanner plugin files for SFD and MV configuration
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, ScannerFamily> GetOfflineSFDSupportedScannerList()
        {
            // Loads the local plug-in families and sorts them with ScannerFamily's default
            // ordering, so the families are processed in sorted order.
            List<ScannerFamily> tmpSFavailablePlugins = pluginManager.GetLocalPluginList();
            tmpSFavailablePlugins.Sort();

            Dictionary<string, ScannerFamily> resSFavailablePlugins = new Dictionary<string, ScannerFamily>();

            foreach (ScannerFamily family in tmpSFavailablePlugins)
            {
                // create the correct key by convention related SFC Support
                if (family.Name.StartsWith("MP6"))
                {
                    resSFavailablePlugins.Add(family.Name, family);

                    // Each plug-in's versions are passed back through AddPluginVersion, read from
                    // that plug-in's own ScannerPlugInVersionList.
                    foreach (ScannerPlugIn tmpPlugIn in family.ScannerPlugInList)
                    {
                        foreach (ScannerPlugInVersion tmpPiV in tmpPlugIn.ScannerPlugInVersionList.Values)
                            tmpPlugIn.AddPluginVersion(tmpPiV);
                    }
                }
            }

            return resSFavailablePlugins;
        }

        /// <summary>
        /// Get a local list of scanner plugin  files non-Supported by SFD and MV configuration 
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, ScannerFamily> GetOfflineSFDUnsupportedScannerList()
        {
            List<ScannerFamily> tmpSFavailablePlugins = pluginManager.GetLocalPluginList();
            tmpSFavailablePlugins.Sort();

            Dictionary<string, ScannerFamily> resSFavailablePlugins = new Dictionary<string, ScannerFamily>();

            foreach (ScannerFamily family in tmpSFavailablePlugins)
            {
                // create the correct key by convention related SFC 
                if (!family.Name.StartsWith("MP6") && !family.Name.EndsWith("78")) 
                {
                    resSFavailablePlugins.Add(family.Name, family);

                    // Plug-in versions are re-added in the same way as in the supported list.
                    foreach (ScannerPlugIn tmpPlugIn in family.ScannerPlugInList)
                    {
                        foreach (ScannerPlugInVersion tmpPiV in tmpPlugIn.ScannerPlugInVersionList.Values)
                            tmpPlugIn.AddPluginVersion(tmpPiV);
                    }
                }
            }

            return resSFavailablePlugins;
        }

        #endregion
        /// <summary>
        /// Gets an existing SFC scanner config abd converts it to a FSDK.Scanner compatible DOM object. For use by
        /// scanner configuration UIs designed for SFC.
        /// </summary>
        /// <param name="FilePath"></param>
        /// <returns></returns>
        public Scanner GetScannerFromSFDConfig(string FilePath, bool UpdateRecentFilelist)
        {
            // Failures are reported as Scanner objects with a State set, not as exceptions. A
            // missing file gives FILE_NOT_FOUND, while a failed validation, missing file info or
            // any exception inside the try gives INVALID_SFC. Those results carry the path in
            // ConfigFileName.
            if (!File.Exists(FilePath))
                return new Scanner("", "", "") { ConfigFileName = FilePath, State = GlobalEnumerations.ScannerObjectStates.FILE_NOT_FOUND };

            if (IsValidFile(FilePath, GlobalEnumerations.FileTypes.SFC) != NGSolutionGlobals.GlobalEnumerations.IOReturnCodes.OK)
                return new Scanner("", "", "") { ConfigFileName = FilePath, State = GlobalEnumerations.ScannerObjectStates.INVALID_SFC };
            try
            {
                ScannerFileItem tmpFileInfo = Get123Scan2FileInfo(FilePath, GlobalEnumerations.FileTypes.SFC);
                
                if (tmpFileInfo == null)
                    return new Scanner("", "", "") { ConfigFileName = FilePath, State = GlobalEnumerations.ScannerObjectStates.INVALID_SFC };

                XmlDocument docTmpXmldoc = new XmlDocument();
                // With XmlResolver set to null, Load does not fetch external DTDs or entities
                // referenced by the file.
                docTmpXmldoc.XmlResolver = null;
                docTmpXmldoc.Load(FilePath);

                GlobalEnumerations.PluginStates PlugState;

                XmlElement rootElem = docTmpXmldoc.DocumentElement;

                // The plug-in is first matched on the file's model and firmware. If that is
                // unavailable, the latest version for the model is used and the state is
                // LOCAL_FOUND. If neither is available, a bare Scanner with PLUGIN_ERROR is
                // returned.
                ScannerPlugInVersion resPlugin = GetScannerPluginVersion(tmpFileInfo.Model, tmpFileInfo.Firmware);

                if (!resPlugin.IsAvailable)
                {
                    resPlugin = GetLatestScannerPluginVersion(tmpFileInfo.Model);

                    if (!resPlugin.IsAvailable)
                        return new Scanner() { State = GlobalEnumerations.ScannerObjectStates.PLUGIN_ERROR };
                    else
                        PlugState = GlobalEnumerations.PluginStates.LOCAL_FOUND;
                }
                else
                    PlugState = GlobalEnumerations.PluginStates.LOCAL;

                // The Scanner is built from the plug-in with its full raw dictionary, and the
                // values from the file then overwrite entries by ID.
                Scanner retScanner = GetScanner(resPlugin);
                retScanner.PluginState = PlugState;
                try
                {
                    // If the file's write time cannot be read, DateTime.MinValue is stored instead
                    // and loading continues.
                    retScanner.ConfigFileModifiedDate = new FileInfo(FilePath).LastWriteTime;
                }
                catch (Exception) { retScanner.ConfigFileModifiedDate = DateTime.MinValue; }

                string sParameterID;

                // Each child of attrib_list is expected to have "id" and "value" children. A node
                // without "id" throws here, and the outer catch turns that into INVALID_SFC.
                XmlNodeList nlParameterList = rootElem.SelectNodes("attrib_list/*");
                foreach (XmlNode tmpNode in nlParameterList)
                {
                    sParameterID = tmpNode.SelectSingleNode("id").InnerText;

                    // IDs that the plug-in does not define are skipped silently, so unknown
                    // attributes in the file are ignored.
                    if (retScanner.RawParameterDictionary.ContainsKey(sParameterID))
                    {
                        // For ValueType "F", the text "true" in any letter case becomes "1" and
                        // anything else becomes "0". So "True" gives "1", while "false" or "yes"
                        // give "0".
                        if (retScanner.RawParameterDictionary[sParameterID].ValueType == "F")
                            retScanner.RawParameterDictionary[sParameterID].SetCurrentValue(tmpNode.SelectSingleNode("value").InnerText.ToLower() == "true" ? "1" : "0");
                        else
                            retScanner.RawParameterDictionary[sParameterID].SetCurrentValue(tmpNode.SelectSingleNode("value").InnerText);
                    }
                    // This check runs whether or not the ID is in the dictionary. The name is
                    // padded to 16 characters, cut to 16 and then trimmed, so "ABC" stays "ABC"
                    // and a 20-character name keeps only its first 16 characters.
                    if (sParameterID == GlobalConstants.USB_CONFIG_NAME_PARAMETER)
                    {
                        retScanner.ConfigName = tmpNode.SelectSingleNode("value").InnerText;
                        retScanner.ConfigName = retScanner.ConfigName.PadRight(16, ' ').Substring(0, 16).Trim();
                    }
                }

                try
                {
                    // Parameter "135" is handed to DecodeSynapseBuffer. Any failure, including
                    // that key being absent, is ignored, so the scanner is still returned.
                    DecodeSynapseBuffer(retScanner,
                        retScanner.RawParameterDictionary["135"].CurrentValue.Value);
                }
                catch (Exception) { }

                try
                {
                    // After processADF, every rule in every rule set is renamed "Untitled". Errors
                    // from this block are swallowed so that the rest of the load is kept.
                    processADF(retScanner);
                    var tmpSets = retScanner.ADFParameterCat.RuleSets;
                    foreach (var Set in tmpSets.Values)
                    {
                        foreach (var Rule in Set.Rules)
                        {
                            Rule.Name = "Untitled";
                        }
                    }
                }
                catch (Exception) { }

                try
                {
                    // DLP processing runs only when parameter "646" exists, and each parsing rule
                    // is then renamed "Untitled". Failures are ignored in the same way.
                    if (retScanner.RawParameterDictionary.ContainsKey("646"))
                    {
                        processDLP(retScanner);
                        foreach (var Rule in retScanner.DLParsingParameterCat.Rules)
                        {
                            Rule.RuleName = "Untitled";
                        }
                    }
                }
                catch (Exception) { }

                // The flag is cleared last, after every value from the file has been applied.
                retScanner.IsCableSettingChanged = false;
                return retScanner;
            }

            catch (Exception) {

                // Any exception from reading or applying the file ends in INVALID_SFC with the
                // path kept in ConfigFileName.
                return new Scanner("", "", "") { ConfigFileName = FilePath, State = GlobalEnumerations.ScannerObjectStates.INVALID_SFC };
            }
        }

        /// <summary>
        /// Gets a complete collection of all Scanner Activity files with hierarchy relationship
        /// </summary>
        /// <param name="Filepath"></param>
        /// <returns></returns>
        public Dictionary<RSMScanner, List<RSMScanner>> GetSFDScannerTreeFromPath(string Filepath)
        {
            // Each key is a root RSMScanner and its list holds that root first, followed by the
            // other configurations in the same folder. A missing folder gives an empty dictionary,
            // and an exception returns whatever entries were added before it occurred.
            Dictionary<RSMScanner, List<RSMScanner>> Devices = new Dictionary<RSMScanner, List<RSMScanner>>();
            try
            {
                List<string> stagingFolders = new List<string>();

                if (!Directory.Exists(Filepath))
                {
                    return Devices; // Modified to return only empty dictinary in case of error
                }
                // When the folder itself holds .STGCFG files, its name after the first 14
                // characters names the main configuration. "Staging_Files-Line1" looks for
                // "Line1.STGCFG" inside it. Only the name's length is checked, not its prefix.
                if (Directory.GetFiles(Filepath, "*.STGCFG").Count() > 0)
                {
                    string sDirForConfig = Path.GetFileName(Filepath);
                    if (sDirForConfig.Length > 14)
                    {
                        string sstagingCFGName;

                        sstagingCFGName = Path.GetFileName(sDirForConfig).Substring(14);
                        // The path is joined with a backslash, so this lookup assumes Windows path
                        // separators.
                        if (File.Exists(Filepath + "\\" + sstagingCFGName + ".STGCFG"))
                            stagingFolders.Add(Filepath);
                    }

                    // If there is no matching main configuration, each .STGCFG file becomes its
                    // own root with a one-item list containing itself. Files that cannot be read
                    // are skipped, and the method returns without looking at subfolders.
                    if (stagingFolders.Count == 0)
                    {
                        foreach (string cfg in Directory.GetFiles(Filepath, "*.STGCFG"))
                        {
                            RSMScanner tmpRSMScanner = getSFDScannerTreeItem(cfg);
                            if (tmpRSMScanner != null)
                            {
                                Devices.Add(tmpRSMScanner, new List<RSMScanner>());
                                Devices[tmpRSMScanner].Add(tmpRSMScanner);
                            }
                        }
                        return Devices;
                    }
                }

                if (stagingFolders.Count == 0)
                {
                    // When no "Staging_Files-" folders are found directly, the
                    // "Pritatro_Flash_Drive" subfolder is searched instead.
                    if (Directory.GetDirectories(Filepath, "Staging_Files-*.*").ToList().Count == 0 && Directory.Exists(Filepath + "\\Pritatro_Flash_Drive"))
                        Filepath += "\\Pritatro_Flash_Drive";
                    stagingFolders.AddRange(Directory.GetDirectories(Filepath, "Staging_Files-*.*"));
                }

                foreach (string stagingFolder in stagingFolders)
                {
                    // The 14 characters removed are the length of "Staging_Files-", so the rest of
                    // the folder name is the main configuration's file name without its extension.
                    string sstagingCFGName = Path.GetFileName(stagingFolder).Substring(14);
                    List<RSMScanner> tmpList = new List<RSMScanner>();

                    string sStagingCfg = stagingFolder + "\\" + sstagingCFGName + ".STGCFG";
                    // A folder whose main configuration is missing or unreadable is skipped
                    // entirely, including its other configurations.
                    RSMScanner tmpTargetScanner = getSFDScannerTreeItem(sStagingCfg);
                    if (tmpTargetScanner != null)
                    {
                        tmpList.Add(tmpTargetScanner);

                        // The root gets Id 1 from getSFDScannerTreeItem, and each other
                        // configuration gets 2, 3, ... with ParentScannerID 1, which links it to
                        // that root.
                        int iCountId = 2;

                        foreach (string sactivity in Directory.GetFiles(stagingFolder, "*.STGCFG"))
                        {
                            // The root's own file is skipped by a case-insensitive comparison of
                            // full paths, since Activity holds the root's configuration path.
                            if (sactivity.ToUpper() == tmpTargetScanner.Activity.ToUpper())
                                continue;

                            // Files that do not give file info are left out of the list, and they
                            // do not use up an Id.
                            ScannerFileItem tmpScannerItem = Get123Scan2FileInfo(sactivity, GlobalEnumerations.FileTypes.SFC);
                            if (tmpScannerItem == null)
                                continue;

                            RSMScanner tmpRSMScanner = new RSMScanner(tmpScannerItem.SerialNumber, tmpScannerItem.Model, IPAddress.Loopback);
                            tmpRSMScanner.PlugIn = tmpScannerItem.Plugin;
                            tmpRSMScanner.Id = iCountId++;
                            tmpRSMScanner.ConfigName = tmpScannerItem.ConfigName;
                            tmpRSMScanner.ParentScannerID = 1;
                            tmpRSMScanner.Activity = sactivity;

                            tmpList.Add(tmpRSMScanner);

                            tmpRSMScanner = null;
                        }
                        Devices.Add(tmpTargetScanner, tmpList);
                    }
                }
            }
            catch (Exception) { }
            return Devices;
        }

        /// <summary>
        /// Builds a root node: Id 1, ParentScannerID 0, and Activity set to the configuration path.
        /// It returns null when the file is missing or its file info cannot be read, and callers
        /// check for that null.
        /// </summary>
        private RSMScanner getSFDScannerTreeItem(string configPath)
        {
            if (!File.Exists(configPath))
                return null;

            ScannerFileItem tmpFileInfo = Get123Scan2FileInfo(configPath, GlobalEnumerations.FileTypes.SFC);
            if (tmpFileInfo == null)
                return null;

            RSMScanner TmpRSMScanner = new RSMScanner(tmpFileInfo.SerialNumber, tmpFileInfo.Model, IPAddress.Loopback);
            TmpRSMScanner.PlugIn = tmpFileInfo.Plugin;
            TmpRSMScanner.ParentScannerID = 0;
            TmpRSMScanner.Id = 1;
            TmpRSMScanner.ConfigName = tmpFileInfo.ConfigName;
            TmpRSMScanner.Activity = configPath;

            return TmpRSMScanner;
        }
    }
}
