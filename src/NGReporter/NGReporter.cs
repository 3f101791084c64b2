using System.Xml;
using System.Net;
using System.Windows.Media.Imaging;
using System.Windows.Documents;
using NGSolutionGlobals;
using NGScannerCommunication;
using NGSMSPackage;
using NGReporter;
using NGWebServiceManager;
using NGPluginManager;
using System;
using System.Collections;
using System.Collections.Generic;

namespace NGReporter
{
    public class BarcodeGenerator
    {
        public BarcodeGenerator() { }
    }

    public class BarcodeReport : NGReporter.Report
    {
        public BarcodeReport() { }
        public void InitBarcodeReport() { throw new NotImplementedException(); }
        public bool CableConnectionReport { get; set; }
        public bool ImageSettingsReport { get; set; }
        public bool IncludeCaptions { get; set; }
        public int BarcodeType { get; set; }
        public int BarcodesPerPage { get; set; }
        public int BarcodeHeight { get; set; }
        public int DefaultMilSize { get; set; }
        public int Max1DChars { get; set; }
        public int Max1DConcatChars { get; set; }
        public int MaxPDFChars { get; set; }
        public int MaxDataMatrixChars { get; set; }
        public Dictionary<string, int> MaxBarcodeHeights { get; set; }
        public Dictionary<string, int> MaxBarcodeMilSizes { get; set; }
        public List<string> AppendLastParamBarcodes { get; set; }
        public bool DiagonalLayout { get; set; }
        public bool DisplayEnableDisableParamBarcodes { get; set; }
        public bool FirstBarcodeEnableReading { get; set; }
        public bool LastBarcodeDisableReading { get; set; }
        public bool OnlyChangedParams { get; set; }
        public bool StartsWithSetDefaults { get; set; }
        public bool ADFEraseAllRulesEnabled { get; set; }
        public List<string> GetBarcodeTypes() { throw new NotImplementedException(); }
        public Dictionary<string, string> GetBarcodesPerPageList() { throw new NotImplementedException(); }
        public Dictionary<string, object> GetBarcodeFormats() { throw new NotImplementedException(); }
        public void GetMaxBarcodesPerPage(int paperSizeIndex, int pageOrientation, ref int maxBarcodes) { throw new NotImplementedException(); }
        public void SetMilSize(int milSizeIndex) { throw new NotImplementedException(); }
        public void SetBarcodeInfo(Scanner scanner) { throw new NotImplementedException(); }
        public void SetSummaryInfo(SummaryReportInfo info) { throw new NotImplementedException(); }
    }

    public enum BarcodeTypes
    {
        LABEL_TYPE_UNKNOWN,
        Default,
        APP,
        CBI_BARCODE_GIF,
        COMM_USB,
        CRADLE_PAIRING_BARCODE,
        DefaultsBarcode,
        HIDPSlave,
        HIDPSlavePairing,
        HIDSlave,
        HostPairing,
        PAIRING_BARCODE,
        QR20,
        RebootBarcode,
        SPCI,
        SPPMasterPairing,
        SPPSlave,
        SPPSlavePairing,
        SPP_MASTER_PAIRING_BARCODE,
        ScannerOutputParameters,
        USBComm
    }
    public class BiOpticReport : NGReporter.Report
    {
        public BiOpticReport() { }
        public void InitBiOpticReport() { throw new NotImplementedException(); }
        public void SetBiOpticReportInfo(BiOpticReportInfo info) { throw new NotImplementedException(); }
        public void SetParamInfo(Scanner scanner) { throw new NotImplementedException(); }
    }

    public class BiOpticReportInfo
    {
        public BiOpticReportInfo() { }
        public string ScannerName { get; set; }
        public string SerialNumber { get; set; }
        public string ConfigFileName { get; set; }
        public string FileVersion { get; set; }
        public string FilePrintDate { get; set; }
        public string FileModifyDate { get; set; }
        public string FirmwareVersion { get; set; }
        public string WindowsFileName { get; set; }
        public string PlugInName { get; set; }
        public string Notes { get; set; }
        public BitmapSource ScannerBitmap { get { return (BitmapSource)_ScannerBitmap; } set { _ScannerBitmap = value; } }
        object _ScannerBitmap;
        public BitmapSource FooterBitmap { get { return (BitmapSource)_FooterBitmap; } set { _FooterBitmap = value; } }
        object _FooterBitmap;
    }

