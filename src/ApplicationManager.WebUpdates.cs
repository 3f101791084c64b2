using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using System.ServiceProcess;
using System.Diagnostics;
using System.Threading;
using CommunicationManager;
using DeviceManager;
using NGSolutionGlobals;
using NGSynapseCodec;
using NGDLParsingCodec;
using NGWebServiceManager;
using NGADFMachine;
using NGSFDManager;
using NGReportGen;
using NGReporter; // Added for BiOptic Report Generator.
using NGStatistics;
using NGEmailClient;
using NGVendor;

namespace DorriLia
{
    /// <summary>
    /// The one single point of control for the application.
    /// </summary>
    public partial class ApplicationManager : NGSolutionGlobals.IScannerDataProvider
    {
        #region Bioptic Report Methods

        /// <summary>
        /// Initializes the Bi-Optic retailer form.
        /// </summary>
        /// <param name="ScannerObj"> The scanner object from the parent. </param>
        /// <param name="PrintObject"> The reference object of the print dialog. </param>
        /// <returns> true or false. </returns>
        public bool InitializeBiOpticReportPrintDialog(NGSolutionGlobals.Scanner ScannerObj, ref NGSolutionGlobals.NGPrint PrintObject)
        {
            try
            {
                BiOpticReportObj.InitBiOpticReport();

                // Initialize the resources for the report.
                ResourceInfo resourceObj = BiOpticReportObj.GetResourceInfo();
                resourceObj.Hyperlink = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/hyperlink");

                // Set the page size list for the combo box.
                Dictionary<string, PaperType> papersizeList = ((Report)BiOpticReportObj).GetPaperSizeList();
                // The entries are added in dictionary order, so the paper index preference only
                // lines up with this list if GetPaperSizeList returns its entries in the same
                // order each time.
                System.Collections.IEnumerator paperSizeEnumerator = (System.Collections.IEnumerator)papersizeList.GetEnumerator();
                KeyValuePair<string, PaperType> value;

                while (paperSizeEnumerator.MoveNext())
                {
                    value = ((KeyValuePair<string, PaperType>)paperSizeEnumerator.Current);
                    PrintObject.PageSizeList.Add(value.Value.PaperName);
                }

                // Set the object for the orientation.
                int iorientation = 0;
                // Only the value 1 selects landscape; a missing or non-numeric value gives
                // portrait.
                Int32.TryParse(GetManager().Resources.PreferenceGet("100105"), out iorientation);

                if (iorientation == 1)
                {
                    PrintObject.Landscape = true;
                }
                else
                {
                    PrintObject.Landscape = false;
                }

                // Margin settings from the preference file.
                double left = 100.00;
                double right = 100.00;
                double bottom = 100.00;
                double top = 100.00;

                double.TryParse(GetManager().Resources.PreferenceGet("100103"), out left);
                // Preference margins are stored in hundredths, so 75 becomes 0.75 here. A value
                // that cannot be parsed gives 0, not the initial 100, because TryParse sets its
                // out value to zero on failure.
                PrintObject.LeftMargin = left / 100;

                double.TryParse(GetManager().Resources.PreferenceGet("100104"), out right);
                PrintObject.RightMargin = right / 100;

                double.TryParse(GetManager().Resources.PreferenceGet("100101"), out top);
                PrintObject.TopMargin = top / 100;

                double.TryParse(GetManager().Resources.PreferenceGet("100102"), out bottom);
                PrintObject.BottomMargin = bottom / 100;

                // Set the paper type index selection.
                byte indexSelected = 0;
                // The paper index has to fit in a byte (0 to 255); anything else falls back to 0,
                // the first paper size.
                byte.TryParse(GetManager().Resources.PreferenceGet("100100"), out indexSelected);
                PrintObject.PageSizeListIndex = indexSelected;

                resourceObj.LogoBitmap = NGVendor.VendorInfo.GetImage("PrintLogo");
                BiOpticReportObj.SetResourceInfo(resourceObj);

                // Bioptic report data.
                BiOpticReportInfo BiOpticReportInfoObj = new BiOpticReportInfo();

                BiOpticReportInfoObj.ScannerName = ScannerObj.Family;
                // SerialNumber is filled with the plugin name, the same value as PlugInName.
                BiOpticReportInfoObj.SerialNumber = ScannerObj.Plugin.FullName;
                BiOpticReportInfoObj.ConfigFileName = ScannerObj.ConfigName;
                BiOpticReportInfoObj.FileVersion = ScannerObj.ConfigFileVersion;
                BiOpticReportInfoObj.FilePrintDate = DateTime.Now.ToString();
                // The modified date uses a fixed dd-MMM-yy pattern, while the print date uses the
                // current culture's default format.
                BiOpticReportInfoObj.FileModifyDate = ScannerObj.ConfigFileModifiedDate.ToString("dd-MMM-yy");
                BiOpticReportInfoObj.ScannerBitmap = ScannerObj.Plugin.Picture;
                BiOpticReportInfoObj.FirmwareVersion = ScannerObj.Plugin.Revision;
                BiOpticReportInfoObj.WindowsFileName = Path.GetFileName(ScannerObj.ConfigFileName);
                BiOpticReportInfoObj.PlugInName = ScannerObj.Plugin.FullName;
                BiOpticReportInfoObj.Notes = ScannerObj.Notes;
                BiOpticReportInfoObj.FooterBitmap = NGVendor.VendorInfo.GetImage("PrintFooterLogo");

                BiOpticReportObj.SetBiOpticReportInfo(BiOpticReportInfoObj);
                BiOpticReportObj.SetParamInfo(ScannerObj);
            }
            catch (Exception ex)
            {
                ReporterUtil.LogError(ex.ToString(), ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Refreshes the print dialog Bioptic report.
        /// </summary>
        /// <param name="ScannerObj"> The scanner object from the parent. </param>
        /// <param name="PrintObject"> The reference object of the print dialog. </param>
        /// <returns> true or false. </returns>
        public bool RefreshBiOpticReportPrintDialog(NGSolutionGlobals.Scanner ScannerObj, ref NGSolutionGlobals.NGPrint PrintObject)
        {
            try
            {
                // Refresh the report view.
                ((Report)BiOpticReportObj).LeftMargin = (int)(PrintObject.LeftMargin * 100);
                ((Report)BiOpticReportObj).RightMargin = (int)(PrintObject.RightMargin * 100);
                ((Report)BiOpticReportObj).TopMargin = (int)(PrintObject.TopMargin * 100);
                ((Report)BiOpticReportObj).BottomMargin = (int)(PrintObject.BottomMargin * 100);
                ((Report)BiOpticReportObj).PageOrientation = PrintObject.Landscape ? (int)PageOrientation.Landscape : (int)PageOrientation.Portrait;
                ((Report)BiOpticReportObj).PaperSizeIndex = PrintObject.PageSizeListIndex;

                // The document is cleared first, so if generation throws, the dialog is left with
                // no document instead of a stale one.
                PrintObject.Document = null;
                PrintObject.Document = ((Report)BiOpticReportObj).GenerateFixedDocumentReport();
            }
            catch (Exception ex)
            {
                ReporterUtil.LogError(ex.ToString(), ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Save the Bioptic report to a file name.
        /// </summary>
        /// <param name="fileName"> The file name on windows. </param>
        public void SaveBiOpticReport(String fileName)
        {
            try
            {
                ((Report)BiOpticReportObj).SaveRTFReport(fileName);
            }
            catch (Exception ex)
            {
                ReporterUtil.LogError(ex.ToString(), ex);
            }

            return;
        }

        /// <summary>
        /// Print the Bioptic Report.
        /// </summary>
        public void PrintBiOpticReport()
        {
            ((Report)BiOpticReportObj).PrintReport();
        }
        #endregion

        #region Single Barcode Report Methods
        /// <summary>
        /// Initializes and sets the flash drive checklist
        /// </summary>
        /// <param name="PrintObject"> Reference to the print object. </param>
        /// <returns> true if the call succeeds else false. </returns>
        public bool InitializeBiopticFlashDriveChecklistPrintDialog(ref NGSolutionGlobals.NGPrint PrintObject)
        {
            try
            {
                // Set the type of report to print.
                SingleBarcodeReportType = BarcodeTypes.Default;

                // Initilize the report.
                DefaultsBarcodeReportObj.InitSingleBarcodeReport();

                // Set the copyright and resources.
                ResourceInfo resourceObj = new ResourceInfo();
                DefaultsBarcodeReportObj.LoadReportResources(GlobalEnumerations.ReportTypes.FlashDriveChecklist, ref resourceObj);
                resourceObj.Hyperlink = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/hyperlink");
                resourceObj.LogoBitmap = NGVendor.VendorInfo.GetImage("PrintLogo");

                DefaultsBarcodeReportObj.SetResourceInfo(resourceObj);
                PrintObject.BarcodeLayoutCaptions = DefaultsBarcodeReportObj.IncludeCaptions;

                // Set the milSize list for the combo box.
                BarcodeGenerator dummyObj = new BarcodeGenerator();
                Dictionary<String, object> barcodeFormats = DefaultsBarcodeReportObj.GetBarcodeFormats();

                // The format dictionary has to use the keys "0" to Count-1; a gap throws
                // KeyNotFoundException and makes the method return false.
                for (int i = 0; i < (barcodeFormats.Count); i++)
                {
                    PrintObject.MilSizeList.Add(((milSizeInfo)barcodeFormats[i.ToString()]).desc);
                }

                // Select the first mil size by default.
                PrintObject.MilSizeListIndex = 0;

                // Set the page size list for the combo box.
                Dictionary<string, PaperType> papersizeList = ((Report)DefaultsBarcodeReportObj).GetPaperSizeList();
                System.Collections.IEnumerator paperSizeEnumerator = (System.Collections.IEnumerator)papersizeList.GetEnumerator();
                KeyValuePair<string, PaperType> pair;

                while (paperSizeEnumerator.MoveNext())
                {
                    pair = ((KeyValuePair<string, PaperType>)paperSizeEnumerator.Current);
                    PrintObject.PageSizeList.Add(pair.Value.PaperName);
                }

                // Set the object for the orientation.
                int iorientation = 0;
                int.TryParse(GetManager().Resources.PreferenceGet("100105"), out iorientation);

                if (iorientation == 1)
                {
                    PrintObject.Landscape = true;
                }
                else
                {
                    PrintObject.Landscape = false;
                }

                // Margin settings from the preference file.
                double left = 100.00;
                double right = 100.00;
                double bottom = 100.00;
                double top = 100.00;

                double.TryParse(GetManager().Resources.PreferenceGet("100103"), out left);
                PrintObject.LeftMargin = left / 100;

                double.TryParse(GetManager().Resources.PreferenceGet("100104"), out right);
                PrintObject.RightMargin = right / 100;

                double.TryParse(GetManager().Resources.PreferenceGet("100101"), out top);
                PrintObject.TopMargin = top / 100;

                double.TryParse(GetManager().Resources.PreferenceGet("100102"), out bottom);
                PrintObject.BottomMargin = bottom / 100;

                // Set the paper type index selection.
                byte indexSelected = 0;
                byte.TryParse(GetManager().Resources.PreferenceGet("100100"), out indexSelected);
                PrintObject.PageSizeListIndex = indexSelected;
            }
            catch (Exception ex)
            {
                ReporterUtil.LogError(ex.ToString(), ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Refreshes the flash drive checklist print dialog.
        /// </summary>
        /// <param name="PrintObject"> Reference to the print object. </param>
        /// <returns> true if the call succeeds else false. </returns>
        public bool RefreshBiopticFlashDriveChecklistPrintDialog(ref NGSolutionGlobals.NGPrint PrintObject)
        {
            try
            {
                // The fixed document sequence for printing.
                PrintObject.DocumentSequence = SingleBarcodeReportObj.LoadFixedReportReport(GlobalEnumerations.ReportTypes.FlashDriveChecklist);
            }
            catch (Exception ex)
            {
                ReporterUtil.LogError(ex.ToString(), ex);
                return false;
            }

            return true;
        }
        #endregion

        #region Statistics Report Methods
        /// <summary>
        /// Initializes and sets the statistics report print dialog.
        /// Creates a statistcs report on a selected page size and sets the resource for printing.
        /// </summary>
        /// <param name="statDataObj"> Statistics report data object. </param>
        /// <param name="PrintObject"> Reference to the print object. </param>
        /// <returns> true | false. </returns>
        public bool InitializeStatisticsReportPrintDialog(NGSolutionGlobals.StatisticsReportData statDataObj, ref NGSolutionGlobals.NGPrint PrintObject)
        {
            try
            {
                StatisticsReportObj.InitStatisticsReport();

                // Initialize the resources for the report.
                ResourceInfo resourceObj = StatisticsReportObj.GetResourceInfo();
                resourceObj.Hyperlink = GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/hyperlink");

                // Set the page size list for the combo box.
                Dictionary<string, PaperType> papersizeList = ((Report)StatisticsReportObj).GetPaperSizeList();
                System.Collections.IEnumerator paperSizeEnumerator = (System.Collections.IEnumerator)papersizeList.GetEnumerator();
                KeyValuePair<string, PaperType> value;

                while (paperSizeEnumerator.MoveNext())
                {
                    value = ((KeyValuePair<string, PaperType>)paperSizeEnumerator.Current);
                    PrintObject.PageSizeList.Add(value.Value.PaperName);
                }

                // Set the object for the orientation.
                int iorientation = 0;
                Int32.TryParse(GetManager().Resources.PreferenceGet("100105"), out iorientation);

                if (iorientation == 1)
                {
                    PrintObject.Landscape = true;
                }
                else
                {
                    PrintObject.Landscape = false;
                }

                // Margin settings from the preference file.
                double left = 100.00;
                double right = 100.00;
                double bottom = 100.00;
                double top = 100.00;

                double.TryParse(GetManager().Resources.PreferenceGet("100103"), out left);
                PrintObject.LeftMargin = left / 100;

                double.TryParse(GetManager().Resources.PreferenceGet("100104"), out right);
                PrintObject.RightMargin = right / 100;

                double.TryParse(GetManager().Resources.PreferenceGet("100101"), out top);
                PrintObject.TopMargin = top / 100;

                double.TryParse(GetManager().Resources.PreferenceGet("100102"), out bottom);
                PrintObject.BottomMargin = bottom / 100;

                // Set the paper type index selection.
                byte indexSelected = 0;
                byte.TryParse(GetManager().Resources.PreferenceGet("100100"), out indexSelected);
                PrintObject.PageSizeListIndex = indexSelected;

                resourceObj.LogoBitmap = NGVendor.VendorInfo.GetImage("PrintLogo");
                StatisticsReportObj.SetResourceInfo(resourceObj);

                // Stats report data.
                StatisticsReportInfo StatisticsReportInfoObj = new StatisticsReportInfo();

                StatisticsReportInfoObj.ScannerName = statDataObj.StatScanner.Model;
                StatisticsReportInfoObj.SerialNumber = statDataObj.StatScanner.SerialNumber;
                StatisticsReportInfoObj.ModelNumber = statDataObj.StatScanner.Model;
                StatisticsReportInfoObj.Firmware = statDataObj.StatScanner.FirmwareDisplayName;
                StatisticsReportInfoObj.TimeStamp = statDataObj.TimeStamp;
                StatisticsReportInfoObj.ScannerBitmap = statDataObj.StatScanner.Plugin.Picture;
                StatisticsReportInfoObj.FirmwareVersion = statDataObj.StatScanner.Plugin.Revision;

                // An empty or null file name gives an empty entry, because Path.GetFileName is
                // only called on a real path.
                if (statDataObj.StatScanner.Filename == "" || statDataObj.StatScanner.Filename == null)
                {
                    StatisticsReportInfoObj.WindowsFileName = "";
                }
                else
                {
                    StatisticsReportInfoObj.WindowsFileName = Path.GetFileName(statDataObj.StatScanner.Filename);
                }

                StatisticsReportInfoObj.PlugInName = statDataObj.StatScanner.Plugin.FullName;
                StatisticsReportInfoObj.Notes = statDataObj.StatScanner.Notes;
                StatisticsReportInfoObj.StatData = statDataObj.StatData;
                StatisticsReportInfoObj.ExpList = statDataObj.ExpList;
                StatisticsReportInfoObj.FooterBitmap = NGVendor.VendorInfo.GetImage("PrintFooterLogo");

                StatisticsReportObj.SetStatisticsInfo(StatisticsReportInfoObj);
                StatisticsReportObj.SetParamInfo(statDataObj.StatScanner);
            }
            catch (Exception ex)
            {
                ReporterUtil.LogError(ex.ToString(), ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Re-initializes the given statistics report on a preferred page size.
        /// Returns the refreshed report to the caller.
        /// </summary>
        /// <param name="statData"> Statistics report data struction. </param>
        /// <param name="PrintObject"> Reference to the print object. </param>
        /// <returns> true | false </returns>
        public bool RefreshStatisticsReportPrintDialog(NGSolutionGlobals.StatisticsReportData statData, ref NGSolutionGlobals.NGPrint PrintObject)
        {
            try
            {
                // Refresh the report view.
                ((Report)StatisticsReportObj).LeftMargin = (int)(PrintObject.LeftMargin * 100);
                ((Report)StatisticsReportObj).RightMargin = (int)(PrintObject.RightMargin * 100);
                ((Report)StatisticsReportObj).TopMargin = (int)(PrintObject.TopMargin * 100);
                ((Report)StatisticsReportObj).BottomMargin = (int)(PrintObject.BottomMargin * 100);
                ((Report)StatisticsReportObj).PageOrientation = PrintObject.Landscape ? (int)PageOrientation.Landscape : (int)PageOrientation.Portrait;
                ((Report)StatisticsReportObj).PaperSizeIndex = PrintObject.PageSizeListIndex;

                PrintObject.Document = null;
                // The statistics document is built from the scanner passed in here, not the one
                // given at initialization.
                PrintObject.Document = StatisticsReportObj.GenerateStatFixedDocumentReport(statData.StatScanner);
            }
            catch (Exception ex)
            {
                ReporterUtil.LogError(ex.ToString(), ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Save the statistics report to the saved file name.
        /// </summary>
        /// <param name="fileName"> Windows file name. </param>
        public void SaveStatisticsReport(String fileName)
        {
            try
            {
                ((Report)StatisticsReportObj).SaveXPSReport(fileName);
            }
            catch (Exception ex)
            {
                ReporterUtil.LogError(ex.ToString(), ex);
            }
        }

        /// <summary>
        /// Prints the statistics report to the user chosen printer. 
        /// </summary>
        public void PrintStatisticsReport()
        {
            ((Report)StatisticsReportObj).PrintReport();
        }
        #endregion

        #region App Update
        #region Public Interface.
        // Public interface to be used by the actual GUI to request for application and plugin updates from the server.

        /// <summary>
        /// Initializes application update service
        /// </summary>
        /// 
        /// <returns>True if service is up and running and is ready for update requests, false otherwise.</returns>
        public bool InitAppUpdateService()
        {
            // The web service has to be configured and its handler delegates created before any
            // check, because the query methods attach these delegates.
            InitWebService(Resources.GetSettingNode("preference/web-service/url"), 
                        Resources.GetSettingNode("preference/web-service/username"), 
                        Resources.GetSettingNode("preference/web-service/password"), Paths.Temp);
            // States are reset before the health check, so a cancel or error from an earlier
            // session cannot affect new requests.
            state.ResetAllStates();
            return CheckWebServiceHealth();
        }

        private void InitWebService(string url, string userName, string password, string tempFolder)
        {
            WebServiceManager wsManger = WebServiceManager.GetWebServiceManager();

            wsManger.TempDownloadFolder = tempFolder;
            wsManger.SetServiceUrl(url);
            wsManger.AuthenticateServer(userName, password);

            // The delegates are created here but attached per request; calling this again replaces
            // them, and any handler still attached to the service stays attached.
            ws_WebServiceQueryStartedEvent = new NGWebServiceManager.WebServiceManager.WebServiceQueryStartedEventHandler(webServiceManager_WebServiceQueryStartedEvent);
            ws_AppUpdateManifestURLAvailableEvent = new NGWebServiceManager.WebServiceManager.URLAvailableEventHandler(webServiceManager_AppUpdateManifestURLAvailableEvent);
            ws_AllPluginsListAvailableEvent = new NGWebServiceManager.WebServiceManager.PluginListAvailableEventHandler(webServiceManager_AllPluginsListAvailableEvent);
            ws_PluginListByFamilyAvailableEvent = new NGWebServiceManager.WebServiceManager.PluginListAvailableEventHandler(webServiceManager_PluginListByFamilyAvailableEvent);
            ws_PluginListByModelAvailableEvent = new NGWebServiceManager.WebServiceManager.PluginListAvailableEventHandler(webServiceManager_PluginListByModelAvailableEvent);
            ws_PluginListByModelandFirmwareVersionAvailableEvent = new NGWebServiceManager.WebServiceManager.PluginListAvailableEventHandler(webServiceManager_PluginListByModelandFirmwareVersionAvailableEvent);
            ws_DownLoadListEvent = new NGWebServiceManager.WebServiceManager.DownLoadListEventHandler(webServiceManager_DownLoadListEvent);
            ws_AppUpdateManifestDownLoadEvent = new NGWebServiceManager.WebServiceManager.DownLoadListEventHandler(webServiceManager_AppUpdateManifestDownLoadEvent);
            ws_DownloadListProgressEvent = new NGWebServiceManager.WebServiceManager.DownloadListProgressEventHandler(webServiceManager_DownloadListProgressEvent);
            ws_LanguageListAvailableEvent = new NGWebServiceManager.WebServiceManager.LanguageListAvailableEventHandler(webServiceManager_LanguageListAvailableEvent);
            ws_ErrorEvent = new NGWebServiceManager.WebServiceManager.OnErrorEventHandler(webServiceManager_ErrorEvent);
        }

        private bool CheckWebServiceHealth()
        {
            return WebServiceManager.GetWebServiceManager().CheckServiceAvailability();
        }

        /// <summary>
        /// Checks all available updates, e.g. application update, new plugins availability and plugin updates
        /// This call is SYNCHRONOUS
        /// For asynchronous call use CheckForAllUpdatesAsync()
        /// </summary>
        /// 
        /// <returns></returns>
        public NGSolutionGlobals.WebUpdates CheckForAllUpdates()
        {
            return CheckForUpdates(NGSolutionGlobals.GlobalEnumerations.WebUpdateFileTypes.ALL);
        }

        /// <summary>
        /// Checks for all available updates, e.g. application updates, new plugins availability and plugin updates
        /// This call is ASYNCHRONOUS
        /// </summary>
        /// Results are delivered through the delegate subscription in NGEvents.cs
        /// 
        /// <returns></returns>
        public void CheckForAllUpdatesAsync()
        {
            // A new thread is started for each call with nothing to stop overlap; results arrive
            // only through the NGEvents completion events.
            ParameterizedThreadStart threadDelegate = new ParameterizedThreadStart(CheckForUpdatesForAsyncCalls);
            Thread checkUpdatesThread = new Thread(threadDelegate);
            checkUpdatesThread.Start(NGSolutionGlobals.GlobalEnumerations.WebUpdateFileTypes.ALL);
        }
        
        /// <summary>
        /// Checks for all available updates for all plugins, e.g. new plugins availability and plugin updates
        /// This call is ASYNCHRONOUS
        /// </summary>
        /// Results are delivered through the delegate subscription in NGEvents.cs
        /// 
        /// <returns></returns>
        public void CheckForNewAndUpdatedPlugInsAsync()
        {
            ParameterizedThreadStart threadDelegate = new ParameterizedThreadStart(CheckForUpdatesForAsyncCalls);
            Thread checkUpdatesThread = new Thread(threadDelegate);
            checkUpdatesThread.Start(NGSolutionGlobals.GlobalEnumerations.WebUpdateFileTypes.PLUGIN);
        }

        /// <summary>
        /// Checks for all available plugin updates for a selected scanner family,
        /// e.g. new plugins availability and plugin updates
        /// This call is ASYNCHRONOUS
        /// </summary>
        /// Results are delivered through the delegate subscription in NGEvents.cs
        /// 
        /// <returns></returns>
        /// <param name="scannerFamily">Scanner family to check plugin availablity for</param>
        public void CheckPlugInsUpdatesForScnFamilyAsync(string scannerFamily)
        {
            // Each query dictionary holds one entry per field; Add throws if the same field is
            // added twice.
            Dictionary<PlugInQueryField, string> queryParams = new Dictionary<PlugInQueryField, string>();
            queryParams.Add(PlugInQueryField.FAMILY, scannerFamily);

            ParameterizedThreadStart threadDelegate = new ParameterizedThreadStart(CheckPlugInsUpdatesByQueryForAsyncCalls);
            Thread checkUpdatesThread = new Thread(threadDelegate);
            checkUpdatesThread.Start(queryParams);
        }

        /// <summary>
        /// Checks for all available plugin updates for a selected scanner model,
        /// e.g. new plugins availability and plugin updates
        /// This call is ASYNCHRONOUS
        /// </summary>
        /// Results are delivered through the delegate subscription in NGEvents.cs
        /// 
        /// <returns></returns>
        /// <param name="scannerModel">Scanner model to check plugin availablity for</param>
        public void CheckPlugInsUpdatesForScnModelAsync(string scannerModel)
        {
            Dictionary<PlugInQueryField, string> queryParams = new Dictionary<PlugInQueryField, string>();
            queryParams.Add(PlugInQueryField.MODEL, scannerModel);

            ParameterizedThreadStart threadDelegate = new ParameterizedThreadStart(CheckPlugInsUpdatesByQueryForAsyncCalls);
            Thread checkUpdatesThread = new Thread(threadDelegate);
            checkUpdatesThread.Start(queryParams);
        }

        /// <summary>
        /// Checks for all available plugin updates for a selected scanner model with a given 
        /// firmware version, e.g. new plugins availability and plugin updates
        /// This call is ASYNCHRONOUS
        /// </summary>
        /// Results are delivered through the delegate subscription in NGEvents.cs
        /// 
        /// <returns></returns>
        /// <param name="scannerModel">Scanner model to check plugin availablity for</param>
        /// <param name="scannerFirmware">Scanner firmware version to search plugin availability for</param>
        public void CheckPlugInsUpdatesForScnFirmwareAsync(string scannerModel, string scannerFirmware)
        {
            Dictionary<PlugInQueryField, string> queryParams = new Dictionary<PlugInQueryField, string>();
            queryParams.Add(PlugInQueryField.MODEL, scannerModel);
            queryParams.Add(PlugInQueryField.FIRMWARE, scannerFirmware);

            ParameterizedThreadStart threadDelegate = new ParameterizedThreadStart(CheckPlugInsUpdatesByQueryForAsyncCalls);
            Thread checkUpdatesThread = new Thread(threadDelegate);
            checkUpdatesThread.Start(queryParams);
        }

        /// <summary>
        /// Downloads new plugins from the WebUpdate service.
        /// This call is ASYNCHRONOUS
        /// Results are delivered through the delegate subscription in NGEvents.cs
        /// </summary>
        /// <param name="pluginList">Scanner plugin list to download</param>
        public void DownloadPlugInsAsync(List<ScannerPlugInVersion> pluginList)
        {
            WebUpdates updateList = new WebUpdates();
            updateList.NewPlugins = pluginList;
            DownloadUpdatesAsync(updateList, NGSolutionGlobals.GlobalEnumerations.WebUpdateFileTypes.NEW_PLUGIN);
        }

        /// <summary>
        /// Downloads new application updates from the WebUpdate service.
        /// This call is ASYNCHRONOUS
        /// Results are delivered through the delegate subscription in NGEvents.cs
        /// </summary>
        /// <param name="appUpdateList">Application update list to download</param>
        public void DownloadAppUpdatesAsync(List<NGSolutionGlobals.ApplicationUpdate> appUpdateList)
        {
            WebUpdates updateList = new NGSolutionGlobals.WebUpdates();
            updateList.ApplicationUpdates = appUpdateList;
            DownloadUpdatesAsync(updateList, NGSolutionGlobals.GlobalEnumerations.WebUpdateFileTypes.APPLICATION);
        }

        /// <summary>
        /// Installs all application and plugin updates that has been previously downloaded.
        /// This call is ASYNCHRONOUS
        /// Results are delivered through the delegate subscription in NGEvents.cs
        /// </summary>
        /// <param name="appUpdateList">Application update list to install</param>
        public void InstallAppUpdatesAsync(List<NGSolutionGlobals.ApplicationUpdate> appUpdateList)
        {
            InstallUpdatesAsync(appUpdateList, NGSolutionGlobals.GlobalEnumerations.WebUpdateFileTypes.APPLICATION);
        }

        /// <summary>
        /// Installs all application and plugin updates that has been previously downloaded.
        /// This call is ASYNCHRONOUS
        /// Results are delivered through the delegate subscription in NGEvents.cs
        /// </summary>
        /// <param name="pluginList">Sscanner plugin list to install</param>
        public void InstallPlugInsAsync(List<ScannerPlugInVersion> pluginList)
        {
            InstallUpdatesAsync(pluginList, NGSolutionGlobals.GlobalEnumerations.WebUpdateFileTypes.PLUGIN);
        }

        /// <summary>
        /// Cancels update in progress.
        /// This function will only cancel an active update process,
        /// it has no effect if called when CheckForUpdates, DownloadUpdates or InstallUpdates are not executing.
        /// </summary>
        /// 
        /// <returns></returns>
        public void CancelUpdateProcess()
        {
            // All three cancels are always called; each one acts only on a process that is
            // running.
            CancelWebQuery();        
            CancelWebDownloads();    
            CancelInstallation();   
        }

        #region App Upgrade Related Public Calls

        /// <summary>
        /// Restarts the application to allow any application components to be upgraded.
        /// </summary>
        public void RestartForAppComponentUpgrade()
        {
            // This only sets a flag, so the restart happens when the application exits.
            RestartOnApplicationExit = true;
        }

        #endregion

        /// <summary>
        /// Writes the activity report of a check for updates to the temp folder and opens it in Notepad.
        /// </summary>
        /// <param name="updates">Updates found by the check.</param>
        public void ShowCheckForUpdatesActivityReport(ref NGSolutionGlobals.WebUpdates updates)
        {
            // The report file is overwritten on every call, and Notepad opens it asynchronously
            // without waiting.
            GenerateCheckForUpdatesActivityReport(updates, Paths.Temp + "\\CheckForUpdateActivityReport.txt");
            Process.Start("notepad.exe", Paths.Temp + "\\CheckForUpdateActivityReport.txt");
        }

        /// <summary>
        /// Checks whether the drive the application runs from has enough free space for the given updates.
        /// </summary>
        /// <param name="updates">Application and plugin updates to be downloaded and installed.</param>
        /// <returns>True if there is enough free space, false otherwise.</returns>
        public bool IsDiskSpaceAvailableForUpdates(NGSolutionGlobals.WebUpdates updates)
        {
            bool spaceAvailable = false;
            // Free space is measured on the root drive of the startup folder, not on the temp
            // download folder.
            long freeSpace = new DriveInfo(new DirectoryInfo(System.Windows.Forms.Application.StartupPath).Root.Name).AvailableFreeSpace;

            List<ScannerPlugInVersion> plugins = new List<ScannerPlugInVersion>();
            // AddRange throws if NewPlugins or PluginUpdates is null, so callers must pass lists
            // even when they are empty.
            plugins.AddRange(updates.NewPlugins);
            plugins.AddRange(updates.PluginUpdates);

            // Each plugin is counted three times its size, the first plugin twice more, and
            // application updates once. Example: one app update of 10 MB and plugins of 4 MB and 6
            // MB give 10 + 30 + 8 = 48 MB before the margin.
            long requiredSpace = GetTotalAppUpdatesSize(updates.ApplicationUpdates) + GetTotalPlugInsSize(plugins) * 3L;
            if (plugins.Count != 0)
            {
                requiredSpace += plugins.First().Size * 2L;
            }

            // Add a 10 percent margin.
            requiredSpace += requiredSpace != 0L ? Math.Abs(requiredSpace * 10L / 100L) : 0L;

            // The comparison is strict, so free space exactly equal to the requirement still
            // reports false.
            if (requiredSpace < freeSpace)
            {
                spaceAvailable = true;
            }

            return spaceAvailable;
        }
        #endregion Public interface.        

        #region Internal Methods

        /// <summary>
        /// Executes all updates query to find application and plugin updates for a given scanner family, model, and firmware version.
        /// This function assumes that system has all scanner information already downloaded there. Returned WebUpdates contain a list of latest 
        /// application and plugin updates.
        /// </summary>   
        /// <param name="updateType">Type of availalble update information that needs to be returned.</param>
        /// <returns></returns>
        private void CheckForUpdatesForAsyncCalls(object updateType)
        {
            CheckForUpdates((NGSolutionGlobals.GlobalEnumerations.WebUpdateFileTypes)updateType);
        }

        /// <summary>
        /// Executes all updates query to find application and plugin updates for a given scanner family, model, and firmware version.
        /// This function assumes that system has all scanner information already downloaded there. Returned WebUpdates contain a list of latest 
        /// application and plugin updates.
        /// </summary>   
        /// <param name="updateType">Type of availalble update information that needs to be returned.</param>
        /// <returns></returns>
        private NGSolutionGlobals.WebUpdates CheckForUpdates(NGSolutionGlobals.GlobalEnumerations.WebUpdateFileTypes updateType)
        {
            // by default it is invalid result. needs to be set to true if the query is valid
            WebUpdates updates = new NGSolutionGlobals.WebUpdates();
            // A cancel flag left over from an earlier query is reported as CANCELED and then
            // cleared, so the next request runs normally.
            if (state.WebQueryCancelled)
            {
                // This means that the click stream resulted in user trying to check for updates immediately 
                // after having cancelled a query - which is a race condition.
                // Admittedly by the time control reaches here, user pressed check for updates after cancelling.
                CheckForUpdatesCompleteEventArgs canceledArgs = new CheckForUpdatesCompleteEventArgs(GlobalEnumerations.CheckForUpdatesReturnCodes.CANCELED);
                NGEvents.GetManager().CheckForUpdateCompleteEventRaiser(canceledArgs);
                state.ResetWebQueryState();
                return updates;
            }

            switch (updateType)
            {
                // Plugin Updates
                case NGSolutionGlobals.GlobalEnumerations.WebUpdateFileTypes.PLUGIN:
                    updates = getAllPluginUpdates();
                    updates.CurrentType = NGSolutionGlobals.GlobalEnumerations.WebUpdateFileTypes.PLUGIN;
                    break;
                // Application Updates
                case NGSolutionGlobals.GlobalEnumerations.WebUpdateFileTypes.APPLICATION:
                    updates = getApplicationUpdates();
                    updates.CurrentType = NGSolutionGlobals.GlobalEnumerations.WebUpdateFileTypes.APPLICATION;
                    break;
                // All updates
                case NGSolutionGlobals.GlobalEnumerations.WebUpdateFileTypes.ALL:
                    // For ALL, plugin results are merged only when both queries succeed; if the
                    // plugin query fails, the application result keeps IsValid true and keeps its
                    // APPLICATION type.
                    updates = getApplicationUpdates();
                    if (updates.IsValid)
                    {
                        NGSolutionGlobals.WebUpdates pluginUpdates = getAllPluginUpdates();
                        if (pluginUpdates.IsValid)
                        {
                            updates.NewPlugins = pluginUpdates.NewPlugins;
                            updates.PluginUpdates = pluginUpdates.PluginUpdates;
                            updates.CurrentType = GlobalEnumerations.WebUpdateFileTypes.ALL;
                        }
                    }
                    break;
                default:
                    break;
            }
            
            // Cancel takes priority over error, and error over no updates; each raises its own
            // completion event.
            if (!updates.IsValid && state.CancelState)
            {
                CheckForUpdatesCompleteEventArgs canceledArgs = new CheckForUpdatesCompleteEventArgs(GlobalEnumerations.CheckForUpdatesReturnCodes.CANCELED);
                NGEvents.GetManager().CheckForUpdateCompleteEventRaiser(canceledArgs);
            }
            else if (!updates.IsValid && state.ErrorState)
            {
                CheckForUpdatesCompleteEventArgs errorArgs = new CheckForUpdatesCompleteEventArgs(GlobalEnumerations.CheckForUpdatesReturnCodes.CONNECTION_ERROR);
                NGEvents.GetManager().CheckForUpdateCompleteEventRaiser(errorArgs);
            }
            else if (!updates.IsValid)   // invalid updates returned after updates are not cancelled and not in error
            {
                // more than likely no updates available on AppUpdate Service
                CheckForUpdatesCompleteEventArgs noUpdatesArgs = new CheckForUpdatesCompleteEventArgs(GlobalEnumerations.CheckForUpdatesReturnCodes.NO_UPDATES);
                NGEvents.GetManager().CheckForUpdateCompleteEventRaiser(noUpdatesArgs);
            }
            
            // reset web state (to clear error/cancel) so next request can be processed
            state.ResetWebQueryState();
            state.ResetWebDownloadState();

            // return valid updates
            if (updates.IsValid)
            {
                CheckForUpdatesCompleteEventArgs args = new CheckForUpdatesCompleteEventArgs(updates.ApplicationUpdates, updates.NewPlugins, updates.PluginUpdates, GlobalEnumerations.CheckForUpdatesReturnCodes.SUCCESS);
                NGEvents.GetManager().CheckForUpdateCompleteEventRaiser(args);
            }
            return updates;
        }
        
        /// <summary>
        /// Executes an application only update query
        /// </summary>        
        /// 
        /// <returns></returns>
        private NGSolutionGlobals.WebUpdates getApplicationUpdates()
        {
            WebUpdates webUpdates = new WebUpdates();
            if (state.WebQueryCancelled)
            {
                // exit out of the check for updates function at quick as possible for user responsiveness
                return webUpdates;
            }
            
            // get the webservice manager, hook up a web service call to call back once the file is ready
            WebServiceManager ws = WebServiceManager.GetWebServiceManager();
            lock (appUpdateManifest)
            {
                ws.AppUpdateManifestURLAvailableEvent += ws_AppUpdateManifestURLAvailableEvent;
                ws.GetAppUpdateManifestFileURL();
                // wait for the event to tell me a call has completed, releases the lock automatically while waiting
                Monitor.Wait(appUpdateManifest);
                // The handler is detached after every wait so that repeated checks never stack
                // duplicate subscriptions on the shared service manager.
                ws.AppUpdateManifestURLAvailableEvent -= ws_AppUpdateManifestURLAvailableEvent;
            
                // check the state to make sure that we are not in cancel or error state prior to going forward
                if (state.WebQueryCancelled || state.WebQueryError)
                {
                    return webUpdates;
                }
            }// lock

            // if we've come here it means we have a download URL in the global AppManifestDownloadURL
            if (!downloadAppUpdateManifest(this.appUpdateManifestDownloadURL, APP_UPDATE_MANIFEST_FILE))
            {
                return webUpdates;
            }
            // at this point we should have app_update.xml file downloaded, update it into the in memory structure
            if (!appUpdateManifest.LoadManifest(APP_UPDATE_MANIFEST_FILE))
            {
                // A manifest that cannot be parsed is recorded as a web query error, so the caller
                // reports CONNECTION_ERROR rather than NO_UPDATES.
                state.WebQueryError = true;
                return webUpdates;
            }
            // at this point we have an updatedApp Manifest in memory - filter out updates that are not applicable to the current running version
            if (!filterForUpdatedAppComponentsOnThisVersion(ref appUpdateManifest))
            {
                state.WebQueryError = true;
                return webUpdates;
            }

            // simply load up the resulting filtered list (may be empty)
            webUpdates.ApplicationUpdates = appUpdateManifest.FileUpdates;
            webUpdates.CurrentType = NGSolutionGlobals.GlobalEnumerations.WebUpdateFileTypes.APPLICATION;
            webUpdates.IsValid = true;

            return webUpdates;
        }

        /// <summary>
        /// Filters application updates based on what version of the scanner is running.
        /// Application Manifest version is on the long number format (3.1.7.24356), thus it is trivial to 
        /// filter out based on the version number. If app manifest version is less than or equal to current version
        /// then no updates will be returned. If manifest version is greater than current version, then application updates
        /// will be returned.
        /// </summary>
        /// <param name="appUpdateManifest"></param>
        /// <returns></returns>
        private bool filterForUpdatedAppComponentsOnThisVersion(
            ref NGSolutionGlobals.NGAppUpdateManifest appUpdateManifest)
        {
            // Get the versions so they can be compared
            string updateManifestVersion = appUpdateManifest.Version;
            // The running version is built as version number plus build number, so the manifest
            // version must have the same dotted layout to match exactly.
            string appVersion = GetApplicationVersionNumber() + "." + GetApplicationBuildNumber();
            
            // No updates when the manifest is for the version that is already running.
            if (updateManifestVersion.Trim() == appVersion.Trim()) 
            {
                appUpdateManifest.FileUpdates.Clear();
            }
            
            try
            {
                Version currentVersion = new Version(GetApplicationVersionNumber() + "." + GetApplicationBuildNumber());                
                Version manifestVersion = new Version(appUpdateManifest.Version);
                if (manifestVersion < currentVersion ) appUpdateManifest.FileUpdates.Clear();
            }
            catch (System.Exception)
            {
                // An unparsable version string on either side clears all updates instead of
                // failing the check.
                appUpdateManifest.FileUpdates.Clear();
            }

            // At this point the manifest contains the list of app component updates filtered for version.

            // now go through each of the available updates in the manifest and do an md5 check for it to be applicable
            if (appUpdateManifest.FileUpdates.Count != 0)
            {
                // The loop walks a copy so items can be removed from FileUpdates without
                // invalidating the enumerator.
                List<NGSolutionGlobals.ApplicationUpdate> fileUpdatesCopy = new List<ApplicationUpdate>();
                fileUpdatesCopy.AddRange(appUpdateManifest.FileUpdates);
                
                try
                {
                    // go through each of available file updates, and compare md5 checksum with the local version
                    foreach (NGSolutionGlobals.ApplicationUpdate appUpdate in fileUpdatesCopy)
                    {
                        // Target files that do not exist locally always stay in the update list.
                        FileInfo fileInfo = new FileInfo(appUpdate.AbsoluteTargetPath);
                        if (fileInfo.Exists)
                        {
                            // if md5 checksums are the same, remove the update, as it's already up on the scanner
                            if (appUpdate.CheckSum.ToLower().Trim() == GetFileMD5HashHEX(fileInfo))
                            {
                                appUpdateManifest.FileUpdates.Remove(appUpdate);
                            }
                        }
                    }
                }
                catch (System.Exception)
                {
                    // Any read or hash failure fails the whole filter, and the caller marks the
                    // query as an error.
                    return false;
                }                
            }
            
            // save the manifest to the same file after potentially removing components
            try
            {
                // The filtered manifest overwrites the downloaded file, so later steps read only
                // the components that are still needed.
                appUpdateManifest.SaveManifest(APP_UPDATE_MANIFEST_FILE);
            }
            catch (System.Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Executes plugin update query that checks for all available plugins, including new and updated for the scanner
        /// </summary>        
        /// 
        /// <returns></returns>
        private NGSolutionGlobals.WebUpdates getAllPluginUpdates()
        {
            WebUpdates webUpdates = new WebUpdates();
            if (state.WebQueryCancelled)
            {
                // exit out of the check for updates function at quick as possible for user responsiveness
                return webUpdates;
            }

            // get the webservice manager, hook up a web service call to call back once the file is ready
            WebServiceManager ws = WebServiceManager.GetWebServiceManager();
            lock (allPlugins)
            {
                // fetch the list of all plugins
                ws.AllPluginsListAvailableEvent += ws_AllPluginsListAvailableEvent;
                ws.GetAllPlugins();                
                // This wait works like the manifest wait; the handler must pulse allPlugins, and
                // the list is filtered while the lock is still held.
                Monitor.Wait(allPlugins);
                ws.AllPluginsListAvailableEvent -= ws_AllPluginsListAvailableEvent;
                // On cancel or error, an empty result with IsValid false is returned, and
                // CheckForUpdates turns it into a CANCELED or CONNECTION_ERROR event.
                if (state.WebQueryCancelled || state.WebQueryError)
                {
                    return webUpdates;
                }

                // filter from the retrieved AllPlugins whatever's new or updated                 
                WebUpdates tmpPluginUpdates = filterForNewAndUpdatedPlugins(allPlugins);
                // update these into the current WebUpdates
                webUpdates.NewPlugins = tmpPluginUpdates.NewPlugins;
                webUpdates.PluginUpdates = tmpPluginUpdates.PluginUpdates;
            }//lock
            
            webUpdates.CurrentType = NGSolutionGlobals.GlobalEnumerations.WebUpdateFileTypes.PLUGIN;
            webUpdates.IsValid = true;
            return webUpdates;
        }

        #endregion Internal Methods
        #endregion App Update
    }
}
