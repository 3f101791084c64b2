/*
 * Implements the scanner-data-provider methods behind the barcode label print dialogs. Each
 * pairing profile has an Initialize/Refresh pair, and two methods build fixed reports only. An
 * Initialize method prepares one profile's report object with its resources, logo and hyperlink,
 * and records that report's barcode type in the shared SingleBarcodeReportType. It then fills the
 * print object's choice lists and defaults from stored preferences. The matching Refresh method
 * copies the user's current choices from the print object back into the same report object and
 * asks it for a fixed document to display. Every method catches any exception, logs it and returns
 * false, so a failed call can leave the print object partly filled.
 */
using System;
using System.Collections.Generic;
using NGReporter;
using NGVendor;

namespace DorriLia
{
    public partial class ApplicationManager : NGSolutionGlobals.IScannerDataProvider
    {
		#region IScannerDataProvider interface methods
		/// <summary>
		/// Initialize a print dialog window with specified initial data, for printing a barcode label to be paired with a 
		/// connection device - in Serial (SPP) profile on a Master Device (e.g. barcode scanner).
		/// </summary>
		/// <param name="barcodeData"> The barcode data used to generate Barcode on print label. </param>
		/// <param name="PrintObject"> The NGPrint object to be used with print dialog.</param>
		/// <returns> Returns True on success,
		/// or False when unabler to generate report on NGPrint object and print document.</returns>
		public bool InitializeSerialProfileMasterPrintDialog(string barcodeData, ref NGSolutionGlobals.NGPrint PrintObject)
		{
			// Order matters here: the report object is prepared and given its resources first, and
			// only then read for captions, barcode formats and paper sizes. The preference-driven
			// page settings come last.
			try
			{
				// Shared state: each Initialize method overwrites this field with its own report's
				// barcode type, so the most recent Initialize call decides its value. This profile
				// uses QR20.
				SingleBarcodeReportType = NGReporter.BarcodeTypes.QR20;

				// Prepares the report object before resources are loaded into it. Every later step
				// in this method, and the matching Refresh, works on this same object.
				PairingSPPMasterBarcodeReportObj.InitSingleBarcodeReport();
				NGReporter.ResourceInfo reportResource = new NGReporter.ResourceInfo();
				// The report type selects which resource set is loaded into reportResource, which
				// is filled through the ref parameter.
				PairingSPPMasterBarcodeReportObj.LoadReportResources(NGSolutionGlobals.GlobalEnumerations.ReportTypes.SPP_MASTER, ref reportResource);
				// The hyperlink and logo are assigned after loading, so they replace any values
				// LoadReportResources placed in these two fields.
				reportResource.Hyperlink = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/hyperlink"); ;
				reportResource.LogoBitmap = VendorInfo.GetImage("PrintLogo");
				// This must follow the two assignments above, or the report would not receive the
				// configured hyperlink and logo.
				PairingSPPMasterBarcodeReportObj.SetResourceInfo(reportResource);

				// The dialog's caption checkbox starts from whatever the report object holds after
				// initialisation.
				PrintObject.BarcodeLayoutCaptions = PairingSPPMasterBarcodeReportObj.IncludeCaptions;
				// The caller's barcodeData argument is replaced here by the configured value under
				// the cradle pairing path. PrintObject.PairingBarcode therefore always holds the
				// configured string, not the argument.
				barcodeData = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/pairing-barcode-report-cradle/pairing-barcode-data");
				PrintObject.PairingBarcode = barcodeData;
				BarcodeGenerator barcodeGenerator = new BarcodeGenerator();
				Dictionary<string, object> barcodeFormats = PairingSPPMasterBarcodeReportObj.GetBarcodeFormats();
				// Formats are looked up by the keys "0" through Count-1 rather than enumerated.
				// With Count 3 the keys read are "0", "1" and "2". A missing key throws
				// KeyNotFoundException and a value of another type throws InvalidCastException,
				// and the catch below turns either into false.
				for (int i = 0; i < barcodeFormats.Count; i++)
				{
					// Entries are added after whatever MilSizeList already holds. Position i in
					// the list corresponds to format key i only when the list started empty.
					PrintObject.MilSizeList.Add((((milSizeInfo)(barcodeFormats[i.ToString()])).desc));
				}
				// Selects the first format. If there were no formats, the index is still 0 against
				// an empty list.
				PrintObject.MilSizeListIndex = 0;

				// Page names are added in the dictionary's enumeration order. The stored page-size
				// index read below is interpreted as a position in this order.
				Dictionary<string, PaperType> paperSizeList = PairingSPPMasterBarcodeReportObj.GetPaperSizeList();
				foreach (KeyValuePair<string, PaperType> paperSize in paperSizeList)
					PrintObject.PageSizeList.Add(paperSize.Value.PaperName);

				int intPrintLandscape = 0;
				// Only a stored value of exactly 1 means landscape. A missing or unparsable
				// preference makes TryParse return 0, and a value such as "2" also falls through
				// to portrait.
				int.TryParse(GetManager().Resources.PreferenceGet("100105"), out intPrintLandscape);
				if (intPrintLandscape == 1)
					PrintObject.Landscape = true;
				else
					PrintObject.Landscape = false;

				// These starting values do not survive a failed parse. TryParse always assigns its
				// out argument and sets it to 0 on failure, so an unreadable preference gives a
				// margin of 0.
				double Left = 100;
				double Right = 100;
				double Bottom = 100;
				double Top = 100;
				// Margins are stored in hundredths and handed to the dialog as fractions. For
				// example, a stored "75" becomes 0.75, and the Refresh methods multiply by 100 to
				// turn it back into 75.
				double.TryParse(GetManager().Resources.PreferenceGet("100103"), out Left);
				PrintObject.LeftMargin = Left / 100;//leftMargin
				double.TryParse(GetManager().Resources.PreferenceGet("100104"), out Right);
				PrintObject.RightMargin = Right / 100;//rightMargin
				// Top and bottom come from their own preference keys, read in the same way as left
				// and right.
				double.TryParse(GetManager().Resources.PreferenceGet("100101"), out Top);
				PrintObject.TopMargin = Top / 100;//topMargin
				double.TryParse(GetManager().Resources.PreferenceGet("100102"), out Bottom);
				PrintObject.BottomMargin = Bottom / 100;//bottomMargin


				byte pageSizeIndex = 0;
				// byte.TryParse yields 0 for anything outside 0 to 255 or non-numeric, so "300" or
				// "-1" selects the first page size. No check against PageSizeList's length happens
				// here.
				byte.TryParse(GetManager().Resources.PreferenceGet("100100"), out pageSizeIndex);
				PrintObject.PageSizeListIndex = pageSizeIndex;
			}
			catch (Exception e)
			{
				// Assignments made to PrintObject before the exception are kept. The caller sees
				// false with a possibly half-filled object.
				ReporterUtil.LogError(e.ToString(), e);
				return false;
			}
			// Reached only when every step above completed without throwing.
			return true;
		}

