/*
 * Drives four staging report objects held by ApplicationManager: StagingReportObj plus the scanner
 * list, online scanner list and offline scanner list objects. Each Initialize method sets up one
 * report object and fills the caller's NGPrint with paper names, margins (stored preference values
 * divided by 100), a page size index and a landscape flag. Each Refresh method turns the scanners
 * in a ReportConfigData into ScannerStagingInfo rows, copies the NGPrint margins (times 100),
 * orientation and paper index back into the report object, and stores a newly generated fixed
 * document in PrintObject.Document. Print and Save methods pass straight to the same objects, so
 * they act on whatever earlier Initialize and Refresh calls left there. Initialize and Refresh log
 * failures and return false, Save methods log write failures without throwing, and Print methods
 * let exceptions through.
 */
using System;
using System.Collections.Generic;

namespace DorriLia
{
    public partial class ApplicationManager : NGSolutionGlobals.IScannerDataProvider
    {
        /// <summary>
        /// Refreshes the print document of the staging report
        /// </summary>
        /// <param name="ReportData">Report data</param>
        /// <param name="PrintObject">Print Object</param>  
        /// <returns>Success or Failure</returns>
        public bool RefreshStagingReportPrintDialog(NGSolutionGlobals.ReportConfigData ReportData, ref NGSolutionGlobals.NGPrint PrintObject)
        {
            // Any exception from the row copy, the margin settings or document generation is
            // logged and becomes a false return; true is returned only after the whole try block
            // has run.
            try
            {

                // SummaryInfo is created fresh on each call and carries only the print time stamp
                // and the footer image to the report.
                NGReporter.SummaryReportInfo SummaryInfo = new NGReporter.SummaryReportInfo();

                 // Date and time are formatted separately with the current culture's short date
                 // ("d") and short time ("t") patterns and joined by a single space, so the
                 // printed stamp follows the user's regional settings.
                 SummaryInfo.FilePrintDate = System.DateTime.Now.ToString("d", System.Globalization.DateTimeFormatInfo.CurrentInfo) + " " + System.DateTime.Now.ToString("t", System.Globalization.DateTimeFormatInfo.CurrentInfo);



                // The report info is taken from StagingReportObj, filled in below, and handed back
                // through SetStagingReportInfo once every field is set.
                NGReporter.StagingReportInfo StagingReportInfoObj = StagingReportObj.GetStagingReportInfo();

                // Clearing before the loop makes the list end up with exactly one row per item of
                // ReportData.ReportScanItem from this call, with no rows left from an earlier
                // refresh.
                StagingReportInfoObj.StagingScannerList.Clear();


                // Rows are added in the same order as ReportScanItem; an empty ReportScanItem
                // gives an empty list but still produces a document.
                for (int i = 0; i < ReportData.ReportScanItem.Count; i++)
                {

                    NGReporter.ScannerStagingInfo ScannerStagingInfoObj = new NGReporter.ScannerStagingInfo();

                    // SPCIScanner items take this branch; every other item is cast to RSMScanner,
                    // so an item of any third type throws InvalidCastException and the catch turns
                    // the whole refresh into a false return.
                    if (ReportData.ReportScanItem[i] is NGSolutionGlobals.SPCIScanner)
                    {
                        NGSolutionGlobals.SPCIScanner scanner = (NGSolutionGlobals.SPCIScanner)ReportData.ReportScanItem[i];

                        // For an SPCIScanner the family, host, serial and model columns stay empty
                        // strings; only the dates, firmware, config, activity and status come from
                        // the scanner.
                        ScannerStagingInfoObj.scannerFamily = "";
                        ScannerStagingInfoObj.HostName = "";
                        ScannerStagingInfoObj.serialNumber = "";
                        ScannerStagingInfoObj.modelNumber = "";

                        ScannerStagingInfoObj.DateTimeStamp = scanner.DateTimeStamp;
                        ScannerStagingInfoObj.DateofManufacture = scanner.DateOfManufacture;
                        ScannerStagingInfoObj.DateofEProg = scanner.DateofEProgramming;
                        ScannerStagingInfoObj.FirmwareVersion = scanner.Firmware;
                        ScannerStagingInfoObj.ConfigFileName = scanner.ConfigName;
                        ScannerStagingInfoObj.ConfigFileVersion = scanner.ConfigFileVersion;
                        ScannerStagingInfoObj.Activity = scanner.Activity;
                        ScannerStagingInfoObj.Status = scanner.Status;

                        StagingReportInfoObj.StagingScannerList.Add(ScannerStagingInfoObj);

                    }
                    else
                    {
                        // The cast has no type check of its own; it relies on the SPCIScanner test
                        // above having sent every SPCIScanner elsewhere.
                        NGSolutionGlobals.RSMScanner scanner = (NGSolutionGlobals.RSMScanner)ReportData.ReportScanItem[i];

                        // Family is read through PlugIn, so a scanner whose PlugIn is null throws
                        // here and the refresh returns false.
                        ScannerStagingInfoObj.scannerFamily = scanner.PlugIn.Family.ToString();
                        // A null HostIPAddress becomes an empty host name instead of a
                        // NullReferenceException from ToString.
                        if (scanner.HostIPAddress != null)
                            ScannerStagingInfoObj.HostName = scanner.HostIPAddress.ToString();
                        else
                            ScannerStagingInfoObj.HostName = "";

                        ScannerStagingInfoObj.serialNumber = scanner.SerialNumber;
                        ScannerStagingInfoObj.modelNumber = scanner.Model;

                        // In this report both scanner kinds carry DateTimeStamp; the scanner list
                        // refreshes further down leave it unset.
                        ScannerStagingInfoObj.DateTimeStamp = scanner.DateTimeStamp;
                        ScannerStagingInfoObj.DateofManufacture = scanner.DateOfManufacture;
                        ScannerStagingInfoObj.DateofEProg = scanner.DateofEProgramming;
                        ScannerStagingInfoObj.FirmwareVersion = scanner.Firmware;
                        ScannerStagingInfoObj.ConfigFileName = scanner.ConfigName;
                        ScannerStagingInfoObj.ConfigFileVersion = scanner.ConfigFileVersion;
                        ScannerStagingInfoObj.Activity = scanner.Activity;
                        ScannerStagingInfoObj.Status = scanner.Status;

                        StagingReportInfoObj.StagingScannerList.Add(ScannerStagingInfoObj);
                    }
                }


                // scannerCnt comes from ReportData.ScannerTotal, not from the number of rows just
                // added, so the printed count and the row count can differ.
                StagingReportInfoObj.scannerCnt = ReportData.ScannerTotal;
                // Session start and end values and the error count are set only in this staging
                // report; the scanner list refreshes set Filter instead.
                StagingReportInfoObj.SessionStart = ReportData.SessionStart;
                StagingReportInfoObj.SessionStartDate = ReportData.SessionStartDate;
                StagingReportInfoObj.SessionEndDate = ReportData.SessionEndDate;
                StagingReportInfoObj.SessionEnd = ReportData.SessionEnd;
                StagingReportInfoObj.errors = ReportData.Errors;
                // The footer image is looked up on every refresh rather than once at
                // initialization.
                SummaryInfo.FooterBitmap = NGVendor.VendorInfo.GetImage("PrintFooterLogo");

                // PrintObject margins are fractions (a preference value divided by 100 in the
                // Initialize methods); multiplying by 100 and casting gives whole hundredths
                // truncated toward zero, so 0.75 becomes 75 and 0.755 also becomes 75.
                StagingReportObj.LeftMargin = (int)(PrintObject.LeftMargin * 100);
                StagingReportObj.RightMargin = (int)(PrintObject.RightMargin * 100);
                StagingReportObj.TopMargin = (int)(PrintObject.TopMargin * 100);
                StagingReportObj.BottomMargin = (int)(PrintObject.BottomMargin * 100);
                // Landscape maps to PageOrientation 1 and portrait to 0, the same encoding the
                // Initialize methods read back into PrintObject.Landscape.
                if (PrintObject.Landscape == true)
                    StagingReportObj.PageOrientation = 1;
                else
                    StagingReportObj.PageOrientation = 0;
                // Both info objects are handed to the report only after all their fields are
                // filled, just before the document is generated from them.
                StagingReportObj.SetStagingReportInfo(StagingReportInfoObj);
                StagingReportObj.SetSummaryInfo(SummaryInfo);

                // The paper index chosen in the dialog is passed on as an int and is the position
                // in the name list that the Initialize methods built.
                StagingReportObj.PaperSizeIndex = (int)PrintObject.PageSizeListIndex;


                // Setting Document to null first means a throw inside GenerateFixedDocumentReport
                // leaves the caller with no document rather than the previous one; because
                // PrintObject is passed by ref, the caller's variable sees both assignments.
                PrintObject.Document = null;
                PrintObject.Document = StagingReportObj.GenerateFixedDocumentReport();


            }
            catch (Exception e)
            {
                // The full exception text goes to the reporter log; the caller learns only that
                // the call returned false.
                NGReporter.ReporterUtil.LogError(e.ToString(), e);

                return false;
            }

            return true;
        }



