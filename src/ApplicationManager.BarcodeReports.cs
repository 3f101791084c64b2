/*
 * Prepares three printed reports for a scanner: a barcode report, a summary report and an SMS
 * report, each held in its own report object on the manager. Each Initialize method fills the
 * shared NGPrint dialog object with list entries and selected indexes, taken from scanner config
 * options or stored preferences, then hands resource info, an info block and, for summary and SMS,
 * parameter info to its report object. The summary and SMS reports also have a Refresh method that
 * copies the dialog's margins, orientation and paper index back onto the report and rebuilds the
 * fixed document. The Print and Save methods pass straight to the report objects. The barcode and
 * summary initializers both store the Synapse buffer map in static ParamBarcodes fields. Every
 * Initialize and Refresh method logs any exception from its main block and returns false instead
 * of throwing.
 */
using System;
using System.Collections.Generic;
using NGSolutionGlobals;
using System.Linq;
using NGReporter;
using Microsoft.Win32;
using System.ServiceProcess;
using NGWebServiceManager;
using System.IO;
using NGVendor;



namespace DorriLia
{
    public partial class ApplicationManager : IScannerDataProvider
    {       
        #region methods
        /// <summary>
        /// Fills PrintObject's barcode-type, barcodes-per-page, mil-size and page-size lists and
        /// their selected indexes. It also sets BarcodeReportObj's character limits, height and mil
        /// ceilings, resource info and summary block. Defaults depend on which programming barcode
        /// types the scanner plugin supports, reporter settings can tighten them, and scanner
        /// config options pick the selections. Returns true on success. Any exception in the main
        /// block is logged and gives false, and list entries already added to PrintObject stay
        /// there.
        /// </summary>
        public bool InitializePrintDialog(Scanner ScannerObj, ref NGSolutionGlobals.NGPrint PrintObject)
        {
            try
            {
                // The logging flag and the Synapse map share their own try block, so a failure in
                // either is logged and the report set-up below still runs.
                bool LoggingReporter = false; 
                ApplicationResource mgrRes;
                mgrRes = GetManager()._AppResource;
                // ReporterUtil.LoggingEnabled changes only when the setting parses as a bool, such
                // as "true" or "False". Otherwise it keeps its current value.
                if (Boolean.TryParse(mgrRes.GetSettingNode("/appconfig/settings/reporter/logging"), out LoggingReporter))
                    ReporterUtil.LoggingEnabled = LoggingReporter;

                //  Load Synapse Async buffer map file
                string SynapseMetaFile = Paths.ApplicationData + "\\Specifications\\Synapse\\SynapseBufferMeta.xml";
                // The codec is built from the buffer map file under the application data folder.
                // Its MetaObject goes into a static ParamBarcodes field, so it is shared with any
                // other code that reads ParamBarcodes.
                NGSynapseCodec.SynapseCodec synapseCodec = new NGSynapseCodec.SynapseCodec(SynapseMetaFile);
                ParamBarcodes.SynapseBufferData = synapseCodec.MetaObject;
                ParamBarcodes.SynapseMetaFileVersion = "1.0"; //Since this old scanner does use Synapse, it doesn't really matter.
            }
            catch (Exception synapseLoad)
            {
                // The error is logged but not returned, so a missing or unreadable map file does
                // not stop the print dialog from being set up.
                ReporterUtil.LogError("Synapse Load Error", synapseLoad);
            }

            try
            {


                // Runs before InitBarcodeReport and before any scanner data below is read. The
                // summary initializer, and the summary refresh when its parameter filter changes,
                // make the same call.
                GetManager().RefreshScannerHexBuffers(ScannerObj);    // Fake ConfigFile -> NGWeb -> Hex Parse
                ApplicationResource mgrRes;
                mgrRes = GetManager()._AppResource;

                // Called before any other BarcodeReportObj member here. The resource info fetched
                // just after is changed along the way and handed back through SetResourceInfo near
                // the end.
                BarcodeReportObj.InitBarcodeReport();

                // Both flags are copied from the dialog object onto the report.
                // ImageSettingsReport also decides further down whether reset-to-defaults can be
                // on.
                BarcodeReportObj.CableConnectionReport = PrintObject.CableBasicReport;
                BarcodeReportObj.ImageSettingsReport = PrintObject.ImageSettingsReport; //Set from BarcodePrintingRPT.cs

                ResourceInfo ri = BarcodeReportObj.GetResourceInfo();

                BarcodeGenerator BarcodeGeneratorObj = new BarcodeGenerator();
                // This is a static flag. Nothing in this code sets it back to false, so it stays
                // set for any later ParamBarcodes use.
                ParamBarcodes.LegacyScanner = true; // This will tell the Synapse routines to use the old Barcodes

                // Supported Programming Bar Codes per pluugin file
                // EncodeTypeList is defined by the new SupportedProgrammingBarcodeTypes plugin

                List<string> encTypeList = new List<string>();
                // Maps each supported type's BarcodeID to its plugin entry, so the limits below
                // can look types up by ID. encTypeList holds the same IDs in plugin order. A
                // BarcodeID listed twice makes Add throw, which ends the method with false.
                Dictionary<string, ProgrammingBarcodeType> scanSupportedProgBC = new Dictionary<string, ProgrammingBarcodeType>();    

                foreach (ProgrammingBarcodeType pbtRef in ScannerObj.SupportedProgrammingBarcodeTypes)
                {    
                    encTypeList.Add(pbtRef.BarcodeID); //This is legacy BarcodeType 
                    scanSupportedProgBC.Add(pbtRef.BarcodeID, pbtRef);
                }

                // Each branch below offers a prefix of this list: DataMatrix support offers the
                // first four entries, PDF417 three, Code 128 concat two, and plain Code 128 or no
                // match only the first. The list must hold as many entries as the chosen branch
                // reads, or the indexing throws and the method returns false.
                List<string> bcTypesAvailable = BarcodeReportObj.GetBarcodeTypes();

                // default to 128 B in case nothing else works
                if (encTypeList.Contains("PBC-DATAMATRIX"))
                {
                    PrintObject.BarcodeTypeList.Add(bcTypesAvailable[0]);
                    PrintObject.BarcodeTypeList.Add(bcTypesAvailable[1]);
                    PrintObject.BarcodeTypeList.Add(bcTypesAvailable[2]);
                    PrintObject.BarcodeTypeList.Add(bcTypesAvailable[3]);
                    // The selected index is the last entry offered, so the richest supported type
                    // is preselected. For example, PDF417 support without DataMatrix offers
                    // entries 0 to 2 and selects 2.
                    PrintObject.BarcodeTypeListIndex = 3;
                }
                else if (encTypeList.Contains("PBC-PDF417"))
                {
                    PrintObject.BarcodeTypeList.Add(bcTypesAvailable[0]);
                    PrintObject.BarcodeTypeList.Add(bcTypesAvailable[1]);
                    PrintObject.BarcodeTypeList.Add(bcTypesAvailable[2]);
                    PrintObject.BarcodeTypeListIndex = 2;
                }
                else if (encTypeList.Contains("PBC-CODE128CONCAT"))
                {
                    PrintObject.BarcodeTypeList.Add(bcTypesAvailable[0]);
                    PrintObject.BarcodeTypeList.Add(bcTypesAvailable[1]);
                    PrintObject.BarcodeTypeListIndex = 1;
                }
                else if (encTypeList.Contains("PBC-CODE128"))
                {
                    PrintObject.BarcodeTypeList.Add(bcTypesAvailable[0]);
                    PrintObject.BarcodeTypeListIndex = 0;
                }
                else
                {
                    // Even a scanner that supports none of the four types gets entry 0 as its one
                    // choice.
                    PrintObject.BarcodeTypeList.Add(bcTypesAvailable[0]);
                    PrintObject.BarcodeTypeListIndex = 0;
                }


                // Now see if Config has an overrride of the default
                byte defBCType = PrintObject.BarcodeTypeListIndex;
                // The config option's value is parsed as a byte index into the list built above.
                byte.TryParse(ScannerObj.ConfigOptionsDictionary["100300"].CurrentValue.Value, out defBCType);
                // The config choice is kept only if it does not exceed the preselected index,
                // which is the last entry offered. For example, with PDF417 support the
                // preselected index is 2: a config value of 1 selects entry 1, while 3 is ignored
                // and 2 stays.
                if (defBCType <= PrintObject.BarcodeTypeListIndex)
                    PrintObject.BarcodeTypeListIndex = defBCType;


                // limit size in case program cant handle it
                int maxBarcodeChars;
                // SavedMilSizeIndex is reset to -1 on every initialisation.
                SavedMilSizeIndex = -1;

                if (scanSupportedProgBC.ContainsKey("PBC-DATAMATRIX"))  //Code123D, "DataMatrix"  (always a new scanner saw this one)
                {
                    // Each limit is the smaller of the scanner plugin's MaxCharLength and the
                    // reporter setting. For example, plugin 2000 with setting 1500 gives 1500;
                    // plugin 1200 gives 1200. The literal stays when the setting is missing or not
                    // a number.
                    maxBarcodeChars = 1500;
                    ReadIntSetting(mgrRes.GetSettingNode("/appconfig/settings/reporter/max-dtm-chars"), ref maxBarcodeChars);
                    int pbc = scanSupportedProgBC["PBC-DATAMATRIX"].MaxCharLength;

                    if( pbc > maxBarcodeChars)
                        BarcodeReportObj.MaxDataMatrixChars = maxBarcodeChars;
                    else
                        BarcodeReportObj.MaxDataMatrixChars = pbc;
                }

                // Uses the same capping rule as DataMatrix, with a literal of 1700 and the
                // max-pdf-chars setting. Plugin 1800 with no setting gives 1700, and plugin 900
                // gives 900.
                if (scanSupportedProgBC.ContainsKey("PBC-PDF417"))  //Code123P, "PDF417(Maxi Code)" (always a new scanner saw this one)
                {
                    maxBarcodeChars = 1700;
                    ReadIntSetting(mgrRes.GetSettingNode("/appconfig/settings/reporter/max-pdf-chars"), ref maxBarcodeChars);

                    int pbc = scanSupportedProgBC["PBC-PDF417"].MaxCharLength;

                    if( pbc > maxBarcodeChars)
                        BarcodeReportObj.MaxPDFChars = maxBarcodeChars;
                    else
                        BarcodeReportObj.MaxPDFChars = pbc;
                }

                // The concat limit starts at 20 unless max-concat-chars replaces it, then the
                // plugin's length caps it. Plugin 64 with no setting gives 20, and plugin 12 gives
                // 12.
                if (scanSupportedProgBC.ContainsKey("PBC-CODE128CONCAT"))  //Code123C, "Code 128 Concat"  (always a new scanner saw this one)
                {
                    maxBarcodeChars = 20;
                    ReadIntSetting(mgrRes.GetSettingNode("/appconfig/settings/reporter/max-concat-chars"), ref maxBarcodeChars);
                    int pbc = scanSupportedProgBC["PBC-CODE128CONCAT"].MaxCharLength;

                    if( pbc > maxBarcodeChars)
                        BarcodeReportObj.Max1DConcatChars = maxBarcodeChars;
                    else
                        BarcodeReportObj.Max1DConcatChars = pbc;
                }


                // Plain Code 128 also starts from a literal of 20 and the max-1d-chars setting.
                // The smaller of that and the plugin's MaxCharLength becomes Max1DChars.
                if (scanSupportedProgBC.ContainsKey("PBC-CODE128"))  //Code123B, "Code 128" 
                {
                    BarcodeReportObj.Max1DChars = scanSupportedProgBC["PBC-CODE128"].MaxCharLength;  
                    maxBarcodeChars = 20;

                    ReadIntSetting(mgrRes.GetSettingNode("/appconfig/settings/reporter/max-1d-chars"), ref maxBarcodeChars);
                    int pbc = scanSupportedProgBC["PBC-CODE128"].MaxCharLength;

                    if (pbc > maxBarcodeChars)
                        BarcodeReportObj.Max1DChars = maxBarcodeChars;
                    else
                        BarcodeReportObj.Max1DChars = pbc;

                }

                // barcodesPerPage starts at 6 and the plugInMaxBarcodesPerPage field at 20. Both
                // are replaced from the plugin only when Code 128 is supported, and
                // GetMaxBarcodesPerPage may still change barcodesPerPage further down.
                int barcodesPerPage = 6;
                plugInMaxBarcodesPerPage = 20;
                if (scanSupportedProgBC.ContainsKey("PBC-CODE128")) //Code123B, "Code 128"
                {
                    BarcodeReportObj.BarcodeHeight = scanSupportedProgBC["PBC-CODE128"].BarcodeHeight;
                    BarcodeReportObj.DefaultMilSize = scanSupportedProgBC["PBC-CODE128"].MILSize;
                   
                    if (scanSupportedProgBC.ContainsKey("PBC-CODE128"))
                    {
                        // The plugin's count becomes both the working limit and the saved plugin
                        // limit used later for config.
                        barcodesPerPage = scanSupportedProgBC["PBC-CODE128"].MaxBarcodesPerPage;
                        plugInMaxBarcodesPerPage = barcodesPerPage; // save for setting config later
                    }
                    else
                        barcodesPerPage = 20;
                    // A plugin limit of exactly 6 is raised to 12 for the saved limit only, and
                    // barcodesPerPage stays 6. So plugin 6 gives limits 6 and 12, while plugin 10
                    // gives 10 and 10.
                    if(plugInMaxBarcodesPerPage==6 )
                        plugInMaxBarcodesPerPage = 12;

                    // These are built-in height ceilings for each barcodes-per-page count. Each
                    // can be replaced by its reporter setting below, and the L variants read the
                    // settings ending in -landscape.
                    int maxbc1 = 500;
                    int maxbc2 = 500;
                    int maxbc4 = 500;
                    int maxbc6 = 500;
                    int maxbc8 = 300;
                    int maxbc10 = 300;
                    int maxbc12 = 280;
                    int maxbc14 = 280;
                    int maxbc1L = 500;
                    int maxbc2L = 500;
                    int maxbc4L = 500;
                    int maxbc6L = 500;


                    int maxbc16 = 280;
                    // Three mil-size ceilings all start at 11: the default one, the landscape one,
                    // and the landscape one for a single barcode.
                    int maxMilSize = 11;
                    int maxMilSizeLandscape = 11;
                    int maxMilSizeLandscapeOneBarcode = 11;
                    // Each max-N setting fills the entry for key N: max-1 goes to "1",
                    // max-2 to "2", max-4 to "4", max-16 to "16".
                    ReadIntSetting(mgrRes.GetSettingNode("/appconfig/settings/reporter/max-1-barcode-height"), ref maxbc1);
                    ReadIntSetting(mgrRes.GetSettingNode("/appconfig/settings/reporter/max-2-barcode-height"), ref maxbc2);
                    ReadIntSetting(mgrRes.GetSettingNode("/appconfig/settings/reporter/max-4-barcode-height"), ref maxbc4);
                    ReadIntSetting(mgrRes.GetSettingNode("/appconfig/settings/reporter/max-6-barcode-height"), ref maxbc6);
                    ReadIntSetting(mgrRes.GetSettingNode("/appconfig/settings/reporter/max-8-barcode-height"), ref maxbc8);
                    ReadIntSetting(mgrRes.GetSettingNode("/appconfig/settings/reporter/max-10-barcode-height"), ref maxbc10);
                    ReadIntSetting(mgrRes.GetSettingNode("/appconfig/settings/reporter/max-12-barcode-height"), ref maxbc12);
                    ReadIntSetting(mgrRes.GetSettingNode("/appconfig/settings/reporter/max-14-barcode-height"), ref maxbc14);
                    ReadIntSetting(mgrRes.GetSettingNode("/appconfig/settings/reporter/max-16-barcode-height"), ref maxbc16);

                    ReadIntSetting(mgrRes.GetSettingNode("/appconfig/settings/reporter/max-1-barcode-height-landscape"), ref maxbc1L);
                    ReadIntSetting(mgrRes.GetSettingNode("/appconfig/settings/reporter/max-2-barcode-height-landscape"), ref maxbc2L);
                    ReadIntSetting(mgrRes.GetSettingNode("/appconfig/settings/reporter/max-4-barcode-height-landscape"), ref maxbc4L);
                    ReadIntSetting(mgrRes.GetSettingNode("/appconfig/settings/reporter/max-6-barcode-height-landscape"), ref maxbc6L);

                    ReadIntSetting(mgrRes.GetSettingNode("/appconfig/settings/reporter/max-barcode-mil"), ref maxMilSize);
                    ReadIntSetting(mgrRes.GetSettingNode("/appconfig/settings/reporter/max-barcode-mil-landscape"), ref maxMilSizeLandscape);

                    ReadIntSetting(mgrRes.GetSettingNode("/appconfig/settings/reporter/max-1-barcode-mil-landscape"), ref maxMilSizeLandscapeOneBarcode);

                    // The keys are the per-page counts as strings, so "6" holds the max-6 value.
                    // The whole dictionary replaces the report's MaxBarcodeHeights.
                    Dictionary<string, int> maxBarcodeHeights = new Dictionary<string, int>();

                    maxBarcodeHeights.Add("1", maxbc1);
                    maxBarcodeHeights.Add("2", maxbc2);
                    maxBarcodeHeights.Add("4", maxbc4);
                    maxBarcodeHeights.Add("6", maxbc6);
                    maxBarcodeHeights.Add("8", maxbc8);
                    maxBarcodeHeights.Add("10", maxbc10);
                    maxBarcodeHeights.Add("12", maxbc12);
                    maxBarcodeHeights.Add("14", maxbc14);
                    maxBarcodeHeights.Add("16", maxbc16);

                    // The L keys carry landscape heights for 1, 2, 4 and 6 per page. No landscape
                    // entries exist for 8 or more.
                    maxBarcodeHeights.Add("1L", maxbc1L);
                    maxBarcodeHeights.Add("2L", maxbc2L);
                    maxBarcodeHeights.Add("4L", maxbc4L);
                    maxBarcodeHeights.Add("6L", maxbc6L);

                    // Holds the three mil-size ceilings under the keys "default", "landscape" and
                    // "landscapeOneBarcode".
                    Dictionary<string, int> maxBarcodeWidths = new Dictionary<string, int>();
                    maxBarcodeWidths.Add("default", maxMilSize);
                    maxBarcodeWidths.Add("landscape", maxMilSizeLandscape);
                    maxBarcodeWidths.Add("landscapeOneBarcode", maxMilSizeLandscapeOneBarcode);


                    // Heights and mil ceilings are set only when Code 128 is supported. Otherwise
                    // the report keeps whatever values it already had.
                    BarcodeReportObj.MaxBarcodeHeights = maxBarcodeHeights;
                    BarcodeReportObj.MaxBarcodeMilSizes = maxBarcodeWidths;
                }

                // needs those values from above
                PrintObject.PageSizeListIndex = 0;
                // GetMaxBarcodesPerPage reads the report's own paper size and orientation and can
                // change barcodesPerPage through ref. That result, together with the plugin limit,
                // bounds the list built next.
                BarcodeReportObj.GetMaxBarcodesPerPage(BarcodeReportObj.PaperSizeIndex, BarcodeReportObj.PageOrientation, ref barcodesPerPage);

                // The list is keyed "0", "1" and so on, with counts as strings. The loop reads
                // keys by position, so every key from "0" to Count-1 must exist and hold an
                // integer, or the method ends with false.
                Dictionary<string, string> bplist = BarcodeReportObj.GetBarcodesPerPageList();
                int i, max = 0;
                i = 0;

                for (i = 0; i < bplist.Count; i++)
                {
                    int barcodeCount = int.Parse(bplist[i.ToString()]);
                    // The loop stops at the first count above either limit, so any entries after
                    // it are dropped even if they are smaller. For example, counts 1, 2, 4, 6, 8
                    // with limits 6 and 12 keep 1, 2, 4 and 6, and max becomes 4.
                    if (barcodeCount > barcodesPerPage || barcodeCount > plugInMaxBarcodesPerPage)
                        break;
                    PrintObject.BarcodesPerPageList.Add(bplist[i.ToString()]);
                    ++max;
                }

                //Config explicitly overrides defaults; NG-1964 sez might missing, defaults so this is now in try block
                int barcodesPerPageIndex = -1;
                // A value that does not parse leaves 0, because TryParse writes 0 on failure,
                // which selects the first entry.
                int.TryParse(ScannerObj.ConfigOptionsDictionary["100302"].CurrentValue.Value, out barcodesPerPageIndex);
                // An index inside the list built above is used as it is. Anything else selects the
                // last entry, the largest allowed count. With max 4, a config value of 7 selects
                // index 3.
                if(barcodesPerPageIndex >=0 && barcodesPerPageIndex <= max-1)  //Best not to expect the "validator" to handle a missing config since indexing will down here
                    PrintObject.BarcodesPerPageListIndex = barcodesPerPageIndex;
                else // its not in the Combobox
                    PrintObject.BarcodesPerPageListIndex = (byte)(max - 1);
 

                 // AppendLastParamBarcodes is emptied before being refilled from the move-to-end
                 // setting, so repeated initialisation does not pile up entries.
                 BarcodeReportObj.AppendLastParamBarcodes.Clear();
                //NG1556: Populate paramBarcodes array to move them to the end
                 string moveToEndSetting;
                 moveToEndSetting = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/move-to-end-parameters");
                 string cfgTxt = mgrRes.GetSettingXML("/appconfig/settings/reporter");
                 // Mandatory parameters are loaded into ParamBarcodes' static state from the
                 // cable-type node of the reporter section's XML.
                 ParamBarcodes.LoadMandatoryParamList(cfgTxt,  "/reporter/mandatory-params/cable-type"); //NG-1968

                 // The setting is a comma-separated list, and each piece is added as split,
                 // without trimming, so "a, b" stores "a" and " b". A setting with no comma yields
                 // one entry.
                 string[] moveAppendLastParams = moveToEndSetting.Split(',');
                 BarcodeReportObj.AppendLastParamBarcodes.Clear();
                 for (int p = 0; p < moveAppendLastParams.Length; p++)
                 {
                     BarcodeReportObj.AppendLastParamBarcodes.Add(moveAppendLastParams[p]);
                 }

               




                // The formats are keyed "0" up to Count-1 and hold milSizeInfo values.
                // Descriptions are added in key order, so MilSizeListIndex below counts positions
                // in this list.
                Dictionary<string, object> milSizes = BarcodeReportObj.GetBarcodeFormats();
                for (int m = 0; m < milSizes.Count; m++)
                {
                    PrintObject.MilSizeList.Add(((milSizeInfo)(milSizes[m.ToString()])).desc);
                }


                int milSizeIndex = 0;
                // A value that fails to parse leaves index 0.
                int.TryParse(ScannerObj.ConfigOptionsDictionary["100301"].CurrentValue.Value, out milSizeIndex);
                PrintObject.MilSizeListIndex = milSizeIndex;

                // The caption of the same option is copied as the selected size's display text.
                PrintObject.MilSizeDesc = ScannerObj.ConfigOptionsDictionary["100301"].CurrentValue.Caption;



                // An image settings report always starts with reset-to-defaults off. For any other
                // report, an option value of "1" turns it on.
                if (PrintObject.ImageSettingsReport)
                    PrintObject.BarcodeLayoutResetToDefaults = false;
                else
                    PrintObject.BarcodeLayoutResetToDefaults = ScannerObj.ConfigOptionsDictionary["100305"].CurrentValue.Value == "1";

                // All-parameters is on when its option holds "0", the reverse of the options after
                // it, which are on for "1".
                PrintObject.BarcodeLayoutAllParameters = ScannerObj.ConfigOptionsDictionary["100304"].CurrentValue.Value == "0";
                PrintObject.FirstEnableParamsBarcode = ScannerObj.ConfigOptionsDictionary["100401"].CurrentValue.Value == "1";
                PrintObject.LastDisableParamsBarcode = ScannerObj.ConfigOptionsDictionary["100402"].CurrentValue.Value == "1";
                PrintObject.BarcodeLayoutCaptions = ScannerObj.ConfigOptionsDictionary["100303"].CurrentValue.Value == "1";

                PrintObject.EraseAllRules = ScannerObj.ConfigOptionsDictionary["100307"].CurrentValue.Value == "1";

                // The footer lines are stored on the resource info and reach the report only when
                // SetResourceInfo is called further down.
                ri.FooterTextLine1 = mgrRes.GetSettingNode("/appconfig/settings/reporter/footer-text1");
                ri.FooterTextLine2 = mgrRes.GetSettingNode("/appconfig/settings/reporter/footer-text2");
                bool diag = true; ;
                bool.TryParse(mgrRes.GetSettingNode("/appconfig/settings/reporter/diagonal-layout"), out diag);
                BarcodeReportObj.DiagonalLayout = diag;

                //NG-1102 NOTE: enum coversion loses one, becomes 1 based
                Dictionary<string, PaperType> papSizes = BarcodeReportObj.GetPaperSizeList();
                // Paper names are appended in the dictionary's enumeration order. The paper index
                // read from config below is a position in this list.
                foreach (KeyValuePair<string, PaperType> pair in papSizes)
                    PrintObject.PageSizeList.Add(pair.Value.PaperName);


                // Orientation
                int orientation = 0;
                // Only an option value of 1 gives landscape. A 0, any other number or unparseable
                // text gives portrait.
                int.TryParse(ScannerObj.ConfigOptionsDictionary["100105"].CurrentValue.Value, out orientation);
                if (orientation == 1)
                    PrintObject.Landscape = true;
                else
                    PrintObject.Landscape = false;


                //NG-1102 saved margins missing from the Options and Margin dialogs on Barcode Reports
                double lm = 100, rm = 100, tm = 100, bm = 100;
                // Margins are stored in hundredths and divided by 100 for the dialog, so a stored
                // 75 becomes 0.75. The summary and SMS refresh methods multiply back by 100.
                double.TryParse(ScannerObj.ConfigOptionsDictionary["100103"].CurrentValue.Value, out lm);
                PrintObject.LeftMargin = lm / 100.0;
                double.TryParse(ScannerObj.ConfigOptionsDictionary["100104"].CurrentValue.Value, out rm);
                PrintObject.RightMargin = rm / 100.0;
                double.TryParse(ScannerObj.ConfigOptionsDictionary["100101"].CurrentValue.Value, out tm);
                PrintObject.TopMargin = tm / 100.0;
                double.TryParse(ScannerObj.ConfigOptionsDictionary["100102"].CurrentValue.Value, out bm);
                PrintObject.BottomMargin = bm / 100.0;

               
            

                byte paperSize = 0;
                // The config value replaces the 0 set earlier. A non-numeric value or one above
                // 255 fails byte parsing and gives 0.
                byte.TryParse(ScannerObj.ConfigOptionsDictionary["100100"].CurrentValue.Value, out paperSize);
                PrintObject.PageSizeListIndex = paperSize;
              
                // The vendor logo completes the resource info, which now also carries the footer
                // lines, before it is handed back to the report.
                ri.LogoBitmap = NGVendor.VendorInfo.GetImage("PrintLogo");
                BarcodeReportObj.SetResourceInfo(ri);

                //NG-1014 set this here! otheriwse clicking on File menu new lines being addeed
                BarcodeReportObj.DisplayEnableDisableParamBarcodes = true;

                // Summary Report info block

                SummaryReportInfo sri = new SummaryReportInfo();

                // The summary block is built from the scanner's family, plugin and config file
                // details. SerialNumber and PlugInName both get the plugin's full name.
                sri.ScannerName = ScannerObj.Family;
                sri.SerialNumber = ScannerObj.Plugin.FullName; // Scanner full name string 01.00, etc...
                sri.ConfigFileName = ScannerObj.ConfigName; // Name and path
                sri.FileVersion = ScannerObj.ConfigFileVersion;
                // The print date is the current local time in the current culture's default
                // format. The modified date uses the "dd-MMM-yy" pattern, whose month abbreviation
                // also follows the culture.
                sri.FilePrintDate = DateTime.Now.ToString();
                sri.FileModifyDate = ScannerObj.ConfigFileModifiedDate.ToString("dd-MMM-yy");
                sri.ScannerBitmap = ScannerObj.Plugin.Picture;
                sri.FirmwareVersion = ScannerObj.Plugin.Revision;
                sri.WindowsFileName = Path.GetFileName(ScannerObj.ConfigFileName);

                sri.PlugInName = ScannerObj.Plugin.FullName;

                sri.FooterBitmap = VendorInfo.GetImage("PrintFooterLogo");


                BarcodeReportObj.SetSummaryInfo(sri);

            }
            catch (System.Exception Ex)
            {
                // The full exception text doubles as the log message.
                ReporterUtil.LogError(Ex.ToString(), Ex);
                return false;
            }
            return true;
        }