    public class DLParsingReport : NGReporter.Report
    {
        public DLParsingReport() { }
        public void InitDLParsingReport() { throw new NotImplementedException(); }
        public void SetDLParsingInfo(DLParsingReportInfo info) { throw new NotImplementedException(); }
        public void SetParamInfo(Scanner scanner) { throw new NotImplementedException(); }
    }

    public class DLParsingReportInfo
    {
        public DLParsingReportInfo() { }
        public string ScannerName { get; set; }
        public string SerialNumber { get; set; }
        public string ConfigFileName { get; set; }
        public string FileVersion { get; set; }
        public string FilePrintDate { get; set; }
        public string FileModifyDate { get; set; }
        public string FirmwareVersion { get; set; }
        public string WindowsFileName { get; set; }
        public string PlugInName { get; set; }
        public string Notes { get; set; }
        public BitmapSource ScannerBitmap { get { return (BitmapSource)_ScannerBitmap; } set { _ScannerBitmap = value; } }
        object _ScannerBitmap;
        public BitmapSource FooterBitmap { get { return (BitmapSource)_FooterBitmap; } set { _FooterBitmap = value; } }
        object _FooterBitmap;
        public bool DLParsingDateFormatSupported { get; set; }
        public bool DLParsingGenderFormatSupported { get; set; }
        public string DLParsingRuleName { get; set; }
        public string DLParsingDateFormat { get; set; }
        public string DLParsingGenderFormat { get; set; }
    }

    public class DataViewInfo
    {
        public DataViewInfo() { }
        public string ItemTime { get; set; }
        public string ItemType { get; set; }
        public string ItemTypeDesc { get; set; }
        public int ItemLength { get; set; }
        public string ItemMode { get; set; }
        public string SanDataOutput { get; set; }
        public string RawData { get; set; }
        public object ImageData { get; set; }
    }

    public class DataViewReport : NGReporter.Report
    {
        public DataViewReport() { }
        public void InitDataViewReport() { throw new NotImplementedException(); }
        public DataViewReportInfo GetDataReportViewInfo() { throw new NotImplementedException(); }
        public void SetDataViewReportInfo(DataViewReportInfo info) { throw new NotImplementedException(); }
        public void SetSummaryInfo(SummaryReportInfo info) { throw new NotImplementedException(); }
        public bool DisplaySpecialChars { get; set; }
        public bool CSVTitleRowVisable { get; set; }
        public void SaveCSVReport(string fileName) { throw new NotImplementedException(); }
    }

    public class DataViewReportInfo
    {
        public string ModelNumber { get; set; }
        public string SerialNumber { get; set; }
        public string ConfigName { get; set; }
        public string FirmwareVersion { get; set; }
        public string PlugInName { get; set; }
        public string ReportType { get; set; }
        public string Mode { get; set; }
        public string SessionStart { get; set; }
        public int TotalScans { get; set; }
        public List<DataViewInfo> DataVieItemList { get; set; }
    }

    public enum PageOrientation
    {
        Portrait,
        Landscape
    }
    public class PaperType
    {
        public string PaperName { get; set; }
    }

    public static class ParamBarcodes
    {
        public static bool LegacyScanner { get; set; }
        public static object SynapseBufferData { get; set; }
        public static string SynapseMetaFileVersion { get; set; }
        public static string DataFilePath { get; set; }
        public static void LoadMandatoryParamList(string reporterSettingsXml, string xpath) { throw new NotImplementedException(); }
    }

    public abstract class Report
    {
        public int LeftMargin { get; set; }
        public int RightMargin { get; set; }
        public int TopMargin { get; set; }
        public int BottomMargin { get; set; }
        public int PageOrientation { get; set; }
        public int PaperSizeIndex { get; set; }
        public Dictionary<string, PaperType> GetPaperSizeList() { throw new NotImplementedException(); }
        public FixedDocument GenerateFixedDocumentReport() { throw new NotImplementedException(); }
        public void PrintReport() { throw new NotImplementedException(); }
        public void SaveRTFReport(string fileName) { throw new NotImplementedException(); }
        public void SaveXPSReport(string fileName) { throw new NotImplementedException(); }
        public ResourceInfo GetResourceInfo() { throw new NotImplementedException(); }
        public void SetResourceInfo(ResourceInfo info) { throw new NotImplementedException(); }
    }

    public static class ReporterUtil
    {
        public static bool LoggingEnabled { get; set; }
        public static void LogError(string message, Exception ex) { throw new NotImplementedException(); }
    }

