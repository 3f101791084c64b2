/*
 * Holds the state of two report dialogs as plain data. NGPrint carries the choice lists, the index
 * picked in each and the previewed document; ReportConfigData carries the scan items and session
 * figures of one report. Neither class checks its values. Each index property is separate from its
 * list, so callers must keep the index below the list's count.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows.Documents;

namespace NGSolutionGlobals
{
    /// <summary>
    /// The model of a print dialog: the choices offered (paper, barcode sizes and types, barcodes
    /// per page), the user's selections and margins (in inches), and the document previewed.
    /// The documents are kept as object so that the class loads where WPF does not run.
    /// </summary>
    public class NGPrint
    {
        /// <summary>
        /// The setters take only a FixedDocument or a FixedDocumentSequence (or null), so the casts
        /// in the getters cannot fail, and a null field reads back as null.
        /// </summary>
        private object _Document;
        private object _DocumentSequence;
        /// <summary>
        /// These lists have no setter, so callers fill them in place and the instance is never
        /// replaced.
        /// </summary>
        private List<string> _PageSizeList = new List<string>();
        private List<string> _MilSizeList = new List<string>();
        private List<string> _BarcodeTypeList = new List<string>();

        public NGPrint()
        {
            // BarcodesPerPageList is the one list with a setter, so it is created here to start
            // non-null; a caller may still replace it, even with null.
            BarcodesPerPageList = new List<string>();
        }

        public FixedDocument Document
        {
            get { return (FixedDocument)_Document; }
            set { _Document = value; }
        }

        public FixedDocumentSequence DocumentSequence
        {
            get { return (FixedDocumentSequence)_DocumentSequence; }
            set { _DocumentSequence = value; }
        }

        public double LeftMargin { get; set; }
        public double RightMargin { get; set; }
        public double TopMargin { get; set; }
        public double BottomMargin { get; set; }
        public bool Landscape { get; set; }

        public List<string> PageSizeList
        {
            get { return _PageSizeList; }
        }

        /// <summary>
        /// A byte holds 0 to 255, so only the first 256 page sizes can be selected;
        /// BarcodeTypeListIndex has the same range, while MilSizeListIndex is an int.
        /// </summary>
        public byte PageSizeListIndex { get; set; }

        public List<string> MilSizeList
        {
            get { return _MilSizeList; }
        }

        public int MilSizeListIndex { get; set; }
        public string MilSizeDesc { get; set; }

        public List<string> BarcodeTypeList
        {
            get { return _BarcodeTypeList; }
        }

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

    /// <summary>The data of a staging or data-view report as the dialog collects it.</summary>
    public class ReportConfigData
    {
        /// <summary>
        /// These are non-generic lists, so their items are not typed here and each reader casts
        /// them itself.
        /// </summary>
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