        /// <summary>
        /// Does no set-up of its own and catches nothing, so an exception from PrintReport reaches
        /// the caller.
        /// </summary>
        public void PrintBarcodeReport()
        {
            BarcodeReportObj.PrintReport();
        }


        public void SaveBarcodeReport(string fileName)
        {
            try
            {

                // Save errors are swallowed without logging, unlike SaveSMSReport and
                // SaveSummaryReport, which log them first.
                this.BarcodeReportObj.SaveRTFReport(fileName);
            }
            catch (Exception)
            {
                //Just continue, if file doesn't save we will just use the default files
            }
        }

        /// <summary>
        /// Pushes the dialog's choices into SummaryReportObj and regenerates PrintObject.Document.
        /// Margins go back to hundredths by truncating casts, so 0.75 gives 75 and 1.255 gives 125.
        /// Landscape maps to orientation 1 and portrait to 0. Returns false after logging any
        /// exception.
        /// </summary>
        public bool RefreshSummaryReportPrintDialog(Scanner ScannerObj, ref NGSolutionGlobals.NGPrint PrintObject)
        {
            try
            {
                this.SummaryReportObj.LeftMargin = (int)(PrintObject.LeftMargin * 100);
                this.SummaryReportObj.RightMargin = (int)(PrintObject.RightMargin * 100);
                this.SummaryReportObj.TopMargin = (int)(PrintObject.TopMargin * 100);
                this.SummaryReportObj.BottomMargin = (int)(PrintObject.BottomMargin * 100);
                this.SummaryReportObj.PageOrientation = (PrintObject.Landscape == true) ? 1 : 0;
                this.SummaryReportObj.PaperSizeIndex = (int)PrintObject.PageSizeListIndex;
                // Parameter info is rebuilt only when the only-changed-params choice flips. In
                // that case the hex buffers are refreshed and SetParamInfo runs again; a plain
                // margin or paper change reuses the existing parameter info.
                if (this.SummaryReportObj.OnlyChangedParams != PrintObject.BarcodeLayoutDefaultParameters)
                {
                    this.SummaryReportObj.OnlyChangedParams = PrintObject.BarcodeLayoutDefaultParameters;
                    GetManager().RefreshScannerHexBuffers(ScannerObj);    // Fake ConfigFile -> NGWeb -> Hex Parse
                    this.SummaryReportObj.SetParamInfo(ScannerObj);
                }

                //  Erase the Document every time to prevent double printed data!
                PrintObject.Document = null;

                //NG-1904
                PrintObject.Document = this.SummaryReportObj.GenerateFixedDocumentReport();
            }
            catch (System.Exception Ex)
            {
                ReporterUtil.LogError(Ex.ToString(), Ex);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Works like the summary refresh, but for the SMS report, and parameter info is not
        /// rebuilt here. The report keeps what InitializeSMSReportPrintDialog gave it.
        /// </summary>
        public bool RefreshSMSReportPrintDialog(Scanner ScannerObj, ref NGSolutionGlobals.NGPrint PrintObject)
        {
            try
            {

                this.SMSReportObj.LeftMargin = (int)(PrintObject.LeftMargin * 100);
                this.SMSReportObj.RightMargin = (int)(PrintObject.RightMargin * 100);
                this.SMSReportObj.TopMargin = (int)(PrintObject.TopMargin * 100);
                this.SMSReportObj.BottomMargin = (int)(PrintObject.BottomMargin * 100);
                this.SMSReportObj.PageOrientation = (PrintObject.Landscape == true) ? 1:0;
                this.SMSReportObj.PaperSizeIndex = (int)PrintObject.PageSizeListIndex;

                //  Erase the Document every time to prevent double printed data!
                PrintObject.Document = null;
                PrintObject.Document = this.SMSReportObj.GenerateFixedDocumentReport();
            }
            catch (System.Exception Ex)
            {
                ReporterUtil.LogError(Ex.ToString(),Ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Refreshes the hex buffers and reloads the Synapse map, logging a map error and carrying
        /// on. It then fills the paper list, orientation, margins and paper index from the
        /// scanner's config options, the same way the barcode dialog does. Finally it hands
        /// resource info, the summary block including notes, and parameter info to
        /// SummaryReportObj.
        /// </summary>
        public bool InitializeSummaryReportPrintDialog(Scanner ScannerObj, ref  NGSolutionGlobals.NGPrint PrintObject)
        {
            try
            {
                // Runs first, so SetParamInfo at the end reads buffers rebuilt in this same call.
                GetManager().RefreshScannerHexBuffers(ScannerObj);    // Fake ConfigFile -> NGWeb -> Hex Parse
                try
                {
                    //  Load Synapse Async buffer map file
                    string SynapseMetaFile = Paths.ApplicationData + "\\Specifications\\Synapse\\SynapseBufferMeta.xml";
                    //Default v1.0 BufferMetaData
                    NGSynapseCodec.SynapseCodec synapseCodec = new NGSynapseCodec.SynapseCodec(SynapseMetaFile);
                    NGReporter.ParamBarcodes.SynapseBufferData = synapseCodec.MetaObject;
                    NGReporter.ParamBarcodes.SynapseMetaFileVersion = "1.0";
                }
                catch (System.Exception synapseLoad)
                {
                    ReporterUtil.LogError("Synapse Load Error", synapseLoad);
                }


                // InitSummaryReport runs before the resource info is fetched, and that info is
                // changed and handed back through SetResourceInfo.
                SummaryReportObj.InitSummaryReport();

                NGReporter.ResourceInfo ri = SummaryReportObj.GetResourceInfo();
                // The summary and SMS reports get the hyperlink setting, while the barcode report
                // gets footer text lines instead.
                ri.Hyperlink = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/hyperlink");

                //NG-1102, NOTE: plugins get 1st enum twice thus map 0 = "Auto" 
                Dictionary<string, PaperType> papSizes = SummaryReportObj.GetPaperSizeList();
                // Paper names are appended in dictionary order, and the config's paper index below
                // is a position in this list.
                foreach (KeyValuePair<string, PaperType> pair in papSizes)
                    PrintObject.PageSizeList.Add(pair.Value.PaperName);

                // these are in the config.xml 
                 // Orientation
                int orientation = 0;
                int.TryParse(ScannerObj.ConfigOptionsDictionary["100105"].CurrentValue.Value, out orientation);
                if (orientation == 1)
                    PrintObject.Landscape = true;
                else
                    PrintObject.Landscape = false;

            


                //NG-1102 saved margins missing from the Options and Margin dialogs on Barcode Reports
                double lm = 100, rm = 100, tm = 100, bm = 100;
                // Same scaling as the barcode dialog: the stored value in hundredths is divided by
                // 100, so 50 becomes 0.5.
                double.TryParse(ScannerObj.ConfigOptionsDictionary["100103"].CurrentValue.Value, out lm);
                PrintObject.LeftMargin = lm / 100.0;
                double.TryParse(ScannerObj.ConfigOptionsDictionary["100104"].CurrentValue.Value, out rm);
                PrintObject.RightMargin = rm / 100.0;
                double.TryParse(ScannerObj.ConfigOptionsDictionary["100101"].CurrentValue.Value, out tm);
                PrintObject.TopMargin = tm / 100.0;
                double.TryParse(ScannerObj.ConfigOptionsDictionary["100102"].CurrentValue.Value, out bm);
                PrintObject.BottomMargin = bm / 100.0;


       

                

                byte paperSize = 0;
                byte.TryParse(ScannerObj.ConfigOptionsDictionary["100100"].CurrentValue.Value, out paperSize);
                PrintObject.PageSizeListIndex = paperSize;

                // The logo completes the resource info before it goes back to the report.
                ri.LogoBitmap = NGVendor.VendorInfo.GetImage("PrintLogo");
                SummaryReportObj.SetResourceInfo(ri);

                // Summary Report info block
                SummaryReportInfo sri = new SummaryReportInfo();

                sri.ScannerName = ScannerObj.Family;
                sri.SerialNumber = ScannerObj.Plugin.FullName; // Scanner full name string 01.00, etc...
                sri.ConfigFileName = ScannerObj.ConfigName; // Name and path
                sri.FileVersion = ScannerObj.ConfigFileVersion;
                sri.FilePrintDate = DateTime.Now.ToString();
                sri.FileModifyDate = ScannerObj.ConfigFileModifiedDate.ToString("dd-MMM-yy");
                sri.ScannerBitmap = ScannerObj.Plugin.Picture;
                sri.FirmwareVersion = ScannerObj.Plugin.Revision;
                sri.WindowsFileName = System.IO.Path.GetFileName(ScannerObj.ConfigFileName);
                sri.PlugInName = ScannerObj.Plugin.FullName;
                // Unlike the barcode report's block, this one includes the scanner's notes.
                sri.Notes = ScannerObj.Notes;

                sri.FooterBitmap = VendorInfo.GetImage("PrintFooterLogo");

               

                SummaryReportObj.SetSummaryInfo(sri);

                // SetParamInfo comes last, after the info blocks are set.
                SummaryReportObj.SetParamInfo(ScannerObj);
            }
            catch (System.Exception Ex)
            {
                ReporterUtil.LogError(Ex.ToString(), Ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sets up the SMS report. Unlike the other two, it reads orientation, margins and paper
        /// index from GetManager().Resources.PreferenceGet under the same option keys, not from the
        /// scanner's config options. It does no hex buffer refresh and no Synapse load.
        /// </summary>
        public bool InitializeSMSReportPrintDialog(Scanner ScannerObj, ref  NGSolutionGlobals.NGPrint PrintObject)
        {
            try
            {
                SMSReportObj.InitSMSReport();

                NGReporter.ResourceInfo ri = SMSReportObj.GetResourceInfo();
                ri.Hyperlink = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/hyperlink");

                //NG-1102, NOTE: plugins get 1st enum twice thus map 0 = "Auto" 
                Dictionary<string, PaperType> papSizes = SMSReportObj.GetPaperSizeList();
                foreach (KeyValuePair<string, PaperType> pair in papSizes)
                    PrintObject.PageSizeList.Add(pair.Value.PaperName);

                // Orientation
                int orientation = 0;
                // The preference value is parsed the same way as the config option: only 1 gives
                // landscape.
                int.TryParse(GetManager().Resources.PreferenceGet("100105"), out orientation);
                if (orientation == 1)
                    PrintObject.Landscape = true;
                else
                    PrintObject.Landscape = false;

             


                //NG-1102 saved margins missing from the Options and Margin dialogs on Barcode Reports
                double lm = 100, rm = 100, tm = 100, bm = 100;
                // Preference margins are in hundredths and divided by 100, so a stored 125 becomes
                // 1.25.
                double.TryParse(GetManager().Resources.PreferenceGet("100103"), out lm);
                PrintObject.LeftMargin = lm / 100.0;
                double.TryParse(GetManager().Resources.PreferenceGet("100104"), out rm);
                PrintObject.RightMargin = rm / 100.0;
                double.TryParse(GetManager().Resources.PreferenceGet("100101"), out tm);
                PrintObject.TopMargin = tm / 100.0;
                double.TryParse(GetManager().Resources.PreferenceGet("100102"), out bm);
                PrintObject.BottomMargin = bm / 100.0;


      


                

                byte paperSize = 0;
                // A non-numeric preference or one above 255 fails byte parsing and gives paper
                // index 0.
                byte.TryParse(GetManager().Resources.PreferenceGet("100100"), out paperSize);
                PrintObject.PageSizeListIndex = paperSize;

                ri.LogoBitmap = NGVendor.VendorInfo.GetImage("PrintLogo");
                SMSReportObj.SetResourceInfo(ri);

                // SMS Report info block

                SMSReportInfo sri = new SMSReportInfo();

                // The SMS block carries the same scanner, plugin and file details as the summary
                // block, including the notes.
                sri.ScannerName = ScannerObj.Family;
                sri.SerialNumber = ScannerObj.Plugin.FullName; // Scanner full name string 01.00, etc...
                sri.ConfigFileName = ScannerObj.ConfigName; // Name and path
                sri.FileVersion = ScannerObj.ConfigFileVersion;
                sri.FilePrintDate = DateTime.Now.ToString();
                sri.FileModifyDate = ScannerObj.ConfigFileModifiedDate.ToString("dd-MMM-yy");
                sri.ScannerBitmap = ScannerObj.Plugin.Picture;
                sri.FirmwareVersion = ScannerObj.Plugin.Revision;
                sri.WindowsFileName = System.IO.Path.GetFileName(ScannerObj.ConfigFileName);
                sri.PlugInName = ScannerObj.Plugin.FullName;
                sri.Notes = ScannerObj.Notes;
                


                sri.FooterBitmap = VendorInfo.GetImage("PrintFooterLogo");


                SMSReportObj.SetSummaryInfo(sri);

                // Parameter info is set once here, and RefreshSMSReportPrintDialog does not
                // rebuild it.
                SMSReportObj.SetParamInfo(ScannerObj);
            }
            catch (System.Exception Ex)
            {
                ReporterUtil.LogError(Ex.ToString(), Ex);

                return false;
            }

            return true;
        }


        /// <summary>
        /// Prints SummaryReportObj as it stands and catches nothing.
        /// </summary>
        public void PrintSummaryBarcodeReport()
        {
            SummaryReportObj.PrintReport();
        }


        /// <summary>
        /// Prints SMSReportObj as it stands and catches nothing.
        /// </summary>
        public void PrintSMSBarcodeReport()
        {
            SMSReportObj.PrintReport();
        }


        /// <summary>
        /// The exception is logged and swallowed, so the caller is not told whether the file was
        /// written.
        /// </summary>
        public void SaveSMSReport(string fileName)
        {
            try
            {

                this.SMSReportObj.SaveRTFReport(fileName);
            }
            catch (Exception ex)
            {
                ReporterUtil.LogError(ex.ToString(), ex);
                //Just continue, if file doesn't save we will just use the default files
            }
        }

        /// <summary>
        /// Same handling as SaveSMSReport: a failed save is logged and the caller is not told.
        /// </summary>
        public void SaveSummaryReport(string fileName)
        {
            try
            {

                this.SummaryReportObj.SaveRTFReport(fileName);
            }
            catch (Exception ex)
            {
                ReporterUtil.LogError(ex.ToString(), ex);
                //Just continue, if file doesn't save we will just use the default files
            }
        }

        /// <summary>
        /// Sets value to the number that the setting holds; a setting that is missing or not a
        /// number leaves value as it was.
        /// </summary>
        private static void ReadIntSetting(string setting, ref int value)
        {
            int parsed;
            // int.TryParse with its default style accepts surrounding spaces and a leading sign,
            // so " 42 " gives 42 and "-5" gives -5. Values such as "1.5", an empty string or null
            // leave value unchanged.
            if (int.TryParse(setting, out parsed))
            {
                value = parsed;
            }
        }

        #endregion methods
    }
}
