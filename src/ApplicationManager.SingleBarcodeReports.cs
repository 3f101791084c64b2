/*
 * Builds, prints and saves the single-barcode, DataView and DL parsing reports behind the print
 * dialogs by moving values between an NGPrint dialog object and report objects held on
 * ApplicationManager. Each Initialize method fills the dialog's lists and layout values from
 * stored preferences and prepares the report's resources. Each Refresh method writes the dialog's
 * values back to the report and regenerates the preview document. Margins are stored in
 * hundredths, divided by 100 for the dialog and multiplied by 100 on the way back. The
 * single-barcode Initialize methods set the shared SingleBarcodeReportType field, which
 * PrintSingleBarcodeReport and SaveSingleBarcodeReport switch on, so one of them must run before
 * print or save can reach the right report. Every method except the three print methods catches
 * and logs exceptions, and the bool methods return false on failure.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Xml.XPath;
using NGSMSPackage;
using NGReporter;
using DorriLia;
using NGSolutionGlobals;
using NGSynapseCodec;
using NGSynapseCodec.CodecDeviceSettings;
using NGSynapseCodec.CodecDeviceSettings.ParmOperationSet;
using NGADFMachine;
using NGWebServiceManager;
using NGScannerCommunication;
using NGEmailClient;
using NGSFDManager;
using System.Windows.Documents;
using PluginManager;
using NGVendor;

namespace DorriLia {
	public partial class ApplicationManager : IScannerDataProvider {

		#region RebootBarcode

		// refreshes the rebootscanner report with the current user pritnting preferences
		public bool RefreshRebootScannerBarcodePrintDialog(string barcodeData, ref NGPrint PrintObject) {

			try {

				// Dialog margins are fractions of the stored hundredths value, so they are
				// multiplied back by 100; the int cast truncates toward zero, so a dialog margin
				// of 0.755 becomes 75, not 76.
				RebootScannerBarcodeReportObj.LeftMargin = (int)(PrintObject.LeftMargin * 100);
				RebootScannerBarcodeReportObj.RightMargin = (int)(PrintObject.RightMargin * 100);
				RebootScannerBarcodeReportObj.TopMargin = (int)(PrintObject.TopMargin * 100);
				RebootScannerBarcodeReportObj.BottomMargin = (int)(PrintObject.BottomMargin * 100);
				// Orientation uses 1 for landscape and 0 for portrait, the same encoding the
				// Initialize methods read from the stored orientation preference.
				RebootScannerBarcodeReportObj.PageOrientation = (PrintObject.Landscape) ? 1 : 0;
				RebootScannerBarcodeReportObj.PaperSizeIndex = (int)(PrintObject.PageSizeListIndex) ;

				RebootScannerBarcodeReportObj.IncludeCaptions = PrintObject.BarcodeLayoutCaptions;

				string configuredBarcodeData = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/single-barcode-report-reboot-scanner/barcode-data");
				string caption = RebootScannerBarcodeReportObj.GetReportResource("single-barcode-report-reboot-scanner/barcode-caption");

				// The label carries the caller's barcodeData and the caption read from the
				// report's own resources, together with the type that selects the reboot layout.
				RebootScannerBarcodeReportObj.BarcodeData = barcodeData;
				RebootScannerBarcodeReportObj.BarcodeTypeSelection = BarcodeTypes.RebootBarcode;
				RebootScannerBarcodeReportObj.Caption = caption;
				// The mil size is passed as the dialog's list index, and that list was filled by
				// Initialize from GetBarcodeFormats in key order "0", "1" and so on.
				RebootScannerBarcodeReportObj.SetMilSize(PrintObject.MilSizeListIndex);

				// Clearing Document first means that if GenerateFixedDocumentReport throws, the
				// dialog is left with no document instead of the previous preview.
				PrintObject.Document = null;

				PrintObject.Document = RebootScannerBarcodeReportObj.GenerateFixedDocumentReport();

			} catch (Exception x) {
				// The exception is logged with its full text, and false tells the dialog that the
				// preview was not rebuilt.
				ReporterUtil.LogError(x.ToString(), x);
				return false;
			}

			return true;
		}

		// initializes the Reboot Scanner Print Dialog with the user"s printing preferences
		public bool InitializeRebootScannerBarcodePrintDialog(string barcodeData, ref NGPrint PrintObject) {

			try {
				// Recording the type here is what later routes PrintSingleBarcodeReport and
				// SaveSingleBarcodeReport to RebootScannerBarcodeReportObj.
				SingleBarcodeReportType = BarcodeTypes.RebootBarcode;

				// define resources to be used depending on the report type
				RebootScannerBarcodeReportObj.InitSingleBarcodeReport();

				NGReporter.ResourceInfo ResourceObj = new NGReporter.ResourceInfo();
				// LoadReportResources fills ResourceObj for the reboot-scanner report type. The
				// hyperlink setting and vendor logo are then laid over it before SetResourceInfo
				// hands it to the report.
				RebootScannerBarcodeReportObj.LoadReportResources(NGSolutionGlobals.GlobalEnumerations.ReportTypes.SingleBarcodeReportRebootScanner, ref ResourceObj);
				ResourceObj.Hyperlink = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/hyperlink");
				ResourceObj.LogoBitmap = VendorInfo.GetImage("PrintLogo");
				RebootScannerBarcodeReportObj.SetResourceInfo(ResourceObj);

				// The captions flag flows from the report to the dialog here, and Refresh copies
				// it back into IncludeCaptions.
				PrintObject.BarcodeLayoutCaptions = RebootScannerBarcodeReportObj.IncludeCaptions;

				// refresh barcode data
				barcodeData = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/single-barcode-report-reboot-scanner/barcode-data");
				// The barcodeData argument was replaced by the configured setting just above, so
				// the value the caller passed never reaches the dialog.
				PrintObject.PairingBarcode = barcodeData;

				// populate print resource lists 
				BarcodeGenerator BarcodeObj = new NGReporter.BarcodeGenerator();
				// Formats are looked up by the keys "0" up to Count-1 rather than by enumeration,
				// so the dictionary needs consecutive string keys with milSizeInfo values. With
				// three entries, "0", "1" and "2" are read. A missing key throws
				// KeyNotFoundException, and the catch turns that into false.
				Dictionary<string, object> PrintBarcodeFormatList = RebootScannerBarcodeReportObj.GetBarcodeFormats();
				for (int i = 0; i < PrintBarcodeFormatList.Count; i++) {
					PrintObject.MilSizeList.Add(((milSizeInfo)PrintBarcodeFormatList[i.ToString()]).desc);
				}
				// The first mil size is always selected; no preference is read for it.
				PrintObject.MilSizeListIndex = 0;

				Dictionary<string, NGReporter.PaperType> PrintPaperSizeList = RebootScannerBarcodeReportObj.GetPaperSizeList();
				// Paper names are appended in the dictionary's enumeration order, and the
				// PageSizeListIndex restored below points into this list.
				foreach (KeyValuePair<string, PaperType> NextPaper in PrintPaperSizeList) {
					PrintObject.PageSizeList.Add(NextPaper.Value.PaperName);
				}

				// retrieve current print dialog values from resources and apply them 

				int landscapePreference = 0;
				// Only a stored value of exactly 1 selects landscape. A missing, unparsable or
				// other number gives portrait, because int.TryParse leaves 0 on failure.
				int.TryParse(GetManager().Resources.PreferenceGet("100105"), out landscapePreference);
				if (landscapePreference == 1) {
					PrintObject.Landscape = true;
				} else {
					PrintObject.Landscape = false;
				}

				// These initial values of 100 do not survive a failed parse, because
				// double.TryParse always assigns its out argument and sets 0 on failure. An
				// unreadable preference therefore gives a margin of 0. A stored "50" becomes 0.5
				// in the dialog and 50 again when Refresh multiplies by 100.
				double LeftMargin = 100;
				double RightMargin = 100;
				double BottomMargin = 100;
				double TopMargin = 100;

				double.TryParse(GetManager().Resources.PreferenceGet("100103"), out LeftMargin);
				PrintObject.LeftMargin = LeftMargin / 100;

				double.TryParse(GetManager().Resources.PreferenceGet("100104"), out RightMargin);
				PrintObject.RightMargin = RightMargin / 100;

				double.TryParse(GetManager().Resources.PreferenceGet("100101"), out TopMargin);
				PrintObject.TopMargin = TopMargin / 100;

				double.TryParse(GetManager().Resources.PreferenceGet("100102"), out BottomMargin);
				PrintObject.BottomMargin = BottomMargin / 100;

				byte tmpPageSizeIndex = 0;
				// byte.TryParse accepts only 0 to 255, so "300", "-1" or an empty preference fails
				// and selects index 0.
				byte.TryParse(GetManager().Resources.PreferenceGet("100100"), out tmpPageSizeIndex);
				PrintObject.PageSizeListIndex = tmpPageSizeIndex;
			} catch (Exception e) {
				// Any failure while filling the dialog is logged and reported as false. Lists and
				// values already added to PrintObject stay as they are.
				ReporterUtil.LogError(e.ToString(), e);
				return false;
			}

			return true;
		}

		#endregion

		#region SMS Load Instructions 

		// Initializes the SMS LoadingInstructions Print Dialog with the user"s printing preferences
		public bool InitializeSMSLoadingInstructionsPrintDialog(string barcodeData, ref NGPrint PrintObject) {

			try {
				// SMS loading instructions share DefaultsBarcodeReportObj and the DefaultsBarcode
				// type, so printing or saving after this call goes through the defaults report
				// object.
				SingleBarcodeReportType = BarcodeTypes.DefaultsBarcode;

				// define resources to be used depending on the report type
				DefaultsBarcodeReportObj.InitSingleBarcodeReport();

				NGReporter.ResourceInfo ResourceObj = new NGReporter.ResourceInfo();
				// Resources are loaded for the SMSLoadBarcodeLabels report type, although the
				// report object is the one the defaults dialog also uses.
				DefaultsBarcodeReportObj.LoadReportResources(NGSolutionGlobals.GlobalEnumerations.ReportTypes.SMSLoadBarcodeLabels, ref ResourceObj);
				ResourceObj.Hyperlink = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/hyperlink");
				ResourceObj.LogoBitmap = VendorInfo.GetImage("PrintLogo");
				DefaultsBarcodeReportObj.SetResourceInfo(ResourceObj);

				PrintObject.BarcodeLayoutCaptions = DefaultsBarcodeReportObj.IncludeCaptions;

				// refresh barcode data
				barcodeData = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/single-barcode-report-set-defaults/barcode-data");
				// The dialog barcode comes from the set-defaults setting, the same one
				// InitializeDefaultsBarcodePrintDialog reads. Unlike that method, this one does
				// not set BarcodeData or Caption on the report object.
				PrintObject.PairingBarcode = barcodeData;

				// populate print resource lists 
				BarcodeGenerator BarcodeObj = new NGReporter.BarcodeGenerator();
				Dictionary<string, object> PrintBarcodeFormatList = DefaultsBarcodeReportObj.GetBarcodeFormats();
				// Same lookup as the reboot dialog: the keys "0" to Count-1 must all exist with
				// milSizeInfo values, or the method returns false.
				for (int i = 0; i < PrintBarcodeFormatList.Count; i++) {
					PrintObject.MilSizeList.Add(((milSizeInfo)PrintBarcodeFormatList[i.ToString()]).desc);
				}
				PrintObject.MilSizeListIndex = 0;

				Dictionary<string, NGReporter.PaperType> PrintPaperSizeList = DefaultsBarcodeReportObj.GetPaperSizeList();
				foreach (KeyValuePair<string, PaperType> NextPaper in PrintPaperSizeList) {
					PrintObject.PageSizeList.Add(NextPaper.Value.PaperName);
				}

				// retrieve current print dialog values from resources and apply them 

				int landscapePreference = 0;
				// Landscape is chosen only for a stored 1. Margins and page size follow with the
				// same parse-or-zero behaviour as the reboot dialog.
				int.TryParse(GetManager().Resources.PreferenceGet("100105"), out landscapePreference);
				if (landscapePreference == 1) {
					PrintObject.Landscape = true;
				} else {
					PrintObject.Landscape = false;
				}

				double LeftMargin = 100;
				double RightMargin = 100;
				double BottomMargin = 100;
				double TopMargin = 100;

				double.TryParse(GetManager().Resources.PreferenceGet("100103"), out LeftMargin);
				PrintObject.LeftMargin = LeftMargin / 100;

				double.TryParse(GetManager().Resources.PreferenceGet("100104"), out RightMargin);
				PrintObject.RightMargin = RightMargin / 100;

				double.TryParse(GetManager().Resources.PreferenceGet("100101"), out TopMargin);
				PrintObject.TopMargin = TopMargin / 100;

				double.TryParse(GetManager().Resources.PreferenceGet("100102"), out BottomMargin);
				PrintObject.BottomMargin = BottomMargin / 100;

				byte tmpPageSizeIndex = 0;
				byte.TryParse(GetManager().Resources.PreferenceGet("100100"), out tmpPageSizeIndex);
				PrintObject.PageSizeListIndex = tmpPageSizeIndex;
			} catch (Exception e) {
				ReporterUtil.LogError(e.ToString(), e);
				return false;
			}

			return true;
		}

		#endregion

		#region Print Defaults

		// initializes the Defaults Print Dialog with the user"s printing preferences
		public bool InitializeDefaultsBarcodePrintDialog(string barcodeData, ref NGPrint PrintObject) {

			try {
				// This sets the same type as the SMS dialog, so the last of the two to run decides
				// what the shared defaults report object holds when it is printed or saved.
				SingleBarcodeReportType = BarcodeTypes.DefaultsBarcode;

				// define resources to be used depending on the report type
				DefaultsBarcodeReportObj.InitSingleBarcodeReport();

				NGReporter.ResourceInfo ResourceObj = new NGReporter.ResourceInfo();
				// This dialog loads resources for SingleBarcodeReportSetDefaults, so it and the
				// SMS dialog overwrite each other's resources on the shared report object.
				DefaultsBarcodeReportObj.LoadReportResources(NGSolutionGlobals.GlobalEnumerations.ReportTypes.SingleBarcodeReportSetDefaults, ref ResourceObj);
				ResourceObj.Hyperlink = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/hyperlink");
				ResourceObj.LogoBitmap = VendorInfo.GetImage("PrintLogo");
				DefaultsBarcodeReportObj.SetResourceInfo(ResourceObj);

				PrintObject.BarcodeLayoutCaptions = DefaultsBarcodeReportObj.IncludeCaptions;

				// refresh barcode data
				barcodeData = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/single-barcode-report-set-defaults/barcode-data");
				PrintObject.PairingBarcode = barcodeData;
				// The printed and saved label carries the barcode the preview shows.
				DefaultsBarcodeReportObj.BarcodeData = barcodeData;
				// The caption is read from the report resource key for the set-defaults barcode
				// and stored on the report alongside the barcode data.
				DefaultsBarcodeReportObj.Caption = DefaultsBarcodeReportObj.GetReportResource("single-barcode-report-set-defaults/barcode-caption");

				// populate print resource lists 
				BarcodeGenerator BarcodeObj = new NGReporter.BarcodeGenerator();
				Dictionary<string, object> PrintBarcodeFormatList = DefaultsBarcodeReportObj.GetBarcodeFormats();
				// As in the other dialogs, a gap in the "0".."Count-1" keys throws, and the catch
				// returns false.
				for (int i = 0; i < PrintBarcodeFormatList.Count; i++) {
					PrintObject.MilSizeList.Add(((milSizeInfo)PrintBarcodeFormatList[i.ToString()]).desc);
				}
				PrintObject.MilSizeListIndex = 0;

				Dictionary<string, NGReporter.PaperType> PrintPaperSizeList = DefaultsBarcodeReportObj.GetPaperSizeList();
				foreach (KeyValuePair<string, PaperType> NextPaper in PrintPaperSizeList) {
					PrintObject.PageSizeList.Add(NextPaper.Value.PaperName);
				}

				// retrieve current print dialog values from resources and apply them 

				int landscapePreference = 0;
				// The same preferences are read as in the reboot dialog, so all single-barcode
				// dialogs open with identical orientation, margins and page size.
				int.TryParse(GetManager().Resources.PreferenceGet("100105"), out landscapePreference);
				if (landscapePreference == 1) {
					PrintObject.Landscape = true;
				} else {
					PrintObject.Landscape = false;
				}

				double LeftMargin = 100;
				double RightMargin = 100;
				double BottomMargin = 100;
				double TopMargin = 100;

				double.TryParse(GetManager().Resources.PreferenceGet("100103"), out LeftMargin);
				PrintObject.LeftMargin = LeftMargin / 100;

				double.TryParse(GetManager().Resources.PreferenceGet("100104"), out RightMargin);
				PrintObject.RightMargin = RightMargin / 100;

				double.TryParse(GetManager().Resources.PreferenceGet("100101"), out TopMargin);
				PrintObject.TopMargin = TopMargin / 100;

				double.TryParse(GetManager().Resources.PreferenceGet("100102"), out BottomMargin);
				PrintObject.BottomMargin = BottomMargin / 100;

				byte tmpPageSizeIndex = 0;
				byte.TryParse(GetManager().Resources.PreferenceGet("100100"), out tmpPageSizeIndex);
				PrintObject.PageSizeListIndex = tmpPageSizeIndex;
			} catch (Exception e) {
				ReporterUtil.LogError(e.ToString(), e);
				return false;
			}

			return true;
		}

		#endregion

		#region Sample Barcode

		// refreshes the Sample Barcode report with the current user printing preferences
		public bool RefreshSampleBarcodePrintDialog(string caption, ref NGPrint PrintObject) {

			try {

				// Nothing from PrintObject is passed in, so the dialog's margin and page choices
				// are not applied here. The result goes to DocumentSequence rather than Document.
				PrintObject.DocumentSequence = SingleBarcodeReportObj.LoadSampleBarcodesReport();
			} catch (Exception x) {
				ReporterUtil.LogError(x.ToString(), x);
				return false;
			}

			return true;
		}

		// refreshes the Mode Change report with the current user printing preferences
		public bool RefreshModeChangeBarcodePrintDialog(bool snapi, string caption, ref NGPrint PrintObject) {

			try {

				// snapi is passed straight to LoadModeChangeBarcodesReport, and like the sample
				// report the result is stored as a document sequence.
				PrintObject.DocumentSequence = SingleBarcodeReportObj.LoadModeChangeBarcodesReport(snapi);
			} catch (Exception x) {
				ReporterUtil.LogError(x.ToString(), x);
				return false;
			}

			return true;
		}

		// initializes the Multi Print Sample Barcode Dialog with the user"s printing preferences
		public bool InitializeSampleBarcodePrintDialog(string caption, ref NGPrint PrintObject) {

			try {

				// This sets only orientation, margins and page size. It fills no lists and does
				// not set SingleBarcodeReportType, so PrintSingleBarcodeReport still uses
				// whichever type an earlier Initialize left.
				int landscapePreference = 0;
				int.TryParse(GetManager().Resources.PreferenceGet("100105"), out landscapePreference);
				if (landscapePreference == 1) {
					PrintObject.Landscape = true;
				} else {
					PrintObject.Landscape = false;
				}

				double LeftMargin = 100;
				double RightMargin = 100;
				double BottomMargin = 100;
				double TopMargin = 100;

				double.TryParse(GetManager().Resources.PreferenceGet("100103"), out LeftMargin);
				PrintObject.LeftMargin = LeftMargin / 100;

				double.TryParse(GetManager().Resources.PreferenceGet("100104"), out RightMargin);
				PrintObject.RightMargin = RightMargin / 100;

				double.TryParse(GetManager().Resources.PreferenceGet("100101"), out TopMargin);
				PrintObject.TopMargin = TopMargin / 100;

				double.TryParse(GetManager().Resources.PreferenceGet("100102"), out BottomMargin);
				PrintObject.BottomMargin = BottomMargin / 100;

				byte tmpPageSizeIndex = 0;
				byte.TryParse(GetManager().Resources.PreferenceGet("100100"), out tmpPageSizeIndex);
				PrintObject.PageSizeListIndex = tmpPageSizeIndex;

			} catch (Exception e) {
				ReporterUtil.LogError(e.ToString(), e);
				return false;
			}

			return true;
		}

		#endregion

		#region Single Barcode Print

		// prints the Single Barcode Report
		public void PrintSingleBarcodeReport() {

			// The type set by the last single-barcode Initialize decides which report object
			// prints. A type with no case prints nothing, and exceptions from PrintReport reach
			// the caller because nothing is caught.
			switch(SingleBarcodeReportType) {

				case BarcodeTypes.HostPairing:

					this.PairingHostBarcodeReportObj.PrintReport();
					break;

				case BarcodeTypes.ScannerOutputParameters:

					// ScannerOutputParameters is printed with the cradle pairing report object.
					this.PairingCradleBarcodeReportObj.PrintReport();
					break;

				case BarcodeTypes.SPPMasterPairing:

					this.PairingSPPMasterBarcodeReportObj.PrintReport();
					break;

				case BarcodeTypes.SPPSlavePairing:

					this.PairingSPPSlaveBarcodeReportObj.PrintReport();
					break;

				case BarcodeTypes.HIDPSlavePairing:

					this.PairingHIDPSlaveBarcodeReportObj.PrintReport();
					break;

				case BarcodeTypes.USBComm:

					this.USBCommBarcodeReportObj.PrintReport();
					break;

				case BarcodeTypes.SPCI:

					this.SPCIBarcodeReportObj.PrintReport();
					break;

				case BarcodeTypes.RebootBarcode:

					this.RebootScannerBarcodeReportObj.PrintReport();
					break;

				case BarcodeTypes.DefaultsBarcode:

					// Both the defaults dialog and the SMS loading instructions dialog lead here,
					// since they set the same type.
					this.DefaultsBarcodeReportObj.PrintReport();
					break;
			}
		}

		/// <summary>
		/// Save the Barcode Report
		/// </summary>
		/// <param name="fileName">location, file name of single barcode report</param>
		public void SaveSingleBarcodeReport(String fileName) {
			try {
				Boolean saveAsXps = false; // not supported at this time until WPF default designer file association is solved.
				// This uses the same routing as PrintSingleBarcodeReport. An unmatched type saves
				// nothing, and a failed save is only logged, so the caller gets no signal either
				// way.
				switch(SingleBarcodeReportType) {

					case BarcodeTypes.HostPairing:
						if(saveAsXps) {
							this.PairingHostBarcodeReportObj.SaveXPSReport(fileName);
						} else {
							this.PairingHostBarcodeReportObj.SaveRTFReport(fileName);
						}

						break;
					case BarcodeTypes.ScannerOutputParameters:
						if(saveAsXps) {
							this.PairingCradleBarcodeReportObj.SaveXPSReport(fileName);
						} else {
							this.PairingCradleBarcodeReportObj.SaveRTFReport(fileName);
						}

						break;
					case BarcodeTypes.USBComm:
						if(saveAsXps) {
							this.USBCommBarcodeReportObj.SaveXPSReport(fileName);
						} else {
							this.USBCommBarcodeReportObj.SaveRTFReport(fileName);
						}

						break;

					case BarcodeTypes.SPPMasterPairing:
						if(saveAsXps) {
							this.PairingSPPMasterBarcodeReportObj.SaveXPSReport(fileName);
						} else {
							this.PairingSPPMasterBarcodeReportObj.SaveRTFReport(fileName);
						}
						break;
					case BarcodeTypes.SPPSlavePairing:
						if(saveAsXps) {
							this.PairingSPPSlaveBarcodeReportObj.SaveXPSReport(fileName);
						} else {
							this.PairingSPPSlaveBarcodeReportObj.SaveRTFReport(fileName);
						}
						break;
					case BarcodeTypes.HIDPSlavePairing:
						if(saveAsXps) {
							this.PairingHIDPSlaveBarcodeReportObj.SaveXPSReport(fileName);
						} else {
							this.PairingHIDPSlaveBarcodeReportObj.SaveRTFReport(fileName);
						}
						break;

					case BarcodeTypes.SPCI:
						if(saveAsXps) {
							this.SPCIBarcodeReportObj.SaveXPSReport(fileName);
						} else {
							this.SPCIBarcodeReportObj.SaveRTFReport(fileName);
						}
						break;

					case BarcodeTypes.RebootBarcode:
						if(saveAsXps) {
							this.RebootScannerBarcodeReportObj.SaveXPSReport(fileName);
						} else {
							this.RebootScannerBarcodeReportObj.SaveRTFReport(fileName);
						}

						break;

					case BarcodeTypes.DefaultsBarcode:
						if(saveAsXps) {
							this.DefaultsBarcodeReportObj.SaveXPSReport(fileName);
						} else {
							this.DefaultsBarcodeReportObj.SaveRTFReport(fileName);
						}

						break;
				}
			} catch(Exception ex) {
				ReporterUtil.LogError(ex.ToString(), ex);
			}
		}
		#endregion

		#region DataViewReport

		// refreshes the Data View Report with the current user printing preferences 
		public bool RefreshDataViewReportPrintDialog(ReportConfigData ReportData, ref NGPrint PrintObject) {

			try {
				// The info object is fetched from the report, overwritten field by field from
				// ReportData, and handed back with SetDataViewReportInfo below.
				DataViewReportInfo DataObj = DataViewReportObj.GetDataReportViewInfo();
				DataObj.ModelNumber = ReportData.DataViewScannerObj.Model;
				DataObj.SerialNumber = ReportData.DataViewScannerObj.SerialNumber;
				DataObj.ConfigName = ReportData.DataViewScannerObj.ConfigurationName;
				DataObj.FirmwareVersion = ReportData.DataViewScannerObj.Firmware;
				// PlugInName is read through Scanner.PlugIn, so a null Scanner or PlugIn throws
				// and the refresh returns false.
				DataObj.PlugInName = ReportData.DataViewScannerObj.Scanner.PlugIn.FullName;
				DataObj.ReportType = ReportData.ReportType;
				DataObj.Mode = ReportData.Mode;
				DataObj.SessionStart = ReportData.SessionStart;
				DataObj.TotalScans = ReportData.TotalScans;


				SummaryReportInfo SummaryObj = new SummaryReportInfo();
				// The print date is the short date and short time in the current culture, joined
				// by a space.
				SummaryObj.FilePrintDate = System.DateTime.Now.ToString("d", DateTimeFormatInfo.CurrentInfo) + " " + System.DateTime.Now.ToString("t", DateTimeFormatInfo.CurrentInfo);
				SummaryObj.ScannerBitmap = ReportData.DataViewScannerObj.Scanner.PlugIn.Picture;

				// The item list is cleared first, so repeated refreshes rebuild it instead of
				// adding the same scans again.
				DataObj.DataVieItemList.Clear();
				for(int i = 0; i < ReportData.DataViewScanItem.Count; i++) {
					DataViewInfo AddObj = new DataViewInfo();

					// Null entries are skipped, so the report can hold fewer items than
					// DataViewScanItem.Count. Each non-null entry must be a DataViewInfo, or the
					// cast throws and the refresh fails. The list receives new DataViewInfo
					// objects with the scan item's fields assigned.
					if(ReportData.DataViewScanItem[i] != null) {

						DataViewInfo scanitem = (DataViewInfo)ReportData.DataViewScanItem[i];
						AddObj.ItemTime = scanitem.ItemTime;
						AddObj.ItemType = scanitem.ItemType;
						AddObj.ItemTypeDesc = scanitem.ItemTypeDesc;
						AddObj.ItemLength = scanitem.ItemLength;
						AddObj.ItemMode = scanitem.ItemMode;
						AddObj.SanDataOutput = scanitem.SanDataOutput;
						AddObj.RawData = scanitem.RawData;
						AddObj.ImageData = scanitem.ImageData;

						DataObj.DataVieItemList.Add(AddObj);
					}
				}

				// These use the same hundredths conversion as the barcode refresh, truncated by
				// the int cast.
				DataViewReportObj.LeftMargin = (int)(PrintObject.LeftMargin * 100);
				DataViewReportObj.RightMargin = (int)(PrintObject.RightMargin * 100);
				DataViewReportObj.TopMargin = (int)(PrintObject.TopMargin * 100);
				DataViewReportObj.BottomMargin = (int)(PrintObject.BottomMargin * 100);
				DataViewReportObj.PageOrientation = (PrintObject.Landscape) ? 1 : 0;
				DataViewReportObj.DisplaySpecialChars = ReportData.DisplaySpecialChars;

				SummaryObj.FooterBitmap = VendorInfo.GetImage("PrintFooterLogo");
				DataViewReportObj.SetDataViewReportInfo(DataObj);
				DataViewReportObj.SetSummaryInfo(SummaryObj);
				// All layout and info values are set before GenerateFixedDocumentReport runs
				// below.
				DataViewReportObj.PaperSizeIndex = (int)(PrintObject.PageSizeListIndex);

				// Clearing first leaves no stale preview if generation throws.
				PrintObject.Document = null;

				PrintObject.Document = DataViewReportObj.GenerateFixedDocumentReport();
			} catch (Exception x) {
				ReporterUtil.LogError(x.ToString(), x);
				return false;
			}

			return true;
		}

		// initializes the DataView Print Dialog with the user"s printing preferences
		public bool InitializeDataViewReportPrintDialog(ref NGPrint PrintObject) {

			try {
				// ResourceInfo is fetched before InitDataViewReport and written back with
				// SetResourceInfo at the end, after the logo has been set on it.
				NGReporter.ResourceInfo ResourceObj = DataViewReportObj.GetResourceInfo();

				DataViewReportObj.InitDataViewReport();

				// Orientation is forced to 1, so the test below always chooses landscape. The
				// stored orientation preference is not read for this report.
				DataViewReportObj.PageOrientation = 1;
				if(DataViewReportObj.PageOrientation == 0) {
					PrintObject.Landscape = false;
				} else {
					PrintObject.Landscape = true;
				}

				// populate print resource lists 
				Dictionary<string, PaperType> PrintPaperSizeList = DataViewReportObj.GetPaperSizeList();
				// Only paper sizes are listed here; this report gets no mil size list.
				foreach(KeyValuePair<string, PaperType> NextPaper in PrintPaperSizeList) {
					PrintObject.PageSizeList.Add(NextPaper.Value.PaperName);
				}

				// retrieve current print dialog values from resources and apply them 

				double LeftMargin = 100;
				double RightMargin = 100;
				double BottomMargin = 100;
				double TopMargin = 100;

				// A failed parse gives 0 here as well, not the initial 100.
				double.TryParse(GetManager().Resources.PreferenceGet("100103"), out LeftMargin);
				PrintObject.LeftMargin = LeftMargin / 100;

				double.TryParse(GetManager().Resources.PreferenceGet("100104"), out RightMargin);
				PrintObject.RightMargin = RightMargin / 100;

				double.TryParse(GetManager().Resources.PreferenceGet("100101"), out TopMargin);
				PrintObject.TopMargin = TopMargin / 100;

				double.TryParse(GetManager().Resources.PreferenceGet("100102"), out BottomMargin);
				PrintObject.BottomMargin = BottomMargin / 100;

				byte tmpPageSizeIndex = 0;
				// Values outside 0 to 255 fall back to index 0.
				byte.TryParse(GetManager().Resources.PreferenceGet("100100"), out tmpPageSizeIndex);
				PrintObject.PageSizeListIndex = tmpPageSizeIndex;

				ResourceObj.LogoBitmap = VendorInfo.GetImage("PrintLogo");

				bool tmpShowCsvTitle = true;
				// bool.TryParse sets false when the setting is missing or is not "true" or "false"
				// (in any case), so the fallback restores true. Only an explicit "false" hides the
				// CSV title row.
				if(!bool.TryParse(GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/show-csv-title"), out tmpShowCsvTitle)) {
					tmpShowCsvTitle = true;
				}

				DataViewReportObj.CSVTitleRowVisable = tmpShowCsvTitle;

				// The resources go back to the report only after the logo has been set on them.
				DataViewReportObj.SetResourceInfo(ResourceObj);
			} catch (Exception x) {
				ReporterUtil.LogError(x.ToString(), x);
				return false;
			}

			return true;
		}

		// prints a Report
		public void PrintDataViewReport() {
			// This is not wrapped in try, so failures from PrintReport reach the caller.
			this.DataViewReportObj.PrintReport();
		}

		// saves a Report
		public void SaveDataViewReport(String fileName) {
			try {
				// The extension check ignores case, so a name ending in ".CSV" is saved as CSV.
				if (fileName.EndsWith(".csv", StringComparison.OrdinalIgnoreCase)) {
					DataViewReportObj.SaveCSVReport(fileName);
				} else {
					// Any other extension, or none at all, is saved as RTF.
					this.DataViewReportObj.SaveRTFReport(fileName);
				}
			} catch (Exception ex) {
				// Save failures are logged only; the caller cannot tell that the file was not
				// written.
				ReporterUtil.LogError(ex.ToString(), ex);
			}
		}


		/// <summary>
		/// Saves the DataView Session as CSV
		/// </summary>
		/// <param name="fileName">fully qualified filename, the save as dialog should handle proper file extensions</param>
		public void SaveCSVDataViewReport(String fileName) {
			try {
				// This always writes CSV, whatever extension fileName has, and errors are logged
				// rather than thrown.
				DataViewReportObj.SaveCSVReport(fileName);

			} catch (Exception ex) {
				ReporterUtil.LogError(ex.ToString(), ex);
			}
		}

		#endregion

		#region Dl Parsing Report

		// initializes the DL Parsing Report Dialog with the user"s printing preferences
		public bool InitializeDLParsingReportPrintDialog(Scanner ScannerObj, ref NGPrint PrintObject) {
			// Refresh only applies layout values and regenerates the document, so the resources,
			// report info and parameter info set here are what the DL parsing preview is built
			// from.
			try {
				// define resources to be used
				DLParsingReportObj.InitDLParsingReport();

				// Resources here come from GetResourceInfo after InitDLParsingReport, not from
				// LoadReportResources.
				NGReporter.ResourceInfo ResourceObj = DLParsingReportObj.GetResourceInfo();
				ResourceObj.Hyperlink = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/hyperlink");

				// populate print resource lists 
				Dictionary<string, PaperType> PrintPaperSizeList = DLParsingReportObj.GetPaperSizeList();
				foreach(KeyValuePair<string, PaperType> NextPaper in PrintPaperSizeList) {
					PrintObject.PageSizeList.Add(NextPaper.Value.PaperName);
				}

				// retrieve current print dialog values from resources and apply them 

				int landscapePreference = 0;
				// The orientation, margins and page size are read exactly as in the single-barcode
				// dialogs.
				int.TryParse(GetManager().Resources.PreferenceGet("100105"), out landscapePreference);
				if(landscapePreference == 1) {
					PrintObject.Landscape = true;
				} else {
					PrintObject.Landscape = false;
				}

				double LeftMargin = 100;
				double RightMargin = 100;
				double BottomMargin = 100;
				double TopMargin = 100;

				double.TryParse(GetManager().Resources.PreferenceGet("100103"), out LeftMargin);
				PrintObject.LeftMargin = LeftMargin / 100;

				double.TryParse(GetManager().Resources.PreferenceGet("100104"), out RightMargin);
				PrintObject.RightMargin = RightMargin / 100;

				double.TryParse(GetManager().Resources.PreferenceGet("100101"), out TopMargin);
				PrintObject.TopMargin = TopMargin / 100;

				double.TryParse(GetManager().Resources.PreferenceGet("100102"), out BottomMargin);
				PrintObject.BottomMargin = BottomMargin / 100;

				byte tmpPageSizeIndex = 0;
				byte.TryParse(GetManager().Resources.PreferenceGet("100100"), out tmpPageSizeIndex);
				PrintObject.PageSizeListIndex = tmpPageSizeIndex;

				ResourceObj.LogoBitmap = VendorInfo.GetImage("PrintLogo");
				// The resources are set on the report before the report info is built, so a later
				// failure still leaves them in place.
				DLParsingReportObj.SetResourceInfo(ResourceObj);

				// define dl parsing info to print
				NGReporter.DLParsingReportInfo DLParsingInfo = new DLParsingReportInfo();

				DLParsingInfo.ScannerName = ScannerObj.Family;
				// Both SerialNumber and PlugInName take Plugin.FullName.
				DLParsingInfo.SerialNumber = ScannerObj.Plugin.FullName;
				DLParsingInfo.ConfigFileName = ScannerObj.ConfigName;
				DLParsingInfo.FileVersion = ScannerObj.ConfigFileVersion;
				// The print date uses DateTime.Now in the current culture's default format. The
				// modify date uses a fixed pattern of two-digit day, abbreviated month name and
				// two-digit year.
				DLParsingInfo.FilePrintDate = System.DateTime.Now.ToString();
				DLParsingInfo.FileModifyDate = ScannerObj.ConfigFileModifiedDate.ToString("dd-MMM-yy");
				DLParsingInfo.ScannerBitmap = ScannerObj.Plugin.Picture;
				DLParsingInfo.FirmwareVersion = ScannerObj.Plugin.Revision;
				DLParsingInfo.WindowsFileName = System.IO.Path.GetFileName(ScannerObj.ConfigFileName);
				DLParsingInfo.PlugInName = ScannerObj.Plugin.FullName;
				DLParsingInfo.Notes = ScannerObj.Notes;

				// Without a DL parsing category, the rule, date and gender texts become empty
				// strings. With one, Rules[0] must exist, or the indexer throws and the method
				// returns false after the resources were already set.
				if(ScannerObj.DLParsingParameterCat != null) {
					DLParsingInfo.DLParsingDateFormatSupported = ScannerObj.DLParsingParameterCat.GlobalData.SupportDateFormats;
					DLParsingInfo.DLParsingGenderFormatSupported = ScannerObj.DLParsingParameterCat.GlobalData.SupportGenderOptions;
					DLParsingInfo.DLParsingRuleName = ScannerObj.DLParsingParameterCat.Rules[0].RuleName;

					// The date and gender texts are filled only when the category reports support
					// for them. Otherwise those fields keep whatever a new DLParsingReportInfo
					// holds.
					if(ScannerObj.DLParsingParameterCat.GlobalData.SupportDateFormats) {
						DLParsingInfo.DLParsingDateFormat = ScannerObj.DLParsingParameterCat.DataFormatDisplay;
					}

					if(ScannerObj.DLParsingParameterCat.GlobalData.SupportGenderOptions) {
						DLParsingInfo.DLParsingGenderFormat = ScannerObj.DLParsingParameterCat.GenderOption.Name;
					}
				} else {
					DLParsingInfo.DLParsingRuleName = "";
					DLParsingInfo.DLParsingDateFormat = "";
					DLParsingInfo.DLParsingGenderFormat = "";
				}

				DLParsingInfo.FooterBitmap = VendorInfo.GetImage("PrintFooterLogo");
				// The report info and parameter info are handed over last, once every field above
				// is filled.
				DLParsingReportObj.SetDLParsingInfo(DLParsingInfo);
				DLParsingReportObj.SetParamInfo(ScannerObj);

			} catch (Exception x) {
				ReporterUtil.LogError(x.ToString(), x);
				return false;
			}

			return true;
		}

		// refreshes the DL Parsing Report with the current user printing preferences
		public bool RefreshDLParsingReportPrintDialog(Scanner ScannerObj, ref NGPrint PrintObject) {

			try {

				// These use the same hundredths conversion and 1/0 orientation encoding as the
				// other refresh methods.
				DLParsingReportObj.LeftMargin = (int)(PrintObject.LeftMargin * 100);
				DLParsingReportObj.RightMargin = (int)(PrintObject.RightMargin * 100);
				DLParsingReportObj.TopMargin = (int)(PrintObject.TopMargin * 100);
				DLParsingReportObj.BottomMargin = (int)(PrintObject.BottomMargin * 100);
				DLParsingReportObj.PageOrientation = (PrintObject.Landscape) ? 1 : 0;
				DLParsingReportObj.PaperSizeIndex = (int)(PrintObject.PageSizeListIndex);

				// Clearing first leaves no stale preview if generation throws.
				PrintObject.Document = null;

				PrintObject.Document = DLParsingReportObj.GenerateFixedDocumentReport();

			} catch (Exception x) {
				ReporterUtil.LogError(x.ToString(), x);

				return false;
			}

			return true;
		}

		/// <summary>
		/// Saves a DLParsing Report
		/// </summary>
		/// <param name="fileName">contains the path where the report will be saved.</param>
		public void SaveDLParsingReport(String fileName) {
			try {
				// This always saves RTF, whatever extension fileName carries. Failures are logged
				// only.
				this.DLParsingReportObj.SaveRTFReport(fileName);
			} catch (Exception ex) {
				ReporterUtil.LogError(ex.ToString(), ex);
			}
		}

		// prints a Report
		public void PrintDLParsingReport() {
			// This is not wrapped in try, so failures from PrintReport reach the caller.
			this.DLParsingReportObj.PrintReport();
		}

		#endregion

	}

}
