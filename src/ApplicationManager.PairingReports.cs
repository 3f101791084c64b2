/*
 * Builds printable barcode documents by configuring report objects held by this class from the
 * settings in an NGPrint object. Two dispatchers route a report type to a matching Initialize or
 * Refresh method, and those methods each drive one report object: the generic single barcode, a
 * barcode image, the host pairing barcode, the cradle pairing barcode or the serial-profile master
 * barcode. An Initialize method resets its report object, loads its text resources, fills the
 * print object's mil-size and paper lists, and reads the landscape, margin and paper-size
 * preferences into the print object. A Refresh method copies the print object's current values
 * back into the report object and replaces PrintObject.Document with a newly generated fixed
 * document. The worker methods log any exception and return false instead of throwing, while the
 * two dispatchers return true whatever happens.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;
using System.Xml.Schema;
using System.Windows.Media.Imaging;
using NGSolutionGlobals;
using System.Windows;
using System.Windows.Controls;
using NGSynapseCodec;
using System.Data.SqlClient;


namespace DorriLia
{
    public partial class ApplicationManager : IScannerDataProvider
    {

        /*** APPLICATION MANAGER  - REPORT GEN LAYER ***/
        #region REPORT_GEN

        /// <summary>
        /// Load the report object that is used to
        /// either preview or print a single barcode type
        /// </summary>
        public bool InitializeSingleBarcodeReport(GlobalEnumerations.ReportTypes reportType,
                                                  object          reportData,
                                                  ref NGPrint     PrintObject)
        {
            // Each case casts reportData to string before calling its handler. A null value passes
            // the cast, but any other non-string object throws InvalidCastException, and nothing
            // in this method catches it.
            switch (reportType)
            {
                // Report types that no case matches fall through the switch untouched, and
                // PrintObject is left as it was.
                case GlobalEnumerations.ReportTypes.USBCOMM_BARCODE:
                    InitializeUSBCommBarcodePrintDialog((string)reportData, ref PrintObject);
                    break;
                case GlobalEnumerations.ReportTypes.NG_SAMPLE_BARCODE:
                    InitializeSPCIBarcodePrintDialog((string)reportData,ref PrintObject);
                    break;
                case GlobalEnumerations.ReportTypes.PAIRING_BARCODE:
                    InitializePairingBarcodePrintDialog((string)reportData, ref PrintObject);
                    break;
                case GlobalEnumerations.ReportTypes.CRADLE_PAIRING_BARCODE:
                    InitializeCradlePairingBarcodePrintDialog((string)reportData, ref PrintObject);
                    break;
				case GlobalEnumerations.ReportTypes.SPP_MASTER_PAIRING_BARCODE:
                    InitializeSerialProfileMasterPrintDialog((string)reportData, ref PrintObject);
                    break;
                case GlobalEnumerations.ReportTypes.SPP_SLAVE_PAIRING_BARCODE:
                    InitializeSerialProfileSlavePrintDialog((string)reportData, ref PrintObject);
                    break;
                case GlobalEnumerations.ReportTypes.HID_SLAVE_PAIRING_BARCODE:
                    InitializeHIDProfileSlavePrintDialog((string)reportData, ref PrintObject);
                    break;
                case GlobalEnumerations.ReportTypes.REBOOT_SCANNER_BARCODE:
                    InitializeRebootScannerBarcodePrintDialog((string)reportData, ref PrintObject);
                    break;
                // These three mode codes share one initializer. On refresh they split: the service
                // and user mode codes go to a different method that takes a flag.
                case GlobalEnumerations.ReportTypes.ENTER_SERVICE_MODE_CODE:
                case GlobalEnumerations.ReportTypes.SERVICE_MODE_CODE:
                case GlobalEnumerations.ReportTypes.USER_MODE_CODE:
                    InitializeSampleBarcodePrintDialog((string) reportData, ref PrintObject);
                    break;
                case GlobalEnumerations.ReportTypes.RESTORE_DEFAULTS_BARCODE:
                    InitializeDefaultsBarcodePrintDialog((string)reportData, ref PrintObject);
                    break;
                // Unlike its refresh counterpart, the SMS initializer receives reportData.
                case GlobalEnumerations.ReportTypes.SMS_LOADING_INSTRUCTIONS:
                    InitializeSMSLoadingInstructionsPrintDialog((string)reportData, ref PrintObject);
                    break;
                // The checklist report takes no data, so reportData is ignored for this type.
                case GlobalEnumerations.ReportTypes.LGCY_BIOS_FLASH_DRIVE_CHECKLIST:
                    InitializeBiopticFlashDriveChecklistPrintDialog(ref PrintObject);
                    break;
            }
            // The handlers' bool results are discarded, so this method returns true even when the
            // chosen initializer logged an error and returned false.
            return true;
        }


        /// <summary>
        /// Refresh the currently selected barcode type if any print
        /// properties change.
        /// </summary>
        public bool RefreshSingleBarcodeReport(GlobalEnumerations.ReportTypes reportType,
                                               object          reportData,
                                               ref NGPrint     PrintObject)
        {
            // Mirrors InitializeSingleBarcodeReport, but each case calls the Refresh handler,
            // which rebuilds the document from settings the user may have changed in PrintObject.
            switch (reportType)
            {
                case GlobalEnumerations.ReportTypes.USBCOMM_BARCODE:
                    RefreshUSBCommBarcodePrintDialog((string)reportData,ref PrintObject);
                    break;
                case GlobalEnumerations.ReportTypes.NG_SAMPLE_BARCODE:
                    RefreshSPCIBarcodePrintDialog((string)reportData, ref PrintObject);
                    break;
                case GlobalEnumerations.ReportTypes.PAIRING_BARCODE:
                    RefreshPairingBarcodePrintDialog((string)reportData, ref PrintObject);
                    break;
                case GlobalEnumerations.ReportTypes.CRADLE_PAIRING_BARCODE:
                    RefreshCradlePairingBarcodePrintDialog((string)reportData, ref PrintObject);
                    break;
                case GlobalEnumerations.ReportTypes.SPP_MASTER_PAIRING_BARCODE:
                    RefreshSerialProfileMasterPrintDialog((string)reportData, ref PrintObject);
                    break;
                case GlobalEnumerations.ReportTypes.SPP_SLAVE_PAIRING_BARCODE:
                    RefreshSerialProfileSlavePrintDialog((string)reportData, ref PrintObject);
                    break;
                case GlobalEnumerations.ReportTypes.HID_SLAVE_PAIRING_BARCODE:
                    RefreshHIDProfileSlavePrintDialog((string)reportData, ref PrintObject);
                    break;
                case GlobalEnumerations.ReportTypes.RESTORE_DEFAULTS_BARCODE:
                    RefreshDefaultsBarcodePrintDialog((string)reportData, ref PrintObject);
                    break;
                case GlobalEnumerations.ReportTypes.REBOOT_SCANNER_BARCODE:
                    RefreshRebootScannerBarcodePrintDialog((string)reportData, ref PrintObject);
                    break;
                // Only the enter-service-mode code keeps the shared sample-barcode refresh. The
                // other two mode codes go to RefreshModeChangeBarcodePrintDialog with a flag that
                // picks service (true) or user (false).
                case GlobalEnumerations.ReportTypes.ENTER_SERVICE_MODE_CODE:
                    RefreshSampleBarcodePrintDialog((string) reportData, ref PrintObject);
                    break;
                case GlobalEnumerations.ReportTypes.SERVICE_MODE_CODE:
                    RefreshModeChangeBarcodePrintDialog(true, (string) reportData, ref PrintObject);  //use true for service mode code
                    break;
                case GlobalEnumerations.ReportTypes.USER_MODE_CODE:
                    RefreshModeChangeBarcodePrintDialog(false, (string) reportData, ref PrintObject);  //use false for user mode code
                    break;
                // The SMS and checklist refreshes take only PrintObject, so reportData is not used
                // for these types.
                case GlobalEnumerations.ReportTypes.SMS_LOADING_INSTRUCTIONS:
                    RefreshSMSLoadingInstructionsPrintDialog(ref PrintObject);
                    break;
                case GlobalEnumerations.ReportTypes.LGCY_BIOS_FLASH_DRIVE_CHECKLIST:
                    RefreshBiopticFlashDriveChecklistPrintDialog(ref PrintObject);
                    break;
            }
            // As in the initializer, a false result from the chosen handler is not passed on to
            // the caller.
            return true;
        }

		#region SINGLE_BARCODE_DIALOG

        /// <summary>
        /// Regenerates the generic single-barcode document from the scanner's plugin details and
        /// the current PrintObject settings. Returns false after logging if any step throws, for
        /// example when ScannerObj or its Plugin is null.
        /// </summary>
        public bool RefreshSingleBarcodePrintDialog(Scanner ScannerObj, string barcodeData, string caption, ref NGPrint PrintObject)
        {
            try
            {
                // A new summary is built on every refresh, so the print date shows the moment of
                // the latest regeneration.
                NGReporter.SummaryReportInfo ReportSummaryInfo = new NGReporter.SummaryReportInfo();

                // SerialNumber is filled from the plugin's FullName and ConfigFileName from
                // PluginName; the summary fields are loaded from plugin properties, not from a
                // serial number or a file.
                ReportSummaryInfo.ScannerName = ScannerObj.Family;
                ReportSummaryInfo.SerialNumber = ScannerObj.Plugin.FullName;
                
                ReportSummaryInfo.ConfigFileName = ScannerObj.Plugin.PluginName;
                ReportSummaryInfo.FileVersion = ScannerObj.Plugin.Revision;
                // Uses the current culture's default DateTime format. The modify date is the fixed
                // placeholder "-".
                ReportSummaryInfo.FilePrintDate = System.DateTime.Now.ToString();
                ReportSummaryInfo.FileModifyDate = "-";
                ReportSummaryInfo.ScannerBitmap = ScannerObj.Plugin.Picture;

                    // PrintObject keeps margins as hundredths-scaled values, and the report wants
                    // whole numbers. Multiplying by 100 and casting truncates: 0.75 becomes 75,
                    // and 0.759 also becomes 75.
                    SingleBarcodeReportObj.LeftMargin = (int)(PrintObject.LeftMargin * 100);
                    SingleBarcodeReportObj.RightMargin = (int)(PrintObject.RightMargin * 100);
                    SingleBarcodeReportObj.TopMargin = (int)(PrintObject.TopMargin * 100);
                    SingleBarcodeReportObj.BottomMargin = (int)(PrintObject.BottomMargin * 100);
                    // The report encodes orientation as an integer: 1 for landscape, 0 for
                    // portrait.
                    SingleBarcodeReportObj.PageOrientation = (PrintObject.Landscape) 
                                                       ? 1 
                                                       : 0;
                    // The summary is attached before the document is generated, so the header uses
                    // the values just read from ScannerObj.
                    SingleBarcodeReportObj.SetSummaryInfo(ReportSummaryInfo);
                    SingleBarcodeReportObj.PaperSizeIndex = (int) PrintObject.PageSizeListIndex;
                    SingleBarcodeReportObj.IncludeCaptions = PrintObject.BarcodeLayoutCaptions;
            	    // The selected mil-size index is an index into the list that
            	    // InitializeSingleBarcodePrintDialog filled from GetBarcodeFormats, so both
            	    // must come from the same report object.
            	    SingleBarcodeReportObj.SetMilSize(PrintObject.MilSizeListIndex);
                    SingleBarcodeReportObj.BarcodeData = barcodeData;
                    SingleBarcodeReportObj.Caption = caption;
                    // Document is set to null before the new one is assigned, so the old document
                    // is released even if generation throws. In that case Document stays null and
                    // the method returns false.
                    PrintObject.Document = null;
					PrintObject.Document = SingleBarcodeReportObj.GenerateFixedDocumentReport();
            }
            catch (Exception err)
            {
                // The error is logged with its full text, and the caller sees only the false
                // result.
                NGReporter.ReporterUtil.LogError(err.ToString(), err);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Prepares the generic single-barcode report and loads the print options that
        /// RefreshSingleBarcodePrintDialog later reads back: mil-size list, paper list,
        /// orientation, margins and paper index. The ScannerObj, barcodeData and caption arguments
        /// are not read here; they take effect at refresh.
        /// </summary>
        public bool InitializeSingleBarcodePrintDialog(Scanner ScannerObj, string barcodeData,string caption, ref NGPrint PrintObject)
        {
            try
            {
                NGReporter.ResourceInfo ReportResource = new NGReporter.ResourceInfo();
                // The caption flag is copied from the report object before InitSingleBarcodeReport
                // runs, so PrintObject gets the value the report held before this reset.
                PrintObject.BarcodeLayoutCaptions = SingleBarcodeReportObj.IncludeCaptions;
                SingleBarcodeReportObj.InitSingleBarcodeReport();
                // Resources are loaded using the USBCOMM_BARCODE report type. The title entries
                // that follow then replace slots 1 through 10 with the single-barcode titles from
                // the application settings.
                SingleBarcodeReportObj.LoadReportResources(GlobalEnumerations.ReportTypes.USBCOMM_BARCODE, ref ReportResource);

                // Slot 0 of the title array is not set here, so it keeps whatever
                // LoadReportResources put there.
                ReportResource.title[1] = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/single-barcode-report/title1");
                ReportResource.title[2] = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/single-barcode-report/title2");
                ReportResource.title[3] = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/single-barcode-report/title3");
                ReportResource.title[4] = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/single-barcode-report/title4");
                ReportResource.title[5] = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/single-barcode-report/title5");
                ReportResource.title[6] = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/single-barcode-report/title6");
                ReportResource.title[7] = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/single-barcode-report/title7");
                ReportResource.title[8] = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/single-barcode-report/title8");
                ReportResource.title[9] = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/single-barcode-report/title9");
                ReportResource.title[10] = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/single-barcode-report/title10");

                // The hyperlink and logo are shared report resources, not specific to the
                // single-barcode report.
                ReportResource.Hyperlink = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/hyperlink");
                ReportResource.LogoBitmap = NGVendor.VendorInfo.GetImage("PrintLogo");

                SingleBarcodeReportObj.SetResourceInfo(ReportResource);
                
                NGReporter.BarcodeGenerator BarcodeGenObj = new NGReporter.BarcodeGenerator();
                // The formats dictionary is read by string keys "0", "1", … up to Count-1. Keys
                // that are not consecutive integers starting at 0 cause a KeyNotFoundException,
                // which the catch turns into a false result.
                Dictionary<string, object> BarcodeFormats = SingleBarcodeReportObj.GetBarcodeFormats();

                // Each format value must be a milSizeInfo, or the cast throws. Only its
                // description is added to the list shown to the user, so the list position doubles
                // as the index later passed to SetMilSize.
                for (int i = 0; i < BarcodeFormats.Count; i++)
                {
                    PrintObject.MilSizeList.Add(((NGReporter.milSizeInfo)BarcodeFormats[i.ToString()]).desc);
                }
                // Index 0 is the entry stored under key "0", which the existing comment describes
                // as the barcode-format size.
                PrintObject.MilSizeListIndex = 0;   // default to Barcode Format Size

				// Paper names are appended in the dictionary's enumeration order, and
				// PageSizeListIndex set below counts into that order.
				Dictionary<string, NGReporter.PaperType> PaperSizeList = SingleBarcodeReportObj.GetPaperSizeList();
                
                foreach(KeyValuePair<string, NGReporter.PaperType> kvp in PaperSizeList)
                {
                    PrintObject.PageSizeList.Add(kvp.Value.PaperName);
                }

                //	Landscape Override
                int LandscapeState = 0;

                // Only a stored value that parses to exactly 1 selects landscape. A missing,
                // unparsable or other numeric preference leaves TryParse's result at 0 or another
                // value, which gives portrait.
                int.TryParse(GetManager().Resources.PreferenceGet("100105"), out LandscapeState);

                if (LandscapeState == 1)
                {
                    PrintObject.Landscape = true;
                }
                else
                {
                    PrintObject.Landscape = false;
                }
                double LeftMargin   = 100.0;
                double RightMargin  = 100.0;
                double BottomMargin = 100.0;
                double TopMargin    = 100.0;

                // int and double TryParse write 0 to the out variable when parsing fails, so the
                // 100.0 initial values never survive. An unparsable margin preference gives a 0
                // margin. A stored "75" becomes 0.75 here and returns to 75 when Refresh
                // multiplies by 100.
                double.TryParse(GetManager().Resources.PreferenceGet("100103"), out LeftMargin);
                PrintObject.LeftMargin = LeftMargin / 100;
                double.TryParse(GetManager().Resources.PreferenceGet("100104"), out RightMargin);
                PrintObject.RightMargin = RightMargin / 100;
                double.TryParse(GetManager().Resources.PreferenceGet("100101"), out TopMargin);
                PrintObject.TopMargin = TopMargin / 100;
                double.TryParse(GetManager().Resources.PreferenceGet("100102"), out BottomMargin);
                PrintObject.BottomMargin = BottomMargin / 100;

                // The paper-size preference must fit a byte. Values such as "300", "-1" or text
                // fail to parse and select index 0, the first paper in the list.
                byte PageSizeListIndex = 0;

                // The index is not checked against the length of PageSizeList, so a stored value
                // past the end is passed through unchanged.
                byte.TryParse(GetManager().Resources.PreferenceGet("100100"), out PageSizeListIndex);

                PrintObject.PageSizeListIndex = PageSizeListIndex;
            }
            catch (Exception err)
            {
                NGReporter.ReporterUtil.LogError(err.ToString(), err);
                return false;
            }
            return true;
        }

        #endregion

        #region BARCODE_IMAGE_DIALOG
        /// <summary>
        /// Rebuilds a document that prints a ready-made bitmap instead of encoding barcode text. It
        /// sets no summary info and no mil size, so those stay as InitializeBarcodeImagePrintDialog
        /// or an earlier refresh left them on the shared SingleBarcodeReportObj.
        /// </summary>
        public bool RefreshBarcodeImagePrintDialog(ref NGPrint PrintObject, BitmapSource barcodeImageData)
        {
            try
            {
                SingleBarcodeReportObj.LeftMargin = (int)(PrintObject.LeftMargin * 100);
                SingleBarcodeReportObj.RightMargin = (int)(PrintObject.RightMargin * 100);
                SingleBarcodeReportObj.TopMargin = (int)(PrintObject.TopMargin * 100);
                SingleBarcodeReportObj.BottomMargin = (int)(PrintObject.BottomMargin * 100);

                SingleBarcodeReportObj.PageOrientation = (PrintObject.Landscape)
                                                   ? 1
                                                   : 0;
                SingleBarcodeReportObj.PaperSizeIndex = (int)PrintObject.PageSizeListIndex;
                SingleBarcodeReportObj.IncludeCaptions = PrintObject.BarcodeLayoutCaptions;
                // Selecting the image barcode type tells the report to use BarcodeImage rather
                // than BarcodeData. Both are set before generation, so the image is in place when
                // the document is built.
                SingleBarcodeReportObj.BarcodeTypeSelection = NGReporter.BarcodeTypes.CBI_BARCODE_GIF;
                SingleBarcodeReportObj.BarcodeImage = barcodeImageData;
                // As in the other refreshes, Document is cleared first and stays null if
                // generation throws.
                PrintObject.Document = null;
                PrintObject.Document = SingleBarcodeReportObj.GenerateFixedDocumentReport();

            }
            catch (Exception err)
            {
                NGReporter.ReporterUtil.LogError(err.ToString(), err);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sets up SingleBarcodeReportObj for printing a bitmap. No mil-size list is built, because
        /// the image already has a fixed size, and no LoadReportResources call is made, so the
        /// resource info carries only the logo. The barcodeImageData argument is not read here;
        /// RefreshBarcodeImagePrintDialog supplies it.
        /// </summary>
        public bool InitializeBarcodeImagePrintDialog(ref NGPrint PrintObject, BitmapSource barcodeImageData)
        {
            try
            {
                // Here the reset happens before the caption flag is read, which is the reverse of
                // InitializeSingleBarcodePrintDialog, so PrintObject receives the value
                // InitSingleBarcodeReport leaves.
                SingleBarcodeReportObj.InitSingleBarcodeReport();

                NGReporter.ResourceInfo ReportResource = new NGReporter.ResourceInfo();
                // A fresh ResourceInfo is created but gets only a logo below. Titles and hyperlink
                // keep the defaults that ResourceInfo's constructor gives.
                PrintObject.BarcodeLayoutCaptions = SingleBarcodeReportObj.IncludeCaptions;

                // The paper list is appended to, as in the other initializers. The preference
                // index read below counts into it.
                Dictionary<string, NGReporter.PaperType> PaperSizeList = SingleBarcodeReportObj.GetPaperSizeList();

                foreach (KeyValuePair<string, NGReporter.PaperType> kvp in PaperSizeList)
                {
                    PrintObject.PageSizeList.Add(kvp.Value.PaperName);
                }

                //	Landscape Override
                int LandscapeState = 0;


                // Reads the same landscape, margin and paper-size preference keys as the other
                // initializers, so every report type starts with the same page layout.
                int.TryParse(GetManager().Resources.PreferenceGet("100105"), out LandscapeState);

                if (LandscapeState == 1)
                {
                    PrintObject.Landscape = true;
                }
                else
                {
                    PrintObject.Landscape = false;
                }
                // These initial values are replaced by TryParse, and become 0 when a preference
                // does not parse.
                double LeftMargin = 100.0;
                double RightMargin = 100.0;
                double BottomMargin = 100.0;
                double TopMargin = 100.0;

                double.TryParse(GetManager().Resources.PreferenceGet("100103"), out LeftMargin);
                PrintObject.LeftMargin = LeftMargin / 100;
                double.TryParse(GetManager().Resources.PreferenceGet("100104"), out RightMargin);
                PrintObject.RightMargin = RightMargin / 100;
                double.TryParse(GetManager().Resources.PreferenceGet("100101"), out TopMargin);
                PrintObject.TopMargin = TopMargin / 100;
                double.TryParse(GetManager().Resources.PreferenceGet("100102"), out BottomMargin);
                PrintObject.BottomMargin = BottomMargin / 100;

                // Same byte-range rule as the other initializers: anything outside 0–255, or not a
                // number, selects paper index 0.
                byte PageSizeListIndex = 0;

                byte.TryParse(GetManager().Resources.PreferenceGet("100100"), out PageSizeListIndex);

                PrintObject.PageSizeListIndex = PageSizeListIndex;

                // The resource info must be complete before SetResourceInfo, since the report
                // receives it as one object.
                ReportResource.LogoBitmap = NGVendor.VendorInfo.GetImage("PrintLogo");

                SingleBarcodeReportObj.SetResourceInfo(ReportResource);
                // The caption comes from a fixed setting here, while the generic single-barcode
                // report takes it as a parameter at refresh time.
                string Caption = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/single-barcode-report/barcode-caption");
                SingleBarcodeReportObj.Caption = Caption;
            }
            catch (Exception err)
            {
                NGReporter.ReporterUtil.LogError(err.ToString(), err);
                return false;
            }
            return true;
        }
        #endregion

        #region PAIRING BARCODE DIALOG

        /// <summary>
        /// Regenerates the host pairing barcode document from PrintObject and the barcodeData
        /// argument. RefreshSingleBarcodeReport passes its reportData through as that argument.
        /// </summary>
        public bool RefreshPairingBarcodePrintDialog(string barcodeData, ref NGPrint PrintObject)
        {
            try
            {
                PairingHostBarcodeReportObj.LeftMargin = (int)(PrintObject.LeftMargin * 100);
                PairingHostBarcodeReportObj.RightMargin = (int)(PrintObject.RightMargin * 100);
                PairingHostBarcodeReportObj.TopMargin = (int)(PrintObject.TopMargin * 100);
                PairingHostBarcodeReportObj.BottomMargin = (int)(PrintObject.BottomMargin * 100);
                PairingHostBarcodeReportObj.PageOrientation = (PrintObject.Landscape)
                                                   ? 1
                                                   : 0;
                // PageSizeListIndex is a byte in PrintObject and is widened to int for the report.
                PairingHostBarcodeReportObj.PaperSizeIndex = (int)PrintObject.PageSizeListIndex;

                PairingHostBarcodeReportObj.IncludeCaptions = PrintObject.BarcodeLayoutCaptions;
            	GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/pairing-barcode-report-host/pairing-barcode-prefix");
                // The caption is looked up on the report object by a path relative to the reporter
                // settings, unlike the absolute paths used with GetSettingNode.
                string Caption = PairingHostBarcodeReportObj.GetReportResource("pairing-barcode-report-host/pairing-barcode-caption");
            	PairingHostBarcodeReportObj.BarcodeData = barcodeData;
            	// The barcode type is set again on every refresh, so the document is encoded as a
            	// pairing barcode whatever type the report object held before.
            	PairingHostBarcodeReportObj.BarcodeTypeSelection = NGReporter.BarcodeTypes.PAIRING_BARCODE;
            	PairingHostBarcodeReportObj.Caption = Caption;
            	// SetMilSize is called after the data, type and caption are set, and before the
            	// document is generated.
            	PairingHostBarcodeReportObj.SetMilSize(PrintObject.MilSizeListIndex);
                PrintObject.Document = null;
                // As elsewhere, the previous document is dropped first and stays null if
                // generation fails.
                PrintObject.Document = PairingHostBarcodeReportObj.GenerateFixedDocumentReport();

            }
            catch (Exception err)
            {
                NGReporter.ReporterUtil.LogError(err.ToString(), err);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Prepares PairingHostBarcodeReportObj and records this report as the current
        /// single-barcode type. The pairing data comes from application settings, not from the
        /// caller.
        /// </summary>
        public bool InitializePairingBarcodePrintDialog(string barcodeData, ref NGPrint PrintObject)
        {
            try
            {
                // SingleBarcodeReportType is a field shared by the cradle initializer too, so it
                // holds whichever pairing type was initialized last.
                SingleBarcodeReportType =  NGReporter.BarcodeTypes.PAIRING_BARCODE;

                PairingHostBarcodeReportObj.InitSingleBarcodeReport();

                NGReporter.ResourceInfo ReportResource = new NGReporter.ResourceInfo();
                // Resources are loaded for PAIRING_BARCODE, then the shared hyperlink and logo are
                // added before SetResourceInfo hands them to the report.
                PairingHostBarcodeReportObj.LoadReportResources(GlobalEnumerations.ReportTypes.PAIRING_BARCODE, ref ReportResource);

                ReportResource.Hyperlink = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/hyperlink");
                ReportResource.LogoBitmap = NGVendor.VendorInfo.GetImage("PrintLogo");

                PairingHostBarcodeReportObj.SetResourceInfo(ReportResource);

                PrintObject.BarcodeLayoutCaptions = PairingHostBarcodeReportObj.IncludeCaptions;
                NGReporter.BarcodeGenerator BarcodeGenObj = new NGReporter.BarcodeGenerator();
                // The barcodeData parameter is replaced by the configured pairing data. Because it
                // is passed by value, the caller gets the value back only through
                // PrintObject.PairingBarcode.
                barcodeData = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/pairing-barcode-report-host/pairing-barcode-data");
                PrintObject.PairingBarcode = barcodeData;
                // Same key rule as the single-barcode initializer: format keys must run "0" to
                // Count-1, and each value must be a milSizeInfo.
                Dictionary<string, object> BarcodeFormats = PairingHostBarcodeReportObj.GetBarcodeFormats();

                for (int i = 0; i < BarcodeFormats.Count; i++)
                {
                    PrintObject.MilSizeList.Add(((NGReporter.milSizeInfo)BarcodeFormats[i.ToString()]).desc);
                }
                PrintObject.MilSizeListIndex = 0;   // default to Barcode Format Size


                // Paper names come from the host pairing report object, so the paper index applies
                // to this object's list.
                Dictionary<string, NGReporter.PaperType> PaperSizeList = PairingHostBarcodeReportObj.GetPaperSizeList();

                foreach (KeyValuePair<string, NGReporter.PaperType> kvp in PaperSizeList)
                {
                    PrintObject.PageSizeList.Add(kvp.Value.PaperName);
                }

                //	Landscape Override
                int LandscapeState = 0;


                // Landscape again needs the preference to parse to exactly 1; anything else gives
                // portrait.
                int.TryParse(GetManager().Resources.PreferenceGet("100105"), out LandscapeState);

                if (LandscapeState == 1)
                {
                    PrintObject.Landscape = true;
                }
                else
                {
                    PrintObject.Landscape = false;
                }
                // Each margin is divided by 100 for PrintObject, and the refresh scales it back up
                // to an int. A failed parse leaves 0, not 100.
                double LeftMargin = 100.0;
                double RightMargin = 100.0;
                double BottomMargin = 100.0;
                double TopMargin = 100.0;

                double.TryParse(GetManager().Resources.PreferenceGet("100103"), out LeftMargin);
                PrintObject.LeftMargin = LeftMargin / 100;
                double.TryParse(GetManager().Resources.PreferenceGet("100104"), out RightMargin);
                PrintObject.RightMargin = RightMargin / 100;
                double.TryParse(GetManager().Resources.PreferenceGet("100101"), out TopMargin);
                PrintObject.TopMargin = TopMargin / 100;
                double.TryParse(GetManager().Resources.PreferenceGet("100102"), out BottomMargin);
                PrintObject.BottomMargin = BottomMargin / 100;

                byte PageSizeListIndex = 0;

                // A value that does not fit a byte falls back to index 0.
                byte.TryParse(GetManager().Resources.PreferenceGet("100100"), out PageSizeListIndex);

                PrintObject.PageSizeListIndex = PageSizeListIndex;

            }
            catch (Exception err)
            {
                NGReporter.ReporterUtil.LogError(err.ToString(), err);
                return false;
            }
            return true;
        }

        #endregion

        #region CRADLE PAIRING BARCODE DIALOG

        /// <summary>
        /// Same steps as RefreshPairingBarcodePrintDialog, but applied to
        /// PairingCradleBarcodeReportObj with the cradle caption and barcode type.
        /// </summary>
        public bool RefreshCradlePairingBarcodePrintDialog(string barcodeData, ref NGPrint PrintObject)
        {
            try
            {
                PairingCradleBarcodeReportObj.LeftMargin = (int)(PrintObject.LeftMargin * 100);
                PairingCradleBarcodeReportObj.RightMargin = (int)(PrintObject.RightMargin * 100);
                PairingCradleBarcodeReportObj.TopMargin = (int)(PrintObject.TopMargin * 100);
                PairingCradleBarcodeReportObj.BottomMargin = (int)(PrintObject.BottomMargin * 100);
               
                PairingCradleBarcodeReportObj.PageOrientation = (PrintObject.Landscape)
                                                   ? 1
                                                   : 0;
                PairingCradleBarcodeReportObj.PaperSizeIndex = (int)PrintObject.PageSizeListIndex;

                PairingCradleBarcodeReportObj.IncludeCaptions = PrintObject.BarcodeLayoutCaptions;
            	GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/pairing-barcode-report-cradle/pairing-barcode-prefix");
                // The caption path is under the cradle pairing section, so the host and cradle
                // reports can show different captions.
                string Caption = PairingCradleBarcodeReportObj.GetReportResource("pairing-barcode-report-cradle/pairing-barcode-caption");
            	PairingCradleBarcodeReportObj.BarcodeData = barcodeData;
            	// Sets the cradle pairing type on every refresh, matching the type recorded by the
            	// cradle initializer.
            	PairingCradleBarcodeReportObj.BarcodeTypeSelection = NGReporter.BarcodeTypes.CRADLE_PAIRING_BARCODE;
            	PairingCradleBarcodeReportObj.Caption = Caption;
            	PairingCradleBarcodeReportObj.SetMilSize(PrintObject.MilSizeListIndex);
                PrintObject.Document = null;
                // The new document replaces the old one only after generation succeeds; on an
                // exception Document remains null.
                PrintObject.Document = PairingCradleBarcodeReportObj.GenerateFixedDocumentReport();

            }
            catch (Exception err)
            {
                NGReporter.ReporterUtil.LogError(err.ToString(), err);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Mirrors InitializePairingBarcodePrintDialog for the cradle report object and the cradle
        /// settings section.
        /// </summary>
        public bool InitializeCradlePairingBarcodePrintDialog(string barcodeData, ref NGPrint PrintObject)
        {
            try
            {
                // Overwrites the shared SingleBarcodeReportType, so after this call it names the
                // cradle pairing barcode even if host pairing was set up earlier.
                SingleBarcodeReportType = NGReporter.BarcodeTypes.CRADLE_PAIRING_BARCODE;

                PairingCradleBarcodeReportObj.InitSingleBarcodeReport();

                NGReporter.ResourceInfo ReportResource = new NGReporter.ResourceInfo();
                // Resources are loaded for CRADLE_PAIRING_BARCODE before the hyperlink and logo
                // are added, and all are applied together by SetResourceInfo.
                PairingCradleBarcodeReportObj.LoadReportResources(GlobalEnumerations.ReportTypes.CRADLE_PAIRING_BARCODE, ref ReportResource);

                ReportResource.Hyperlink = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/hyperlink");
                ReportResource.LogoBitmap = NGVendor.VendorInfo.GetImage("PrintLogo");

                PairingCradleBarcodeReportObj.SetResourceInfo(ReportResource);

                PrintObject.BarcodeLayoutCaptions = PairingCradleBarcodeReportObj.IncludeCaptions;

                // The caller's barcodeData is replaced by the cradle pairing data from settings,
                // and that value is exposed through PrintObject.PairingBarcode.
                barcodeData = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/pairing-barcode-report-cradle/pairing-barcode-data");
                PrintObject.PairingBarcode = barcodeData;
                NGReporter.BarcodeGenerator BarcodeGenObj = new NGReporter.BarcodeGenerator();
                // The mil-size list built from these formats determines which index SetMilSize
                // receives when the cradle report is refreshed.
                Dictionary<string, object> BarcodeFormats = PairingCradleBarcodeReportObj.GetBarcodeFormats();

                for (int i = 0; i < BarcodeFormats.Count; i++)
                {
                    PrintObject.MilSizeList.Add(((NGReporter.milSizeInfo)BarcodeFormats[i.ToString()]).desc);
                }
                PrintObject.MilSizeListIndex = 0;   // default to Barcode Format Size

				Dictionary<string, NGReporter.PaperType> PaperSizeList = PairingCradleBarcodeReportObj.GetPaperSizeList();

                foreach (KeyValuePair<string, NGReporter.PaperType> kvp in PaperSizeList)
                {
                    PrintObject.PageSizeList.Add(kvp.Value.PaperName);
                }

                //	Landscape Override
                int LandscapeState = 0;


                // Uses the same landscape preference as every other initializer in the class.
                int.TryParse(GetManager().Resources.PreferenceGet("100105"), out LandscapeState);

                if (LandscapeState == 1)
                {
                    PrintObject.Landscape = true;
                }
                else
                {
                    PrintObject.Landscape = false;
                }
                double LeftMargin = 100.0;
                double RightMargin = 100.0;
                double BottomMargin = 100.0;
                double TopMargin = 100.0;

                // Margins are stored in PrintObject as the preference value divided by 100. An
                // unparsable preference gives a 0 margin.
                double.TryParse(GetManager().Resources.PreferenceGet("100103"), out LeftMargin);
                PrintObject.LeftMargin = LeftMargin / 100;
                double.TryParse(GetManager().Resources.PreferenceGet("100104"), out RightMargin);
                PrintObject.RightMargin = RightMargin / 100;
                double.TryParse(GetManager().Resources.PreferenceGet("100101"), out TopMargin);
                PrintObject.TopMargin = TopMargin / 100;
                double.TryParse(GetManager().Resources.PreferenceGet("100102"), out BottomMargin);
                PrintObject.BottomMargin = BottomMargin / 100;

                byte PageSizeListIndex = 0;

                // A paper-size preference outside the byte range, or not numeric, falls back to
                // index 0.
                byte.TryParse(GetManager().Resources.PreferenceGet("100100"), out PageSizeListIndex);

                PrintObject.PageSizeListIndex = PageSizeListIndex;

            }
            catch (Exception err)
            {
                // Failures during setup are logged and reported as false, and PrintObject may
                // already be partly filled.
                NGReporter.ReporterUtil.LogError(err.ToString(), err);
                return false;
            }

            return true;
        }

		/// <summary>
		/// Regenerates the serial-profile master pairing document on
		/// PairingSPPMasterBarcodeReportObj. Besides the main caption, it sets a second caption for
		/// the Bluetooth profile.
		/// </summary>
		public bool RefreshSerialProfileMasterPrintDialog(string barcodeData, ref NGPrint PrintObject)
		{
			try
			{
				PairingSPPMasterBarcodeReportObj.LeftMargin = (int) (PrintObject.LeftMargin*100);
				PairingSPPMasterBarcodeReportObj.RightMargin = (int)(PrintObject.RightMargin*100);
				PairingSPPMasterBarcodeReportObj.TopMargin = (int) (PrintObject.TopMargin*100);
				PairingSPPMasterBarcodeReportObj.BottomMargin = (int)(PrintObject.BottomMargin*100);

				PairingSPPMasterBarcodeReportObj.PageOrientation = (PrintObject.Landscape)
				                                                   	? 1
				                                                   	: 0;
				PairingSPPMasterBarcodeReportObj.PaperSizeIndex = (int) PrintObject.PageSizeListIndex;

				PairingSPPMasterBarcodeReportObj.IncludeCaptions = PrintObject.BarcodeLayoutCaptions;
				GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/pairing-barcode-report-cradle/pairing-barcode-prefix");
				// Both captions come from the spp-master resource section and are read fresh on
				// each refresh.
				string Caption = PairingSPPMasterBarcodeReportObj.GetReportResource(
					"pairing-barcode-report-spp-master/pairing-barcode-caption");
				// The profile caption is looked up separately because the report holds it in its
				// own BluetoothProfileCaption property.
				string BluetoothProfileCaption = PairingSPPMasterBarcodeReportObj.GetReportResource(
					"pairing-barcode-report-spp-master/pairing-barcode-profile-caption");
				PairingSPPMasterBarcodeReportObj.BarcodeData = barcodeData;
				PairingSPPMasterBarcodeReportObj.BarcodeTypeSelection = NGReporter.BarcodeTypes.SPP_MASTER_PAIRING_BARCODE;
				PairingSPPMasterBarcodeReportObj.Caption = Caption;
				// Both captions and the mil size are applied before generation, so the new
				// document includes them.
				PairingSPPMasterBarcodeReportObj.BluetoothProfileCaption = BluetoothProfileCaption;
				PairingSPPMasterBarcodeReportObj.SetMilSize(PrintObject.MilSizeListIndex);
				PrintObject.Document = null;
				// Document is cleared, then replaced with the newly generated report. If
				// generation throws, it stays null and the method returns false.
				PrintObject.Document = PairingSPPMasterBarcodeReportObj.GenerateFixedDocumentReport();
			}
			catch (Exception err)
			{
				// Matches the other workers: the error is logged and the caller receives false
				// instead of an exception.
				NGReporter.ReporterUtil.LogError(err.ToString(), err);
				return false;
			}
			return true;
		}
        #endregion
        #endregion
    }
}