		/// <summary>
		/// Refreshes a print dialog window with specified data, for printing a barcode label to be paired to a 
		/// connection device - in Serial (SPP) profile, on a Slave Device (e.g. cradle).
		/// </summary>
		/// <param name="barcodeData"> The barcode data used to generate Barcode on print label. </param>
		/// <param name="PrintObject"> Reference to the NGPrint object to be used within print dialog.</param>
		/// <returns>Returns True on Success, or False on Failure.</returns>
		public bool RefreshSerialProfileSlavePrintDialog(string barcodeData, ref NGSolutionGlobals.NGPrint PrintObject)
		{
			// Runs after the dialog's values change. It pushes them into the report object that
			// InitializeSerialProfileSlavePrintDialog prepared, then regenerates the preview
			// document.
			try
			{
				// Converts the dialog's fractional margins back to integer hundredths. The cast
				// truncates toward zero, so any part below one hundredth is dropped.
				PairingSPPSlaveBarcodeReportObj.LeftMargin = (int)(PrintObject.LeftMargin * 100D);
				PairingSPPSlaveBarcodeReportObj.RightMargin = (int)(PrintObject.RightMargin * 100D);
				PairingSPPSlaveBarcodeReportObj.TopMargin = (int)(PrintObject.TopMargin * 100D);
				PairingSPPSlaveBarcodeReportObj.BottomMargin = (int)(PrintObject.BottomMargin * 100D);
				// Uses the same 1 = landscape, 0 = portrait encoding as the stored orientation
				// preference.
				PairingSPPSlaveBarcodeReportObj.PageOrientation = (PrintObject.Landscape) ? 1 : 0;
				// This is the position in PageSizeList, which Initialize built from the report's
				// paper size dictionary.
				PairingSPPSlaveBarcodeReportObj.PaperSizeIndex = (int)PrintObject.PageSizeListIndex;
				PairingSPPSlaveBarcodeReportObj.IncludeCaptions = PrintObject.BarcodeLayoutCaptions;
				string barcodePrefix = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/pairing-barcode-report-cradle/pairing-barcode-prefix");
				// The caption text comes from the report's own resources under the SPP slave key,
				// not from the dialog.
				string barcodeCaption = PairingSPPSlaveBarcodeReportObj.GetReportResource("pairing-barcode-report-spp-slave/pairing-barcode-caption");
				// Unlike the Initialize methods, Refresh uses the caller's barcodeData argument as
				// the encoded data.
				PairingSPPSlaveBarcodeReportObj.BarcodeData = barcodeData;
				PairingSPPSlaveBarcodeReportObj.BarcodeTypeSelection = NGReporter.BarcodeTypes.SPPSlave;
				PairingSPPSlaveBarcodeReportObj.Caption = barcodeCaption;
				// The dialog index is passed as the format number. It lines up with the format
				// keys "0", "1", … that Initialize read.
				PairingSPPSlaveBarcodeReportObj.SetMilSize((uint)PrintObject.MilSizeListIndex);
				// Cleared first, so if generation throws the print object holds no document rather
				// than the previous preview.
				PrintObject.Document = null;
				// Assigned only if generation returns normally.
				PrintObject.Document = PairingSPPSlaveBarcodeReportObj.GenerateFixedDocumentReport();
			}
			catch (Exception e)
			{
				// Settings copied into the report object before the failure stay there.
				ReporterUtil.LogError(e.ToString(), e);
				return false;
			}
			return true;
		}