    public class ResourceInfo
    {
        public ResourceInfo() { }
        public string Hyperlink { get; set; }
        public string FooterTextLine1 { get; set; }
        public string FooterTextLine2 { get; set; }
        public BitmapSource LogoBitmap { get { return (BitmapSource)_LogoBitmap; } set { _LogoBitmap = value; } }
        object _LogoBitmap;
        public string[] title { get; set; }
    }

    public class SMSReport : NGReporter.Report
    {
        public SMSReport() { }
        public void InitSMSReport() { throw new NotImplementedException(); }
        public void SetParamInfo(Scanner scanner) { throw new NotImplementedException(); }
        public void SetSummaryInfo(SMSReportInfo info) { throw new NotImplementedException(); }
    }

    public class SMSReportInfo
    {
        public SMSReportInfo() { }
        public string ScannerName { get; set; }
        public string SerialNumber { get; set; }
        public string ConfigFileName { get; set; }
        public string FileVersion { get; set; }
        public string FilePrintDate { get; set; }
        public string FileModifyDate { get; set; }
        public string FirmwareVersion { get; set; }
        public string WindowsFileName { get; set; }
        public string PlugInName { get; set; }
        public string Notes { get; set; }
        public BitmapSource ScannerBitmap { get { return (BitmapSource)_ScannerBitmap; } set { _ScannerBitmap = value; } }
        object _ScannerBitmap;
        public BitmapSource FooterBitmap { get { return (BitmapSource)_FooterBitmap; } set { _FooterBitmap = value; } }
        object _FooterBitmap;
    }

    public class ScannerStagingInfo
    {
        public ScannerStagingInfo() { }
        public string scannerFamily { get; set; }
        public string HostName { get; set; }
        public string serialNumber { get; set; }
        public string modelNumber { get; set; }
        public string DateTimeStamp { get; set; }
        public string DateofManufacture { get; set; }
        public string DateofEProg { get; set; }
        public string FirmwareVersion { get; set; }
        public string ConfigFileName { get; set; }
        public string ConfigFileVersion { get; set; }
        public string Activity { get; set; }
        public string Status { get; set; }
    }

    public class SingleBarcodeReport : NGReporter.Report
    {
        public SingleBarcodeReport() { }
        public void InitSingleBarcodeReport() { throw new NotImplementedException(); }
        public void LoadReportResources(GlobalEnumerations.ReportTypes reportType, ref ResourceInfo resource) { throw new NotImplementedException(); }
        public string GetReportResource(string relativeXPath) { throw new NotImplementedException(); }
        public Dictionary<string, object> GetBarcodeFormats() { throw new NotImplementedException(); }
        public bool IncludeCaptions { get; set; }
        public string BarcodeData { get; set; }
        public string Caption { get; set; }
        public string BluetoothProfileCaption { get; set; }
        public BarcodeTypes BarcodeTypeSelection { get; set; }
        public BitmapSource BarcodeImage { get { return (BitmapSource)_BarcodeImage; } set { _BarcodeImage = value; } }
        object _BarcodeImage;
        public void SetMilSize(int milSizeIndex) { throw new NotImplementedException(); }
        public void SetMilSize(uint milSizeIndex) { throw new NotImplementedException(); }
        public void SetSummaryInfo(SummaryReportInfo info) { throw new NotImplementedException(); }
        public FixedDocumentSequence LoadSetDefaultsBarcodesReport() { throw new NotImplementedException(); }
        public FixedDocumentSequence LoadSMSLoadingInstructionsReport() { throw new NotImplementedException(); }
        public FixedDocumentSequence LoadSampleBarcodesReport() { throw new NotImplementedException(); }
        public FixedDocumentSequence LoadModeChangeBarcodesReport(bool snapi) { throw new NotImplementedException(); }
        public FixedDocumentSequence LoadFixedReportReport(GlobalEnumerations.ReportTypes reportType) { throw new NotImplementedException(); }
    }

    public class StagingOnlineScannerListReport : NGReporter.Report
    {
        public StagingOnlineScannerListReport(bool isOnlineList) { }
        public bool IsOnlineList { get; set; }
        public void InitScannerListReport() { throw new NotImplementedException(); }
        public StagingReportInfo GetStagingReportInfo() { throw new NotImplementedException(); }
        public void SetStagingReportInfo(StagingReportInfo info) { throw new NotImplementedException(); }
        public void SetSummaryInfo(SummaryReportInfo info) { throw new NotImplementedException(); }
        public bool CSVTitleRowVisable { get; set; }
        public void SaveCSVReport(string fileName) { throw new NotImplementedException(); }
        public void SaveOfflineCSVReport(string fileName) { throw new NotImplementedException(); }
    }