        /// <summary>
        /// Initializes the print dialog for the staging report
        /// </summary>
        /// <param name="PrintObject">print object</param>
        /// <returns>Success or Failure</returns>
        public bool InitializeStagingReportPrintDialog(ref NGSolutionGlobals.NGPrint PrintObject)
        {
           // Any exception during setup is logged and reported as false; otherwise the method
           // returns true after the resource info is handed back.
           try
            {
                // The report is initialized before orientation is set, and the paper list,
                // margins, logo and CSV flag are all configured after this call.
                StagingReportObj.InitStagingReport();
                // The report starts in landscape (1); the check below copies the report's
                // orientation into PrintObject.Landscape.
                StagingReportObj.PageOrientation = 1;

                Dictionary<string, NGReporter.PaperType> tmpPaperSizeList = StagingReportObj.GetPaperSizeList();
                
                // Paper names are appended to PrintObject.PageSizeList in the dictionary's
                // enumeration order without clearing it, so each call adds a full set of names
                // after whatever the list already holds.
                foreach (KeyValuePair<string, NGReporter.PaperType> p in tmpPaperSizeList)
                {
                    PrintObject.PageSizeList.Add(p.Value.PaperName);
                }

                if (StagingReportObj.PageOrientation == 1)
                    PrintObject.Landscape = true;
                else
                    PrintObject.Landscape = false;

                double lmReportSetting = 100;
                double rmReportSetting = 100;
                double tmReportSetting = 100;
                double bmReportSetting = 100;

                // Each margin preference is read as text and divided by 100 into a fraction: "50"
                // gives 0.5 and "125" gives 1.25. Text that does not parse makes TryParse write 0,
                // so that margin becomes 0.
                double.TryParse(GetManager().Resources.PreferenceGet("100103"), out lmReportSetting);
                PrintObject.LeftMargin = lmReportSetting / 100;

                double.TryParse(GetManager().Resources.PreferenceGet("100104"), out rmReportSetting);
                PrintObject.RightMargin = rmReportSetting / 100;

                double.TryParse(GetManager().Resources.PreferenceGet("100101"), out tmReportSetting);
                PrintObject.TopMargin = tmReportSetting / 100;

                double.TryParse(GetManager().Resources.PreferenceGet("100102"), out bmReportSetting);
                PrintObject.BottomMargin = bmReportSetting / 100;


                byte TmpPageSizeIndex = 0;
                // byte.TryParse accepts only 0 to 255: "3" selects the fourth paper name, while
                // "300", "-1" or text that does not parse give 0, the first name in the list.
                byte.TryParse(GetManager().Resources.PreferenceGet("100100"), out TmpPageSizeIndex);
                PrintObject.PageSizeListIndex = TmpPageSizeIndex;
                // The resource info is read from the report, given the print logo, and handed back
                // through setResourceInfo at the end.
                NGReporter.ResourceInfo Resource = StagingReportObj.GetResourceInfo();
                Resource.LogoBitmap = NGVendor.VendorInfo.GetImage("PrintLogo");

                bool ShowCSVTitle = true;
                
                // bool.TryParse writes false when parsing fails, so this reset keeps the title row
                // visible when the setting is missing or malformed; only a value that parses as
                // "false" (in any letter case) hides it.
                if (!bool.TryParse(GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/show-csv-title"), out ShowCSVTitle))
                    ShowCSVTitle = true;
                StagingReportObj.CSVTitleRowVisable = ShowCSVTitle;
                
                // Handing the resource back last means the logo is in place before the method
                // reports success.
                StagingReportObj.setResourceInfo(Resource);
                
                return true;
           }
            catch (Exception e)
            {
                // As in the refresh methods, the exception is logged and the caller only gets
                // false.
                NGReporter.ReporterUtil.LogError(e.ToString(), e);
                return false;
            }

        }

        /// <summary>
        /// Has no try/catch, so an exception from PrintReport reaches the caller, unlike the Save
        /// methods.
        /// </summary>
        public void PrintStagingReport()
        {
            StagingReportObj.PrintReport();
        }

        public void SaveStagingReport(string fileName)
        {
            // Any exception from saving is logged and the method returns normally; a null fileName
            // also ends up in this catch through the exception from EndsWith.
            try
            {
                // EndsWith here ignores case, so a name ending in ".CSV" is saved as CSV. Every
                // name without a ".csv" ending is saved as RTF.
                if (fileName.EndsWith(".csv", StringComparison.OrdinalIgnoreCase))
                {
                    StagingReportObj.SaveCSVReport(fileName);
                }
                else
                {
                    StagingReportObj.SaveRTFReport(fileName);
                }
            }
            catch (Exception e)
            {
                // The caller gets no signal that the save failed beyond the log entry.
                NGReporter.ReporterUtil.LogError(e.ToString(), e);
            }
        }

        /// <summary>
        /// Writes CSV whatever the file name's extension, so "report.rtf" still receives CSV
        /// content.
        /// </summary>
        public void SaveCSVStagingReport(string fileName)
        {
            try
            {
                StagingReportObj.SaveCSVReport(fileName);
            }
            catch (Exception e)
            {
                // Failures are logged only; the method has no return value to report them.
                NGReporter.ReporterUtil.LogError(e.ToString(), e);
            }
        }

        /// <summary>
        /// Copies rows as the staging report refresh does, but into StagingScannerListReportObj,
        /// without DateTimeStamp, host names or session fields, and with Filter taken from
        /// ReportData.
        /// </summary>
        public bool RefreshStagingScannerListReportPrintDialog(NGSolutionGlobals.ReportConfigData ReportData, ref NGSolutionGlobals.NGPrint PrintObject)
        {
            try
            {

                // The report info belongs to the scanner list object, so this refresh fills a
                // different object from StagingReportObj's.
                NGReporter.StagingReportInfo StagingReportInfoObj = StagingScannerListReportObj.GetStagingReportInfo();

                // A fresh summary object again carries only the print stamp and footer image.
                NGReporter.SummaryReportInfo SummaryInfo = new NGReporter.SummaryReportInfo();

                SummaryInfo.FilePrintDate = System.DateTime.Now.ToString("d", System.Globalization.DateTimeFormatInfo.CurrentInfo) + " " + System.DateTime.Now.ToString("t", System.Globalization.DateTimeFormatInfo.CurrentInfo);

                // Clearing first keeps the row list to exactly the items passed in this call.
                StagingReportInfoObj.StagingScannerList.Clear();


                for (int i = 0; i < ReportData.ReportScanItem.Count; i++)
                {

                    NGReporter.ScannerStagingInfo ScannerStagingInfoObj = new NGReporter.ScannerStagingInfo();

                    // SPCIScanner items go here and every other item is cast to RSMScanner; an
                    // item of another type throws and the refresh returns false.
                    if (ReportData.ReportScanItem[i] is NGSolutionGlobals.SPCIScanner)
                    {
                        NGSolutionGlobals.SPCIScanner scanner = (NGSolutionGlobals.SPCIScanner)ReportData.ReportScanItem[i];

                        // SPCIScanner rows leave family, host, serial and model as empty strings.
                        ScannerStagingInfoObj.scannerFamily = "";
                        ScannerStagingInfoObj.HostName = "";
                        ScannerStagingInfoObj.serialNumber = "";
                        ScannerStagingInfoObj.modelNumber = "";

                        // DateTimeStamp is not copied in this report, so the row keeps whatever
                        // default ScannerStagingInfo gives it.
                        ScannerStagingInfoObj.DateofManufacture = scanner.DateOfManufacture;
                        ScannerStagingInfoObj.DateofEProg = scanner.DateofEProgramming;
                        ScannerStagingInfoObj.FirmwareVersion = scanner.Firmware;
                        ScannerStagingInfoObj.ConfigFileName = scanner.ConfigName;
                        ScannerStagingInfoObj.ConfigFileVersion = scanner.ConfigFileVersion;
                        ScannerStagingInfoObj.Activity = scanner.Activity;
                        ScannerStagingInfoObj.Status = scanner.Status;

                        StagingReportInfoObj.StagingScannerList.Add(ScannerStagingInfoObj);

                    }
                    else
                    {
                        // A null PlugIn on this scanner throws when Family is read below, ending
                        // the refresh with false.
                        NGSolutionGlobals.RSMScanner scanner = (NGSolutionGlobals.RSMScanner)ReportData.ReportScanItem[i];

                        ScannerStagingInfoObj.scannerFamily = scanner.PlugIn.Family.ToString();
                        // RSMScanner rows get an empty host name here even when HostIPAddress is
                        // set.
                        ScannerStagingInfoObj.HostName = "";
                        ScannerStagingInfoObj.serialNumber = scanner.SerialNumber;
                        ScannerStagingInfoObj.modelNumber = scanner.Model;


                        ScannerStagingInfoObj.DateofManufacture = scanner.DateOfManufacture;
                        ScannerStagingInfoObj.DateofEProg = scanner.DateofEProgramming;
                        ScannerStagingInfoObj.FirmwareVersion = scanner.Firmware;
                        ScannerStagingInfoObj.ConfigFileName = scanner.ConfigName;
                        ScannerStagingInfoObj.ConfigFileVersion = scanner.ConfigFileVersion;
                        ScannerStagingInfoObj.Activity = scanner.Activity;
                        ScannerStagingInfoObj.Status = scanner.Status;

                        StagingReportInfoObj.StagingScannerList.Add(ScannerStagingInfoObj);
                    }
                }

                // As in the staging report, the count is ReportData.ScannerTotal rather than the
                // number of rows added.
                StagingReportInfoObj.scannerCnt = ReportData.ScannerTotal;



                // Margins are converted from fractions to truncated hundredths: 1.25 becomes 125.
                StagingScannerListReportObj.LeftMargin = (int)(PrintObject.LeftMargin * 100);
                StagingScannerListReportObj.RightMargin = (int)(PrintObject.RightMargin * 100);
                StagingScannerListReportObj.TopMargin = (int)(PrintObject.TopMargin * 100);
                StagingScannerListReportObj.BottomMargin = (int)(PrintObject.BottomMargin * 100);

                // Landscape maps to 1 and portrait to 0.
                if (PrintObject.Landscape == true)
                    StagingScannerListReportObj.PageOrientation = 1;
                else
                    StagingScannerListReportObj.PageOrientation = 0;

                SummaryInfo.FooterBitmap = NGVendor.VendorInfo.GetImage("PrintFooterLogo");
                // Filter is copied into the report info before that info is handed to the report
                // object.
                StagingReportInfoObj.Filter = ReportData.Filter;

                StagingScannerListReportObj.SetStagingReportInfo(StagingReportInfoObj);
                StagingScannerListReportObj.SetSummaryInfo(SummaryInfo);

                StagingScannerListReportObj.PaperSizeIndex = (int)PrintObject.PageSizeListIndex;


                // Nulling first leaves Document null if generation throws, so the caller does not
                // keep a stale document.
                PrintObject.Document = null;
                PrintObject.Document = StagingScannerListReportObj.GenerateFixedDocumentReport();


            }
            catch (Exception e)
            {
                // Logged and reported as false, like the other refresh methods.
                NGReporter.ReporterUtil.LogError(e.ToString(), e);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Fills StagingOnlineScannerListReportObj the same way as the plain scanner list refresh;
        /// it does not set IsOnlineList, so the object keeps the value its Initialize method gave
        /// it.
        /// </summary>
        public bool RefreshOnlineStagingScannerListReportPrintDialog(NGSolutionGlobals.ReportConfigData ReportData, ref NGSolutionGlobals.NGPrint PrintObject)
        {
            try
            {

                // The report info comes from the online list object, so its rows stay apart from
                // the other lists.
                NGReporter.StagingReportInfo StagingReportInfoObj = StagingOnlineScannerListReportObj.GetStagingReportInfo();

                NGReporter.SummaryReportInfo SummaryInfo = new NGReporter.SummaryReportInfo();

                SummaryInfo.FilePrintDate = System.DateTime.Now.ToString("d", System.Globalization.DateTimeFormatInfo.CurrentInfo) + " " + System.DateTime.Now.ToString("t", System.Globalization.DateTimeFormatInfo.CurrentInfo);

                // Clearing first keeps the rows to this call's ReportScanItem.
                StagingReportInfoObj.StagingScannerList.Clear();


                for (int i = 0; i < ReportData.ReportScanItem.Count; i++)
                {

                    NGReporter.ScannerStagingInfo ScannerStagingInfoObj = new NGReporter.ScannerStagingInfo();

                    // SPCIScanner items take this branch; anything else is cast to RSMScanner and
                    // throws if it is another type.
                    if (ReportData.ReportScanItem[i] is NGSolutionGlobals.SPCIScanner)
                    {
                        NGSolutionGlobals.SPCIScanner scanner = (NGSolutionGlobals.SPCIScanner)ReportData.ReportScanItem[i];

                        // SPCIScanner rows leave family, host, serial and model empty.
                        ScannerStagingInfoObj.scannerFamily = "";
                        ScannerStagingInfoObj.HostName = "";
                        ScannerStagingInfoObj.serialNumber = "";
                        ScannerStagingInfoObj.modelNumber = "";

                        ScannerStagingInfoObj.DateofManufacture = scanner.DateOfManufacture;
                        ScannerStagingInfoObj.DateofEProg = scanner.DateofEProgramming;
                        ScannerStagingInfoObj.FirmwareVersion = scanner.Firmware;
                        ScannerStagingInfoObj.ConfigFileName = scanner.ConfigName;
                        ScannerStagingInfoObj.ConfigFileVersion = scanner.ConfigFileVersion;
                        ScannerStagingInfoObj.Activity = scanner.Activity;
                        ScannerStagingInfoObj.Status = scanner.Status;

                        StagingReportInfoObj.StagingScannerList.Add(ScannerStagingInfoObj);

                    }
                    else
                    {
                        // A null PlugIn here throws on the next line and ends the refresh with
                        // false.
                        NGSolutionGlobals.RSMScanner scanner = (NGSolutionGlobals.RSMScanner)ReportData.ReportScanItem[i];

                        ScannerStagingInfoObj.scannerFamily = scanner.PlugIn.Family.ToString();
                        // Host names stay empty in the online list for every scanner kind.
                        ScannerStagingInfoObj.HostName = "";

                        ScannerStagingInfoObj.serialNumber = scanner.SerialNumber;
                        ScannerStagingInfoObj.modelNumber = scanner.Model;

                        ScannerStagingInfoObj.DateofManufacture = scanner.DateOfManufacture;
                        ScannerStagingInfoObj.DateofEProg = scanner.DateofEProgramming;
                        ScannerStagingInfoObj.FirmwareVersion = scanner.Firmware;
                        ScannerStagingInfoObj.ConfigFileName = scanner.ConfigName;
                        ScannerStagingInfoObj.ConfigFileVersion = scanner.ConfigFileVersion;
                        ScannerStagingInfoObj.Activity = scanner.Activity;
                        ScannerStagingInfoObj.Status = scanner.Status;

                        StagingReportInfoObj.StagingScannerList.Add(ScannerStagingInfoObj);
                    }
                }

                // Count comes from ScannerTotal, not from the rows added.
                StagingReportInfoObj.scannerCnt = ReportData.ScannerTotal;



                // Fractions become truncated hundredths: 0.5 becomes 50.
                StagingOnlineScannerListReportObj.LeftMargin = (int)(PrintObject.LeftMargin * 100);
                StagingOnlineScannerListReportObj.RightMargin = (int)(PrintObject.RightMargin * 100);
                StagingOnlineScannerListReportObj.TopMargin = (int)(PrintObject.TopMargin * 100);
                StagingOnlineScannerListReportObj.BottomMargin = (int)(PrintObject.BottomMargin * 100);

                if (PrintObject.Landscape == true)
                    StagingOnlineScannerListReportObj.PageOrientation = 1;
                else
                    StagingOnlineScannerListReportObj.PageOrientation = 0;

                // The footer image and Filter are set before the info objects are handed over.
                SummaryInfo.FooterBitmap = NGVendor.VendorInfo.GetImage("PrintFooterLogo");
                StagingReportInfoObj.Filter = ReportData.Filter;

                // Info objects go to the report only when complete, then the document is generated
                // from them.
                StagingOnlineScannerListReportObj.SetStagingReportInfo(StagingReportInfoObj);
                StagingOnlineScannerListReportObj.SetSummaryInfo(SummaryInfo);

                StagingOnlineScannerListReportObj.PaperSizeIndex = (int)PrintObject.PageSizeListIndex;


                // Nulling first leaves no stale document if generation throws.
                PrintObject.Document = null;
                PrintObject.Document = StagingOnlineScannerListReportObj.GenerateFixedDocumentReport();


            }
            catch (Exception e)
            {
                // Logged and turned into false, like the other refreshes.
                NGReporter.ReporterUtil.LogError(e.ToString(), e);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Fills StagingOfflineScannerListReportObj with the same row copy as the other scanner
        /// list refreshes.
        /// </summary>
        public bool RefreshOfflineStagingScannerListReportPrintDialog(NGSolutionGlobals.ReportConfigData ReportData, ref NGSolutionGlobals.NGPrint PrintObject)
        {
            try
            {

                // IsOnlineList is forced to false before the report info is read and the document
                // generated, whatever an earlier call left there.
                StagingOfflineScannerListReportObj.IsOnlineList = false;

                // The report info comes from the offline list object, kept apart from the online
                // one.
                NGReporter.StagingReportInfo StagingReportInfoObj = StagingOfflineScannerListReportObj.GetStagingReportInfo();

                NGReporter.SummaryReportInfo SummaryInfo = new NGReporter.SummaryReportInfo();

                SummaryInfo.FilePrintDate = System.DateTime.Now.ToString("d", System.Globalization.DateTimeFormatInfo.CurrentInfo) + " " + System.DateTime.Now.ToString("t", System.Globalization.DateTimeFormatInfo.CurrentInfo);

                // Clearing first leaves only this call's rows in the list.
                StagingReportInfoObj.StagingScannerList.Clear();


                for (int i = 0; i < ReportData.ReportScanItem.Count; i++)
                {

                    NGReporter.ScannerStagingInfo ScannerStagingInfoObj = new NGReporter.ScannerStagingInfo();

                    // SPCIScanner items go here; anything else is cast to RSMScanner and throws if
                    // it is another type.
                    if (ReportData.ReportScanItem[i] is NGSolutionGlobals.SPCIScanner)
                    {
                        NGSolutionGlobals.SPCIScanner scanner = (NGSolutionGlobals.SPCIScanner)ReportData.ReportScanItem[i];

                        // SPCIScanner rows leave family, host, serial and model empty.
                        ScannerStagingInfoObj.scannerFamily = "";
                        ScannerStagingInfoObj.HostName = "";
                        ScannerStagingInfoObj.serialNumber = "";
                        ScannerStagingInfoObj.modelNumber = "";

                        ScannerStagingInfoObj.DateofManufacture = scanner.DateOfManufacture;
                        ScannerStagingInfoObj.DateofEProg = scanner.DateofEProgramming;
                        ScannerStagingInfoObj.FirmwareVersion = scanner.Firmware;
                        ScannerStagingInfoObj.ConfigFileName = scanner.ConfigName;
                        ScannerStagingInfoObj.ConfigFileVersion = scanner.ConfigFileVersion;
                        ScannerStagingInfoObj.Activity = scanner.Activity;
                        ScannerStagingInfoObj.Status = scanner.Status;

                        StagingReportInfoObj.StagingScannerList.Add(ScannerStagingInfoObj);

                    }
                    else
                    {
                        // A null PlugIn throws on the next line and the refresh returns false.
                        NGSolutionGlobals.RSMScanner scanner = (NGSolutionGlobals.RSMScanner)ReportData.ReportScanItem[i];

                        ScannerStagingInfoObj.scannerFamily = scanner.PlugIn.Family.ToString();
                        // Host names stay empty in the offline list as well.
                        ScannerStagingInfoObj.HostName = "";


                        ScannerStagingInfoObj.serialNumber = scanner.SerialNumber;
                        ScannerStagingInfoObj.modelNumber = scanner.Model;


                        ScannerStagingInfoObj.DateofManufacture = scanner.DateOfManufacture;
                        ScannerStagingInfoObj.DateofEProg = scanner.DateofEProgramming;
                        ScannerStagingInfoObj.FirmwareVersion = scanner.Firmware;
                        ScannerStagingInfoObj.ConfigFileName = scanner.ConfigName;
                        ScannerStagingInfoObj.ConfigFileVersion = scanner.ConfigFileVersion;
                        ScannerStagingInfoObj.Activity = scanner.Activity;
                        ScannerStagingInfoObj.Status = scanner.Status;

                        StagingReportInfoObj.StagingScannerList.Add(ScannerStagingInfoObj);
                    }
                }

                // The count again comes from ScannerTotal rather than the row count.
                StagingReportInfoObj.scannerCnt = ReportData.ScannerTotal;



                // Fractions become truncated hundredths, as in the other refresh methods.
                StagingOfflineScannerListReportObj.LeftMargin = (int)(PrintObject.LeftMargin * 100);
                StagingOfflineScannerListReportObj.RightMargin = (int)(PrintObject.RightMargin * 100);
                StagingOfflineScannerListReportObj.TopMargin = (int)(PrintObject.TopMargin * 100);
                StagingOfflineScannerListReportObj.BottomMargin = (int)(PrintObject.BottomMargin * 100);

                if (PrintObject.Landscape == true)
                    StagingOfflineScannerListReportObj.PageOrientation = 1;
                else
                    StagingOfflineScannerListReportObj.PageOrientation = 0;

                // The footer image and Filter are set before the hand-over.
                SummaryInfo.FooterBitmap = NGVendor.VendorInfo.GetImage("PrintFooterLogo");
                StagingReportInfoObj.Filter = ReportData.Filter;

                StagingOfflineScannerListReportObj.SetStagingReportInfo(StagingReportInfoObj);
                StagingOfflineScannerListReportObj.SetSummaryInfo(SummaryInfo);

                StagingOfflineScannerListReportObj.PaperSizeIndex = (int)PrintObject.PageSizeListIndex;


                // Nulling first leaves no stale document if generation throws.
                PrintObject.Document = null;
                PrintObject.Document = StagingOfflineScannerListReportObj.GenerateFixedDocumentReport();


            }
            catch (Exception e)
            {
                // Logged and reported as false.
                NGReporter.ReporterUtil.LogError(e.ToString(), e);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Initializes the print dialog for the Scanner List
        /// </summary>
        /// <param name="PrintObject">print object</param>
        /// <returns>Success or Failure</returns>

        public bool InitializeStagingScannerListReportPrintDialog(ref NGSolutionGlobals.NGPrint PrintObject)
        {
            try
            {
                // The resource info is fetched before InitScannerListReport runs and is handed
                // back through SetResourceInfo at the end, after the logo is set.
                NGReporter.ResourceInfo Resource = StagingScannerListReportObj.GetResourceInfo();
                StagingScannerListReportObj.InitScannerListReport();
                // Orientation is set to 1 and then read back, so PrintObject.Landscape follows
                // whatever the report object holds after the assignment.
                StagingScannerListReportObj.PageOrientation = 1;

                if (StagingScannerListReportObj.PageOrientation == 0)
                    PrintObject.Landscape = false;
                else
                    PrintObject.Landscape = true;

                // Paper names come from StagingReportObj's list, not from the scanner list object,
                // so the page size index refers to that list's order.
                Dictionary<string, NGReporter.PaperType> tmpPaperSizeList = StagingReportObj.GetPaperSizeList();

                foreach (KeyValuePair<string, NGReporter.PaperType> p in tmpPaperSizeList)
                {
                    // Names are appended without clearing, so repeated calls add another full set.
                    PrintObject.PageSizeList.Add(p.Value.PaperName);
                }



                double lmReportSetting = 100;
                double rmReportSetting = 100;
                double tmReportSetting = 100;
                double bmReportSetting = 100;

                // "50" gives a 0.5 margin; text that does not parse makes TryParse write 0, giving
                // a margin of 0.
                double.TryParse(GetManager().Resources.PreferenceGet("100103"), out lmReportSetting);
                PrintObject.LeftMargin = lmReportSetting / 100;

                double.TryParse(GetManager().Resources.PreferenceGet("100104"), out rmReportSetting);
                PrintObject.RightMargin = rmReportSetting / 100;

                double.TryParse(GetManager().Resources.PreferenceGet("100101"), out tmReportSetting);
                PrintObject.TopMargin = tmReportSetting / 100;

                double.TryParse(GetManager().Resources.PreferenceGet("100102"), out bmReportSetting);
                PrintObject.BottomMargin = bmReportSetting / 100;


                byte TmpPageSizeIndex = 0;
                // Values outside 0 to 255, or text that does not parse, leave index 0.
                byte.TryParse(GetManager().Resources.PreferenceGet("100100"), out TmpPageSizeIndex);
                PrintObject.PageSizeListIndex = TmpPageSizeIndex;

                Resource.LogoBitmap = NGVendor.VendorInfo.GetImage("PrintLogo");

                bool ShowCSVTitle = true;

                // bool.TryParse writes false on failure, so the reset keeps the title row visible
                // unless the setting parses as "false".
                if (!bool.TryParse(GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/show-csv-title"), out ShowCSVTitle))
                    ShowCSVTitle = true;
                StagingScannerListReportObj.CSVTitleRowVisable = ShowCSVTitle;

                // The resource info, now with the logo, goes back to the report last.
                StagingScannerListReportObj.SetResourceInfo(Resource);
                return true;
            }
             catch (Exception e)
             {
                 // The exception is logged and the caller gets false.
                 NGReporter.ReporterUtil.LogError(e.ToString(), e);
                 return false;
             }

        }

        /// <summary>
        /// Sets up the offline scanner list with the same preference and paper handling as the
        /// plain scanner list initializer.
        /// </summary>
        public bool InitializeOfflineStagingScannerListReportPrintDialog(ref NGSolutionGlobals.NGPrint PrintObject)
        {
            try
            {
                // IsOnlineList is set to false before the report is initialized, so
                // InitScannerListReport runs with the offline setting.
                StagingOfflineScannerListReportObj.IsOnlineList = false;
                NGReporter.ResourceInfo Resource = StagingOfflineScannerListReportObj.GetResourceInfo();
                StagingOfflineScannerListReportObj.InitScannerListReport();
                StagingOfflineScannerListReportObj.PageOrientation = 1;

                if (StagingOfflineScannerListReportObj.PageOrientation == 0)
                    PrintObject.Landscape = false;
                else
                    PrintObject.Landscape = true;

                // Paper names again come from StagingReportObj's list.
                Dictionary<string, NGReporter.PaperType> tmpPaperSizeList = StagingReportObj.GetPaperSizeList();

                foreach (KeyValuePair<string, NGReporter.PaperType> p in tmpPaperSizeList)
                {
                    PrintObject.PageSizeList.Add(p.Value.PaperName);
                }



                double lmReportSetting = 100;
                double rmReportSetting = 100;
                double tmReportSetting = 100;
                double bmReportSetting = 100;

                // Unparseable text makes TryParse write 0, giving a 0 margin; "75" gives 0.75.
                double.TryParse(GetManager().Resources.PreferenceGet("100103"), out lmReportSetting);
                PrintObject.LeftMargin = lmReportSetting / 100;

                double.TryParse(GetManager().Resources.PreferenceGet("100104"), out rmReportSetting);
                PrintObject.RightMargin = rmReportSetting / 100;

                double.TryParse(GetManager().Resources.PreferenceGet("100101"), out tmReportSetting);
                PrintObject.TopMargin = tmReportSetting / 100;

                double.TryParse(GetManager().Resources.PreferenceGet("100102"), out bmReportSetting);
                PrintObject.BottomMargin = bmReportSetting / 100;


                byte TmpPageSizeIndex = 0;
                // Only 0 to 255 parse; anything else leaves index 0.
                byte.TryParse(GetManager().Resources.PreferenceGet("100100"), out TmpPageSizeIndex);
                PrintObject.PageSizeListIndex = TmpPageSizeIndex;

                Resource.LogoBitmap = NGVendor.VendorInfo.GetImage("PrintLogo");

                bool ShowCSVTitle = true;

                // Without this reset a failed parse would leave false and hide the CSV title row.
                if (!bool.TryParse(GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/show-csv-title"), out ShowCSVTitle))
                    ShowCSVTitle = true;
                StagingOfflineScannerListReportObj.CSVTitleRowVisable = ShowCSVTitle;

                StagingOfflineScannerListReportObj.SetResourceInfo(Resource);
                return true;
            }
            catch (Exception e)
            {
                // Logged and reported as false.
                NGReporter.ReporterUtil.LogError(e.ToString(), e);
                return false;
            }

        }

        /// <summary>
        /// Sets up the online scanner list in the same way, with IsOnlineList true.
        /// </summary>
        public bool InitializeOnlineStagingScannerListReportPrintDialog(ref NGSolutionGlobals.NGPrint PrintObject)
        {
            try
            {
                // IsOnlineList is set before initialization so the online object is initialized as
                // an online list.
                StagingOnlineScannerListReportObj.IsOnlineList = true;
                NGReporter.ResourceInfo Resource = StagingOnlineScannerListReportObj.GetResourceInfo();
                StagingOnlineScannerListReportObj.InitScannerListReport();
                StagingOnlineScannerListReportObj.PageOrientation = 1;

                if (StagingOnlineScannerListReportObj.PageOrientation == 0)
                    PrintObject.Landscape = false;
                else
                    PrintObject.Landscape = true;

                // Paper names come from StagingReportObj's list, in its enumeration order.
                Dictionary<string, NGReporter.PaperType> tmpPaperSizeList = StagingReportObj.GetPaperSizeList();

                foreach (KeyValuePair<string, NGReporter.PaperType> p in tmpPaperSizeList)
                {
                    PrintObject.PageSizeList.Add(p.Value.PaperName);
                }



                double lmReportSetting = 100;
                double rmReportSetting = 100;
                double tmReportSetting = 100;
                double bmReportSetting = 100;

                // "100" gives a margin of 1.0; unparseable text gives 0.
                double.TryParse(GetManager().Resources.PreferenceGet("100103"), out lmReportSetting);
                PrintObject.LeftMargin = lmReportSetting / 100;

                double.TryParse(GetManager().Resources.PreferenceGet("100104"), out rmReportSetting);
                PrintObject.RightMargin = rmReportSetting / 100;

                double.TryParse(GetManager().Resources.PreferenceGet("100101"), out tmReportSetting);
                PrintObject.TopMargin = tmReportSetting / 100;

                double.TryParse(GetManager().Resources.PreferenceGet("100102"), out bmReportSetting);
                PrintObject.BottomMargin = bmReportSetting / 100;


                byte TmpPageSizeIndex = 0;
                // Values outside 0 to 255 or unparseable text give index 0.
                byte.TryParse(GetManager().Resources.PreferenceGet("100100"), out TmpPageSizeIndex);
                PrintObject.PageSizeListIndex = TmpPageSizeIndex;

                Resource.LogoBitmap = NGVendor.VendorInfo.GetImage("PrintLogo");

                bool ShowCSVTitle = true;

                // The reset keeps the title row visible when the setting is missing or malformed.
                if (!bool.TryParse(GetManager()._AppResource.GetSettingNode("/appconfig/settings/reporter/show-csv-title"), out ShowCSVTitle))
                    ShowCSVTitle = true;
                StagingOnlineScannerListReportObj.CSVTitleRowVisable = ShowCSVTitle;

                StagingOnlineScannerListReportObj.SetResourceInfo(Resource);
                return true;
            }
            catch (Exception e)
            {
                // Logged and reported as false.
                NGReporter.ReporterUtil.LogError(e.ToString(), e);
                return false;
            }

        }

        /// <summary>
        /// Like the other Print methods, exceptions from PrintReport reach the caller.
        /// </summary>
        public void PrintStagingScannerListReport()
        {
            StagingScannerListReportObj.PrintReport();
        }

        /// <summary>
        /// Prints whatever the online list object holds after its last Initialize and Refresh
        /// calls.
        /// </summary>
        public void PrintOnlineStagingScannerListReport()
        {
            StagingOnlineScannerListReportObj.PrintReport();
        }

        public void PrintOfflineStagingScannerListReport()
        {
            // IsOnlineList is forced to false again just before printing, whatever an earlier call
            // set.
            StagingOfflineScannerListReportObj.IsOnlineList = false;
            StagingOfflineScannerListReportObj.PrintReport();
        }

        /// <summary>
        /// Chooses CSV or RTF output by the file name's ending.
        /// </summary>
        public void SaveStagingScannerListReport(string fileName)
        {
            try
            {
                // The ".csv" test ignores case, and any other name goes to RTF. Failures here
                // are logged.
                if (fileName.EndsWith(".csv", StringComparison.OrdinalIgnoreCase))
                {
                    StagingScannerListReportObj.SaveCSVReport(fileName);
                }
                else
                {
                    StagingScannerListReportObj.SaveRTFReport(fileName);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and not passed on.
                NGReporter.ReporterUtil.LogError(ex.ToString(), ex);
            }
        }

        /// <summary>
        /// The same extension test, applied to the online list object.
        /// </summary>
        public void SaveOnlineStagingScannerListReport(string fileName)
        {
            try
            {
                // The ".csv" test ignores case, and any other name goes to RTF. Failures here
                // are logged.
                if (fileName.EndsWith(".csv", StringComparison.OrdinalIgnoreCase))
                {
                    StagingOnlineScannerListReportObj.SaveCSVReport(fileName);
                }
                else
                {
                    StagingOnlineScannerListReportObj.SaveRTFReport(fileName);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and not passed on.
                NGReporter.ReporterUtil.LogError(ex.ToString(), ex);
            }
        }

        /// <summary>
        /// Chooses the output by the file name's ending, but CSV goes through SaveOfflineCSVReport
        /// while RTF uses the common SaveRTFReport.
        /// </summary>
        public void SaveOfflineStagingScannerListReport(string fileName)
        {
            // The flag is set before the try, so an exception on this line is not caught or logged
            // here.
            StagingOfflineScannerListReportObj.IsOnlineList = false;
            try
            {
                // The ".csv" test ignores case, and every other name is saved as RTF.
                if (fileName.EndsWith(".csv", StringComparison.OrdinalIgnoreCase))
                {
                    StagingOfflineScannerListReportObj.SaveOfflineCSVReport(fileName);
                }
                else
                {
                    StagingOfflineScannerListReportObj.SaveRTFReport(fileName);
                }
            }
            catch (Exception ex)
            {
                // Write failures are logged and not passed on.
                NGReporter.ReporterUtil.LogError(ex.ToString(), ex);
            }
        }

        /// <summary>
        /// Always writes CSV for the plain scanner list, whatever the extension of fileName.
        /// </summary>
        public void SaveCSVStagingScannerListReport(string fileName)
        {
            try
            {
                StagingScannerListReportObj.SaveCSVReport(fileName);
            }

            catch (Exception e)
            {
                NGReporter.ReporterUtil.LogError(e.ToString(), e);
            }
        }

        /// <summary>
        /// Always writes CSV for the online list through SaveCSVReport; it does not set
        /// IsOnlineList.
        /// </summary>
        public void SaveOnlineCSVStagingScannerListReport(string fileName)
        {
            try
            {
                StagingOnlineScannerListReportObj.SaveCSVReport(fileName);
            }

            catch (Exception e)
            {
                // Failures are logged only, with no return value to report them.
                NGReporter.ReporterUtil.LogError(e.ToString(), e);
            }
        }

       
    }
}