        /// <summary>
        /// Initialize a print dialog, for printing a barcode label to be paired with a connection device - in Serial (SPP) profile
        /// on a Slave Device (e.g. cradle).
        /// </summary>
        /// <param name="barcodeData"> The barcode data used to generate Barcode on print label. </param>
        /// <param name="PrintObject">  Refereance to the NGPrint object for the dialog use.</param>
        /// <returns> Returns True on success,
        /// or False when unabler to generate report on NGPrint object and print document.</returns>
        public bool InitializeSerialProfileSlavePrintDialog(string barcodeData, ref NGSolutionGlobals.NGPrint PrintObject)
        {
            // Same sequence as InitializeSerialProfileMasterPrintDialog, but against the SPP slave
            // report object and resource set.
            try
            {
                // The SPP slave profile records SPPSlave as the current single-barcode type.
                SingleBarcodeReportType = NGReporter.BarcodeTypes.SPPSlave;

                PairingSPPSlaveBarcodeReportObj.InitSingleBarcodeReport();
                NGReporter.ResourceInfo reportResource = new NGReporter.ResourceInfo();
                // The SPP_SLAVE report type picks this profile's resource set into reportResource.
                PairingSPPSlaveBarcodeReportObj.LoadReportResources(NGSolutionGlobals.GlobalEnumerations.ReportTypes.SPP_SLAVE, ref reportResource);
                reportResource.Hyperlink = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/hyperlink"); ;
                reportResource.LogoBitmap = VendorInfo.GetImage("PrintLogo");
                // This follows the hyperlink and logo assignments so the report receives them.
                PairingSPPSlaveBarcodeReportObj.SetResourceInfo(reportResource);

                PrintObject.BarcodeLayoutCaptions = PairingSPPSlaveBarcodeReportObj.IncludeCaptions;
                // Reads the same cradle pairing setting as the other pairing profiles. The
                // argument's value is discarded.
                barcodeData = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/pairing-barcode-report-cradle/pairing-barcode-data");
                PrintObject.PairingBarcode = barcodeData;

                BarcodeGenerator barcodeGenerator = new BarcodeGenerator();
                Dictionary<string, object> barcodeFormats = PairingSPPSlaveBarcodeReportObj.GetBarcodeFormats();
                // This relies on format keys being the consecutive strings "0" to Count-1. Any gap
                // makes the lookup throw and the method return false.
                for (int i = 0; i < barcodeFormats.Count; i++)
                {
                    PrintObject.MilSizeList.Add((((milSizeInfo)(barcodeFormats[i.ToString()])).desc));
                }
                PrintObject.MilSizeListIndex = 0;

                Dictionary<string, PaperType> paperSizeList = PairingSPPSlaveBarcodeReportObj.GetPaperSizeList();
                // Appended in enumeration order, matching the index that the preference below
                // selects.
                foreach (KeyValuePair<string, PaperType> paperSize in paperSizeList)
                    PrintObject.PageSizeList.Add(paperSize.Value.PaperName);

                int intPrintLandscape = 0;
                // Any value other than 1, including an unreadable one, leaves the dialog in
                // portrait.
                int.TryParse(GetManager().Resources.PreferenceGet("100105"), out intPrintLandscape);
                if (intPrintLandscape == 1)
                    PrintObject.Landscape = true;
                else
                    PrintObject.Landscape = false;

                double Left = 100;
                double Right = 100;
                double Bottom = 100;
                double Top = 100;
                // A failed parse sets the margin variable to 0, not 100. A stored "50" becomes
                // 0.5.
                double.TryParse(GetManager().Resources.PreferenceGet("100103"), out Left);
                PrintObject.LeftMargin = Left / 100;//leftMargin
                double.TryParse(GetManager().Resources.PreferenceGet("100104"), out Right);
                PrintObject.RightMargin = Right / 100;//rightMargin
                double.TryParse(GetManager().Resources.PreferenceGet("100101"), out Top);
                PrintObject.TopMargin = Top / 100;//topMargin
                double.TryParse(GetManager().Resources.PreferenceGet("100102"), out Bottom);
                PrintObject.BottomMargin = Bottom / 100;//bottomMargin


                byte pageSizeIndex = 0;
                // An out-of-range or non-numeric value falls back to index 0.
                byte.TryParse(GetManager().Resources.PreferenceGet("100100"), out pageSizeIndex);
                PrintObject.PageSizeListIndex = pageSizeIndex;
            }
            catch (Exception e)
            {
                // Logged with the full exception text. The caller only receives false.
                ReporterUtil.LogError(e.ToString(), e);
                return false;
            }
            return true;
        }