    public class StagingReport : NGReporter.Report
    {
        public StagingReport() { }
        public void InitStagingReport() { throw new NotImplementedException(); }
        public StagingReportInfo GetStagingReportInfo() { throw new NotImplementedException(); }
        public void SetStagingReportInfo(StagingReportInfo info) { throw new NotImplementedException(); }
        public void SetSummaryInfo(SummaryReportInfo info) { throw new NotImplementedException(); }
        public void setResourceInfo(ResourceInfo info) { throw new NotImplementedException(); }
        public bool CSVTitleRowVisable { get; set; }
        public void SaveCSVReport(string fileName) { throw new NotImplementedException(); }
    }

    public class StagingReportInfo
    {
        public List<ScannerStagingInfo> StagingScannerList { get; set; }
        public int scannerCnt { get; set; }
        public string SessionStart { get; set; }
        public string SessionStartDate { get; set; }
        public string SessionEnd { get; set; }
        public string SessionEndDate { get; set; }
        public string errors { get; set; }
        public string Filter { get; set; }
    }

    public class StagingScannerListReport : NGReporter.Report
    {
        public StagingScannerListReport() { }
        public void InitScannerListReport() { throw new NotImplementedException(); }
        public StagingReportInfo GetStagingReportInfo() { throw new NotImplementedException(); }
        public void SetStagingReportInfo(StagingReportInfo info) { throw new NotImplementedException(); }
        public void SetSummaryInfo(SummaryReportInfo info) { throw new NotImplementedException(); }
        public bool CSVTitleRowVisable { get; set; }
        public void SaveCSVReport(string fileName) { throw new NotImplementedException(); }
    }

    public class StatisticsReport : NGReporter.Report
    {
        public StatisticsReport() { }
        public void InitStatisticsReport() { throw new NotImplementedException(); }
        public void SetStatisticsInfo(StatisticsReportInfo info) { throw new NotImplementedException(); }
        public void SetParamInfo(StatScanner scanner) { throw new NotImplementedException(); }
        public FixedDocument GenerateStatFixedDocumentReport(StatScanner scanner) { throw new NotImplementedException(); }
    }

    public class StatisticsReportInfo
    {
        public StatisticsReportInfo() { }
        public string ScannerName { get; set; }
        public string SerialNumber { get; set; }
        public string ModelNumber { get; set; }
        public string Firmware { get; set; }
        public string FirmwareVersion { get; set; }
        public string WindowsFileName { get; set; }
        public string PlugInName { get; set; }
        public string Notes { get; set; }
        public string TimeStamp { get; set; }
        public object StatData { get; set; }
        public object ExpList { get; set; }
        public BitmapSource ScannerBitmap { get { return (BitmapSource)_ScannerBitmap; } set { _ScannerBitmap = value; } }
        object _ScannerBitmap;
        public BitmapSource FooterBitmap { get { return (BitmapSource)_FooterBitmap; } set { _FooterBitmap = value; } }
        object _FooterBitmap;
    }

    public class SummaryReport : NGReporter.Report
    {
        public SummaryReport() { }
        public void InitSummaryReport() { throw new NotImplementedException(); }
        public bool OnlyChangedParams { get; set; }
        public void SetParamInfo(Scanner scanner) { throw new NotImplementedException(); }
        public void SetSummaryInfo(SummaryReportInfo info) { throw new NotImplementedException(); }
    }

    public class SummaryReportInfo
    {
        public SummaryReportInfo() { }
        public string ScannerName { get; set; }
        public string SerialNumber { get; set; }
        public string ConfigFileName { get; set; }
        public string FileVersion { get; set; }
        public string FilePrintDate { get; set; }
        public string FileModifyDate { get; set; }
        public string FirmwareVersion { get; set; }
        public string WindowsFileName { get; set; }
        public string PlugInName { get; set; }
        public string Notes { get; set; }
        public BitmapSource ScannerBitmap { get { return (BitmapSource)_ScannerBitmap; } set { _ScannerBitmap = value; } }
        object _ScannerBitmap;
        public BitmapSource FooterBitmap { get { return (BitmapSource)_FooterBitmap; } set { _FooterBitmap = value; } }
        object _FooterBitmap;
    }

    public class milSizeInfo
    {
        public string desc { get; set; }
    }

}