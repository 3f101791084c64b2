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

namespace NGSolutionGlobals
{
    public class NGPrint
    {
        public FixedDocument Document { get { return (FixedDocument)_Document; } set { _Document = value; } }
        object _Document;
        public FixedDocumentSequence DocumentSequence { get { return (FixedDocumentSequence)_DocumentSequence; } set { _DocumentSequence = value; } }
        object _DocumentSequence;
        public double LeftMargin { get; set; }
        public double RightMargin { get; set; }
        public double TopMargin { get; set; }
        public double BottomMargin { get; set; }
        public bool Landscape { get; set; }
        public List<string> PageSizeList { get; set; }
        public byte PageSizeListIndex { get; set; }
        public List<string> MilSizeList { get; set; }
        public int MilSizeListIndex { get; set; }
        public string MilSizeDesc { get; set; }
        public List<string> BarcodeTypeList { get; set; }
        public byte BarcodeTypeListIndex { get; set; }
        public List<string> BarcodesPerPageList { get; set; }
        public int BarcodesPerPageListIndex { get; set; }
        public bool BarcodeLayoutCaptions { get; set; }
        public bool BarcodeLayoutDefaultParameters { get; set; }
        public bool BarcodeLayoutResetToDefaults { get; set; }
        public bool BarcodeLayoutAllParameters { get; set; }
        public bool FirstEnableParamsBarcode { get; set; }
        public bool LastDisableParamsBarcode { get; set; }
        public bool EraseAllRules { get; set; }
        public bool ImageSettingsReport { get; set; }
        public bool CableBasicReport { get; set; }
        public string PairingBarcode { get; set; }
    }

    public class ReportConfigData
    {
        public IList ReportScanItem { get; set; }
        public IList DataViewScanItem { get; set; }
        public ScannerEx DataViewScannerObj { get; set; }
        public bool DisplaySpecialChars { get; set; }
        public string ReportType { get; set; }
        public string Mode { get; set; }
        public string SessionStart { get; set; }
        public string SessionStartDate { get; set; }
        public string SessionEnd { get; set; }
        public string SessionEndDate { get; set; }
        public int TotalScans { get; set; }
        public int ScannerTotal { get; set; }
        public string Errors { get; set; }
        public string Filter { get; set; }
    }

}