		/// <summary>
		/// Refreshes the HID master preview using PairingCradleBarcodeReportObj, the object
		/// InitializeHIDProfileMasterPrintDialog prepares. Barcode type HIDSlave is used for this
		/// profile.
		/// </summary>
		public bool RefreshHIDProfileMasterPrintDialog(string barcodeData, ref NGSolutionGlobals.NGPrint PrintObject)
        {
            try
            {
                // Margins go back to whole hundredths, truncated. For example, 0.5 becomes 50.
                PairingCradleBarcodeReportObj.LeftMargin = (int)(PrintObject.LeftMargin * 100D);
                PairingCradleBarcodeReportObj.RightMargin = (int)(PrintObject.RightMargin * 100D);
                PairingCradleBarcodeReportObj.TopMargin = (int)(PrintObject.TopMargin * 100D);
                PairingCradleBarcodeReportObj.BottomMargin = (int)(PrintObject.BottomMargin * 100D);
                PairingCradleBarcodeReportObj.PageOrientation = (PrintObject.Landscape) ? 1 : 0;
                PairingCradleBarcodeReportObj.PaperSizeIndex = (int)PrintObject.PageSizeListIndex;
                PairingCradleBarcodeReportObj.IncludeCaptions = PrintObject.BarcodeLayoutCaptions;
                string barcodePrefix = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/pairing-barcode-report-cradle/pairing-barcode-prefix");
                // The caption is read under the cradle report key, matching the PAIRING_CRADLE
                // resources loaded at initialisation.
                string barcodeCaption = PairingCradleBarcodeReportObj.GetReportResource("pairing-barcode-report-cradle/pairing-barcode-caption");
                // The caller's barcodeData is encoded as given.
                PairingCradleBarcodeReportObj.BarcodeData = barcodeData;
                // HIDSlave is the same type that InitializeHIDProfileMasterPrintDialog stores in
                // SingleBarcodeReportType.
                PairingCradleBarcodeReportObj.BarcodeTypeSelection = NGReporter.BarcodeTypes.HIDSlave;
                PairingCradleBarcodeReportObj.Caption = barcodeCaption;
                PairingCradleBarcodeReportObj.SetMilSize((uint)PrintObject.MilSizeListIndex);
                // Cleared before generation so a failure does not leave the earlier preview
                // attached.
                PrintObject.Document = null;
                PrintObject.Document = PairingCradleBarcodeReportObj.GenerateFixedDocumentReport();
            }
            catch (Exception e)
            {
                ReporterUtil.LogError(e.ToString(), e);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Initialize a print dialog for printing a barcode label to be be paired to a connection device - in Cradle Pairing (HID) profile
        /// on the Master Device (e.g. barcode scanner).
        /// </summary>
        /// <param name="barcodeData">The data used to generate Barcode on print label. </param>
        /// <param name="PrintObject">Reference to the NGPrint object which is to be used for printing.</param>
        /// <returns> Returns False on Failure, where unable to: generate pairing barcode report on NGPrint object</returns>
        public bool InitializeHIDProfileMasterPrintDialog(string barcodeData, ref NGSolutionGlobals.NGPrint PrintObject)
        {
            // Prepares the cradle pairing report for the HID master dialog and fills the print
            // object's lists and defaults.
            try
            {
                // This profile records HIDSlave as the current single-barcode type.
                SingleBarcodeReportType = NGReporter.BarcodeTypes.HIDSlave;

                PairingCradleBarcodeReportObj.InitSingleBarcodeReport();
                NGReporter.ResourceInfo reportResource = new NGReporter.ResourceInfo();
                // Loads the PAIRING_CRADLE resource set. The Refresh counterpart reads its caption
                // from the matching cradle key.
                PairingCradleBarcodeReportObj.LoadReportResources(NGSolutionGlobals.GlobalEnumerations.ReportTypes.PAIRING_CRADLE, ref reportResource);
                reportResource.Hyperlink = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/hyperlink"); ;
                reportResource.LogoBitmap = VendorInfo.GetImage("PrintLogo");
                PairingCradleBarcodeReportObj.SetResourceInfo(reportResource);

                PrintObject.BarcodeLayoutCaptions = PairingCradleBarcodeReportObj.IncludeCaptions;
                // The caller's argument is overwritten by the configured cradle pairing data.
                barcodeData = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/pairing-barcode-report-cradle/pairing-barcode-data");
                PrintObject.PairingBarcode = barcodeData;
                BarcodeGenerator barcodeGenerator = new BarcodeGenerator();
                Dictionary<string, object> barcodeFormats = PairingCradleBarcodeReportObj.GetBarcodeFormats();
                // Key lookup "0" to Count-1. A gap or a non-milSizeInfo value throws and ends in
                // false.
                for (int i = 0; i < barcodeFormats.Count; i++)
                {
                    PrintObject.MilSizeList.Add((((milSizeInfo)(barcodeFormats[i.ToString()])).desc));
                }
                PrintObject.MilSizeListIndex = 0;

                Dictionary<string, PaperType> paperSizeList = PairingCradleBarcodeReportObj.GetPaperSizeList();
                foreach (KeyValuePair<string, PaperType> paperSize in paperSizeList)
                    PrintObject.PageSizeList.Add(paperSize.Value.PaperName);

                int intPrintLandscape = 0;
                // Portrait unless the stored value parses to exactly 1.
                int.TryParse(GetManager().Resources.PreferenceGet("100105"), out intPrintLandscape);
                if (intPrintLandscape == 1)
                    PrintObject.Landscape = true;
                else
                    PrintObject.Landscape = false;

                double Left = 100;
                double Right = 100;
                double Bottom = 100;
                double Top = 100;
                // Stored hundredths divided by 100. A parse failure yields 0 rather than the
                // initial 100.
                double.TryParse(GetManager().Resources.PreferenceGet("100103"), out Left);
                PrintObject.LeftMargin = Left / 100;//leftMargin
                double.TryParse(GetManager().Resources.PreferenceGet("100104"), out Right);
                PrintObject.RightMargin = Right / 100;//rightMargin
                double.TryParse(GetManager().Resources.PreferenceGet("100101"), out Top);
                PrintObject.TopMargin = Top / 100;//topMargin
                double.TryParse(GetManager().Resources.PreferenceGet("100102"), out Bottom);
                PrintObject.BottomMargin = Bottom / 100;//bottomMargin


                byte pageSizeIndex = 0;
                // Falls back to index 0 when the value does not fit a byte.
                byte.TryParse(GetManager().Resources.PreferenceGet("100100"), out pageSizeIndex);
                PrintObject.PageSizeListIndex = pageSizeIndex;
            }
            catch (Exception e)
            {
                ReporterUtil.LogError(e.ToString(), e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Refreshes the HID slave preview from the dialog's current choices, using the object
        /// InitializeHIDProfileSlavePrintDialog prepared.
        /// </summary>
        public bool RefreshHIDProfileSlavePrintDialog(string barcodeData, ref NGSolutionGlobals.NGPrint PrintObject)
        {
            try
            {
                // Margins are truncated to integer hundredths.
                PairingHIDPSlaveBarcodeReportObj.LeftMargin = (int)(PrintObject.LeftMargin * 100D);
                PairingHIDPSlaveBarcodeReportObj.RightMargin = (int)(PrintObject.RightMargin * 100D);
                PairingHIDPSlaveBarcodeReportObj.TopMargin = (int)(PrintObject.TopMargin * 100D);
                PairingHIDPSlaveBarcodeReportObj.BottomMargin = (int)(PrintObject.BottomMargin * 100D);
                PairingHIDPSlaveBarcodeReportObj.PageOrientation = (PrintObject.Landscape) ? 1 : 0;
                PairingHIDPSlaveBarcodeReportObj.PaperSizeIndex = (int)PrintObject.PageSizeListIndex;
                PairingHIDPSlaveBarcodeReportObj.IncludeCaptions = PrintObject.BarcodeLayoutCaptions;
                string barcodePrefix = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/pairing-barcode-report-cradle/pairing-barcode-prefix");
                // The caption comes from the HID slave report key.
                string barcodeCaption = PairingHIDPSlaveBarcodeReportObj.GetReportResource("pairing-barcode-report-hidp-slave/pairing-barcode-caption");
                PairingHIDPSlaveBarcodeReportObj.BarcodeData = barcodeData;
                // HIDPSlave matches the type InitializeHIDProfileSlavePrintDialog records.
                PairingHIDPSlaveBarcodeReportObj.BarcodeTypeSelection = NGReporter.BarcodeTypes.HIDPSlave;
                PairingHIDPSlaveBarcodeReportObj.Caption = barcodeCaption;
                PairingHIDPSlaveBarcodeReportObj.SetMilSize((uint)PrintObject.MilSizeListIndex);
                // Cleared first so a throwing generation leaves no stale document.
                PrintObject.Document = null;
                PrintObject.Document = PairingHIDPSlaveBarcodeReportObj.GenerateFixedDocumentReport();
            }
            catch (Exception e)
            {
                ReporterUtil.LogError(e.ToString(), e);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Initialize a print dialog to be used with UI, for printing a barcode label to be paired with a connection device - in Cradle (HID) profile
        /// on the Slave Device (e.g. Cradle).
        /// </summary>
        /// <param name="barcodeData">The data used to generate Barcode on print label. </param>
        public bool InitializeHIDProfileSlavePrintDialog(string barcodeData, ref NGSolutionGlobals.NGPrint PrintObject)
        {
            // Same preparation sequence, against the HID slave report object.
            try
            {
                // This profile records HIDPSlave as the current single-barcode type.
                SingleBarcodeReportType = NGReporter.BarcodeTypes.HIDPSlave;

                PairingHIDPSlaveBarcodeReportObj.InitSingleBarcodeReport();
                NGReporter.ResourceInfo reportResource = new NGReporter.ResourceInfo();
                // PAIRING_HID_SLAVE selects this profile's resource set.
                PairingHIDPSlaveBarcodeReportObj.LoadReportResources(NGSolutionGlobals.GlobalEnumerations.ReportTypes.PAIRING_HID_SLAVE, ref reportResource);
                reportResource.Hyperlink = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/hyperlink"); ;
                reportResource.LogoBitmap = VendorInfo.GetImage("PrintLogo");
                PairingHIDPSlaveBarcodeReportObj.SetResourceInfo(reportResource);

                PrintObject.BarcodeLayoutCaptions = PairingHIDPSlaveBarcodeReportObj.IncludeCaptions;
                // Uses the same cradle pairing setting as the other pairing profiles.
                barcodeData = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/pairing-barcode-report-cradle/pairing-barcode-data");
                PrintObject.PairingBarcode = barcodeData;
                BarcodeGenerator barcodeGenerator = new BarcodeGenerator();
                Dictionary<string, object> barcodeFormats = PairingHIDPSlaveBarcodeReportObj.GetBarcodeFormats();
                // Format keys must be consecutive strings from "0". Otherwise the method returns
                // false.
                for (int i = 0; i < barcodeFormats.Count; i++)
                {
                    PrintObject.MilSizeList.Add((((milSizeInfo)(barcodeFormats[i.ToString()])).desc));
                }
                PrintObject.MilSizeListIndex = 0;

                Dictionary<string, PaperType> paperSizeList = PairingHIDPSlaveBarcodeReportObj.GetPaperSizeList();
                foreach (KeyValuePair<string, PaperType> paperSize in paperSizeList)
                    PrintObject.PageSizeList.Add(paperSize.Value.PaperName);

                int intPrintLandscape = 0;
                // Anything other than a parsed 1 means portrait.
                int.TryParse(GetManager().Resources.PreferenceGet("100105"), out intPrintLandscape);
                if (intPrintLandscape == 1)
                    PrintObject.Landscape = true;
                else
                    PrintObject.Landscape = false;

                double Left = 100;
                double Right = 100;
                double Bottom = 100;
                double Top = 100;
                // Each margin falls to 0 when its preference cannot be parsed.
                double.TryParse(GetManager().Resources.PreferenceGet("100103"), out Left);
                PrintObject.LeftMargin = Left / 100;//leftMargin
                double.TryParse(GetManager().Resources.PreferenceGet("100104"), out Right);
                PrintObject.RightMargin = Right / 100;//rightMargin
                double.TryParse(GetManager().Resources.PreferenceGet("100101"), out Top);
                PrintObject.TopMargin = Top / 100;//topMargin
                double.TryParse(GetManager().Resources.PreferenceGet("100102"), out Bottom);
                PrintObject.BottomMargin = Bottom / 100;//bottomMargin


                byte pageSizeIndex = 0;
                // Values outside 0 to 255 select the first page size.
                byte.TryParse(GetManager().Resources.PreferenceGet("100100"), out pageSizeIndex);
                PrintObject.PageSizeListIndex = pageSizeIndex;
            }
            catch (Exception e)
            {
                ReporterUtil.LogError(e.ToString(), e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Refreshes the USB communications preview. The report object and barcode type are those
        /// set up by InitializeUSBCommBarcodePrintDialog.
        /// </summary>
        public bool RefreshUSBCommBarcodePrintDialog(string barcodeData, ref NGSolutionGlobals.NGPrint PrintObject)
        {
            try
            {
                // The fractional margins become truncated integer hundredths.
                USBCommBarcodeReportObj.LeftMargin = (int)(PrintObject.LeftMargin * 100D);
                USBCommBarcodeReportObj.RightMargin = (int)(PrintObject.RightMargin * 100D);
                USBCommBarcodeReportObj.TopMargin = (int)(PrintObject.TopMargin * 100D);
                USBCommBarcodeReportObj.BottomMargin = (int)(PrintObject.BottomMargin * 100D);
                USBCommBarcodeReportObj.PageOrientation = (PrintObject.Landscape) ? 1 : 0;
                USBCommBarcodeReportObj.PaperSizeIndex = (int)PrintObject.PageSizeListIndex;
                USBCommBarcodeReportObj.IncludeCaptions = PrintObject.BarcodeLayoutCaptions;
                string configuredBarcodeData = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/single-barcode-report-USB/barcode-data");
                // The caption is read from the USB single-barcode report key.
                string barcodeCaption = USBCommBarcodeReportObj.GetReportResource("single-barcode-report-USB/barcode-caption");
                // The encoded data is the caller's argument.
                USBCommBarcodeReportObj.BarcodeData = barcodeData;
                // COMM_USB matches the type the USB initialiser records.
                USBCommBarcodeReportObj.BarcodeTypeSelection = NGReporter.BarcodeTypes.COMM_USB;
                USBCommBarcodeReportObj.Caption = barcodeCaption;
                USBCommBarcodeReportObj.SetMilSize((uint)PrintObject.MilSizeListIndex);
                // Cleared before regeneration so a failure leaves no old preview.
                PrintObject.Document = null;
                PrintObject.Document = USBCommBarcodeReportObj.GenerateFixedDocumentReport();
            }
            catch (Exception e)
            {
                ReporterUtil.LogError(e.ToString(), e);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Initializes a print dialog with defaults for image and barcode settings, for printing a barcode for units in Communications Mode (USB) pairing profile.
        /// </summary>
        /// <param name="barcodeData"> The data used to generate Barcode on print label. </param>
        public bool InitializeUSBCommBarcodePrintDialog(string barcodeData, ref NGSolutionGlobals.NGPrint PrintObject)
        {
            // Prepares the USB single-barcode report and fills the dialog lists and defaults.
            try
            {
                // The USB profile records COMM_USB as the current single-barcode type.
                SingleBarcodeReportType = NGReporter.BarcodeTypes.COMM_USB;

                USBCommBarcodeReportObj.InitSingleBarcodeReport();
                NGReporter.ResourceInfo reportResource = new NGReporter.ResourceInfo();
                // The COMM_USB report type selects this report's resource set.
                USBCommBarcodeReportObj.LoadReportResources(NGSolutionGlobals.GlobalEnumerations.ReportTypes.COMM_USB, ref reportResource);
                reportResource.Hyperlink = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/hyperlink"); ;
                reportResource.LogoBitmap = VendorInfo.GetImage("PrintLogo");
                USBCommBarcodeReportObj.SetResourceInfo(reportResource);

                PrintObject.BarcodeLayoutCaptions = USBCommBarcodeReportObj.IncludeCaptions;
                // Unlike the pairing profiles, this reads its own USB setting path. The argument
                // is replaced by that value.
                barcodeData = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/single-barcode-report-USB/barcode-data");
                PrintObject.PairingBarcode = barcodeData;
                BarcodeGenerator barcodeGenerator = new BarcodeGenerator();
                Dictionary<string, object> barcodeFormats = USBCommBarcodeReportObj.GetBarcodeFormats();
                // Expects format keys "0" to Count-1. Any gap throws and the method returns false.
                for (int i = 0; i < barcodeFormats.Count; i++)
                {
                    PrintObject.MilSizeList.Add((((milSizeInfo)(barcodeFormats[i.ToString()])).desc));
                }
                PrintObject.MilSizeListIndex = 0;

                Dictionary<string, PaperType> paperSizeList = USBCommBarcodeReportObj.GetPaperSizeList();
                foreach (KeyValuePair<string, PaperType> paperSize in paperSizeList)
                    PrintObject.PageSizeList.Add(paperSize.Value.PaperName);

                int intPrintLandscape = 0;
                // Portrait unless the preference parses to 1.
                int.TryParse(GetManager().Resources.PreferenceGet("100105"), out intPrintLandscape);
                if (intPrintLandscape == 1)
                    PrintObject.Landscape = true;
                else
                    PrintObject.Landscape = false;

                double Left = 100;
                double Right = 100;
                double Bottom = 100;
                double Top = 100;
                // A failed parse gives a margin of 0. A stored "25" becomes 0.25.
                double.TryParse(GetManager().Resources.PreferenceGet("100103"), out Left);
                PrintObject.LeftMargin = Left / 100;//leftMargin
                double.TryParse(GetManager().Resources.PreferenceGet("100104"), out Right);
                PrintObject.RightMargin = Right / 100;//rightMargin
                double.TryParse(GetManager().Resources.PreferenceGet("100101"), out Top);
                PrintObject.TopMargin = Top / 100;//topMargin
                double.TryParse(GetManager().Resources.PreferenceGet("100102"), out Bottom);
                PrintObject.BottomMargin = Bottom / 100;//bottomMargin


                byte pageSizeIndex = 0;
                // A value outside the byte range falls back to 0.
                byte.TryParse(GetManager().Resources.PreferenceGet("100100"), out pageSizeIndex);
                PrintObject.PageSizeListIndex = pageSizeIndex;
            }
            catch (Exception e)
            {
                ReporterUtil.LogError(e.ToString(), e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Refreshes the SPCI preview from the dialog's current choices, using the object
        /// InitializeSPCIBarcodePrintDialog prepared.
        /// </summary>
        public bool RefreshSPCIBarcodePrintDialog(string barcodeData, ref NGSolutionGlobals.NGPrint PrintObject)
        {
            try
            {
                // Margins are truncated back to integer hundredths.
                SPCIBarcodeReportObj.LeftMargin = (int)(PrintObject.LeftMargin * 100D);
                SPCIBarcodeReportObj.RightMargin = (int)(PrintObject.RightMargin * 100D);
                SPCIBarcodeReportObj.TopMargin = (int)(PrintObject.TopMargin * 100D);
                SPCIBarcodeReportObj.BottomMargin = (int)(PrintObject.BottomMargin * 100D);
                SPCIBarcodeReportObj.PageOrientation = (PrintObject.Landscape) ? 1 : 0;
                SPCIBarcodeReportObj.PaperSizeIndex = (int)PrintObject.PageSizeListIndex;
                SPCIBarcodeReportObj.IncludeCaptions = PrintObject.BarcodeLayoutCaptions;
                string configuredBarcodeData = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/single-barcode-report-SPCI/barcode-data");
                // The caption is read from the SPCI single-barcode report key.
                string barcodeCaption = SPCIBarcodeReportObj.GetReportResource("single-barcode-report-SPCI/barcode-caption");
                SPCIBarcodeReportObj.BarcodeData = barcodeData;
                // APP is the barcode type the SPCI initialiser also records.
                SPCIBarcodeReportObj.BarcodeTypeSelection = NGReporter.BarcodeTypes.APP;
                SPCIBarcodeReportObj.Caption = barcodeCaption;
                SPCIBarcodeReportObj.SetMilSize((uint)PrintObject.MilSizeListIndex);
                // Cleared first so a failing generation leaves no stale preview.
                PrintObject.Document = null;
                PrintObject.Document = SPCIBarcodeReportObj.GenerateFixedDocumentReport();
            }
            catch (Exception e)
            {
                ReporterUtil.LogError(e.ToString(), e);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Initializes a print dialog with defaults for image and barcode settings, for printing a barcode for units in Service Pack Mode (Serial Cradle) pairing profile.
        /// </summary>
        /// <param name="barcodeData"> The data used to generate Barcode on print label. </param>
        public bool InitializeSPCIBarcodePrintDialog(string barcodeData, ref NGSolutionGlobals.NGPrint PrintObject)
        {
            // Prepares the SPCI report and fills the dialog lists and defaults from preferences.
            try
            {
                // This profile records APP as the current single-barcode type.
                SingleBarcodeReportType = NGReporter.BarcodeTypes.APP;

                SPCIBarcodeReportObj.InitSingleBarcodeReport();
                NGReporter.ResourceInfo reportResource = new NGReporter.ResourceInfo();
                // SPCIPATTERN selects this report's resource set.
                SPCIBarcodeReportObj.LoadReportResources(NGSolutionGlobals.GlobalEnumerations.ReportTypes.SPCIPATTERN, ref reportResource);
                reportResource.Hyperlink = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/hyperlink");
                reportResource.LogoBitmap = VendorInfo.GetImage("PrintLogo");
                SPCIBarcodeReportObj.SetResourceInfo(reportResource);

                PrintObject.BarcodeLayoutCaptions = SPCIBarcodeReportObj.IncludeCaptions;
                // Reads the SPCI setting path. The argument's value is replaced.
                barcodeData = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/single-barcode-report-SPCI/barcode-data");
                PrintObject.PairingBarcode = barcodeData;
                BarcodeGenerator barcodeGenerator = new BarcodeGenerator();
                Dictionary<string, object> barcodeFormats = SPCIBarcodeReportObj.GetBarcodeFormats();
                // Format keys must run "0" to Count-1. A gap ends in false.
                for (int i = 0; i < barcodeFormats.Count; i++)
                {
                    PrintObject.MilSizeList.Add((((milSizeInfo)(barcodeFormats[i.ToString()])).desc));
                }
                PrintObject.MilSizeListIndex = 0;

                Dictionary<string, PaperType> paperSizeList = SPCIBarcodeReportObj.GetPaperSizeList();
                foreach (KeyValuePair<string, PaperType> paperSize in paperSizeList)
                    PrintObject.PageSizeList.Add(paperSize.Value.PaperName);

                int intPrintLandscape = 0;
                // Only a parsed 1 selects landscape.
                int.TryParse(GetManager().Resources.PreferenceGet("100105"), out intPrintLandscape);
                if (intPrintLandscape == 1)
                    PrintObject.Landscape = true;
                else
                    PrintObject.Landscape = false;

                double Left = 100;
                double Right = 100;
                double Bottom = 100;
                double Top = 100;
                // Margins default to 0 when a preference cannot be parsed.
                double.TryParse(GetManager().Resources.PreferenceGet("100103"), out Left);
                PrintObject.LeftMargin = Left / 100;//leftMargin
                double.TryParse(GetManager().Resources.PreferenceGet("100104"), out Right);
                PrintObject.RightMargin = Right / 100;//rightMargin
                double.TryParse(GetManager().Resources.PreferenceGet("100101"), out Top);
                PrintObject.TopMargin = Top / 100;//topMargin
                double.TryParse(GetManager().Resources.PreferenceGet("100102"), out Bottom);
                PrintObject.BottomMargin = Bottom / 100;//bottomMargin


                byte pageSizeIndex = 0;
                // An out-of-range value selects page size 0.
                byte.TryParse(GetManager().Resources.PreferenceGet("100100"), out pageSizeIndex);
                PrintObject.PageSizeListIndex = pageSizeIndex;
            }
            catch (Exception e)
            {
                ReporterUtil.LogError(e.ToString(), e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds a fixed multi-part report from SingleBarcodeReportObj. It sets DocumentSequence
        /// rather than Document and does not read the dialog's margins, orientation or paper size.
        /// </summary>
        public bool RefreshDefaultsBarcodePrintDialog(string barcodeData, ref NGSolutionGlobals.NGPrint PrintObject)
        {
            try
            {
                // If loading throws, DocumentSequence keeps its previous value, because it is
                // assigned only on success.
                PrintObject.DocumentSequence = SingleBarcodeReportObj.LoadSetDefaultsBarcodesReport();
            }
            catch (Exception e)
            {
                ReporterUtil.LogError(e.ToString(), e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Like the defaults report, this sets only DocumentSequence from SingleBarcodeReportObj
        /// and takes none of the dialog's page settings.
        /// </summary>
        public bool RefreshSMSLoadingInstructionsPrintDialog(ref NGSolutionGlobals.NGPrint PrintObject)
        {
            try
            {
                // Assigned only when the report loads without throwing. Otherwise the exception is
                // logged and false is returned.
                PrintObject.DocumentSequence = SingleBarcodeReportObj.LoadSMSLoadingInstructionsReport();
            }
            catch (Exception e)
            {
                ReporterUtil.LogError(e.ToString(), e);
                return false;
            }
            return true;
        }
		#endregion
	}
}
