using System;
using System.Collections.Generic;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using System.Xml;
using NGSolutionGlobals;

namespace NGReporter
{
    /// <summary>
    /// A label with one barcode (pairing, USB, SPCI, reboot, set-defaults...) or a ready barcode
    /// image, with its captions; or, when its resources hold text and barcodes of their own, the
    /// fixed report those describe (checklists, instructions, sample and mode barcodes).
    /// </summary>
    public class SingleBarcodeReport : Report
    {
        private object _BarcodeImage;
        private long _MilSizeIndex;
        private XmlNode _FixedNode;

        public SingleBarcodeReport()
        {
            IncludeCaptions = true;
            BarcodeTypeSelection = BarcodeTypes.LABEL_TYPE_UNKNOWN;
        }

        public bool IncludeCaptions { get; set; }
        public string BarcodeData { get; set; }
        public string Caption { get; set; }
        public string BluetoothProfileCaption { get; set; }
        /// <summary>The kind of label; SPP master labels (QR20) are QR codes, image labels print BarcodeImage.</summary>
        public BarcodeTypes BarcodeTypeSelection { get; set; }

        public BitmapSource BarcodeImage
        {
            get { return (BitmapSource)_BarcodeImage; }
            set { _BarcodeImage = value; }
        }

        /// <summary>Starts a new label: no data, captions, image, summary or fixed content.</summary>
        public void InitSingleBarcodeReport()
        {
            IncludeCaptions = true;
            BarcodeData = Caption = BluetoothProfileCaption = "";
            BarcodeTypeSelection = BarcodeTypes.LABEL_TYPE_UNKNOWN;
            _BarcodeImage = null;
            _MilSizeIndex = 0;
            _Summary = null;
            _FixedNode = null;
        }

        /// <summary>
        /// Loads the titles of the resource node of the report type into resource (a new one when
        /// null). A node with text or barcode entries makes this report the fixed report it describes.
        /// </summary>
        public void LoadReportResources(GlobalEnumerations.ReportTypes reportType, ref ResourceInfo resource)
        {
            if (resource == null)
            {
                resource = new ResourceInfo();
            }
            XmlNode node = FindResourceNode(reportType);
            LoadTitles(node, resource);
            _FixedNode = (node != null && node.SelectSingleNode("text|barcode") != null) ? node : null;
        }

        /// <summary>The text of a node of the reporter's resources, by its path below the root; "" when missing.</summary>
        public string GetReportResource(string relativeXPath)
        {
            XmlNode node = ReporterResources.SelectSingleNode("/reporter/" + relativeXPath);
            return (node == null) ? "" : node.InnerText;
        }

        /// <summary>The barcode sizes offered, keyed "0", "1", ...; values are milSizeInfo.</summary>
        public Dictionary<string, object> GetBarcodeFormats()
        {
            return MilSizeFormats();
        }

        /// <summary>Selects the barcode size by its index in GetBarcodeFormats().</summary>
        public void SetMilSize(int milSizeIndex)
        {
            _MilSizeIndex = milSizeIndex;
        }

        /// <summary>Selects the barcode size by its index in GetBarcodeFormats().</summary>
        public void SetMilSize(uint milSizeIndex)
        {
            _MilSizeIndex = milSizeIndex;
        }

        #region Fixed reports
        /// <summary>The fixed report with the set-defaults barcodes.</summary>
        public FixedDocumentSequence LoadSetDefaultsBarcodesReport()
        {
            return LoadFixedReportReport(GlobalEnumerations.ReportTypes.RESTORE_DEFAULTS_BARCODE);
        }

        /// <summary>The fixed report with the SMS package loading instructions.</summary>
        public FixedDocumentSequence LoadSMSLoadingInstructionsReport()
        {
            return LoadFixedReportReport(GlobalEnumerations.ReportTypes.SMS_LOADING_INSTRUCTIONS);
        }

        /// <summary>The fixed report with sample barcodes of several symbologies.</summary>
        public FixedDocumentSequence LoadSampleBarcodesReport()
        {
            return LoadFixedReportReport(GlobalEnumerations.ReportTypes.ENTER_SERVICE_MODE_CODE);
        }

        /// <summary>The service-mode barcodes (snapi true) or the user-mode barcodes.</summary>
        public FixedDocumentSequence LoadModeChangeBarcodesReport(bool snapi)
        {
            return LoadFixedReportReport(snapi ? GlobalEnumerations.ReportTypes.SERVICE_MODE_CODE : GlobalEnumerations.ReportTypes.USER_MODE_CODE);
        }

        /// <summary>
        /// The fixed report of the type from the reporter's resources, laid out with this report's
        /// page set-up, logo and hyperlink, as a one-document sequence.
        /// </summary>
        public FixedDocumentSequence LoadFixedReportReport(GlobalEnumerations.ReportTypes reportType)
        {
            SingleBarcodeReport report = new SingleBarcodeReport();
            report.LeftMargin = LeftMargin;
            report.RightMargin = RightMargin;
            report.TopMargin = TopMargin;
            report.BottomMargin = BottomMargin;
            report.PageOrientation = PageOrientation;
            report.PaperSizeIndex = PaperSizeIndex;
            report._MilSizeIndex = _MilSizeIndex;
            ResourceInfo resource = new ResourceInfo();
            report.LoadReportResources(reportType, ref resource);
            resource.Hyperlink = _Resource.Hyperlink;
            resource.LogoBitmap = _Resource.LogoBitmap;
            report.SetResourceInfo(resource);

            DocumentReference reference = new DocumentReference();
            reference.SetDocument(report.GenerateFixedDocumentReport());
            FixedDocumentSequence sequence = new FixedDocumentSequence();
            sequence.References.Add(reference);
            return sequence;
        }
        #endregion

        /// <summary>The resource node whose types attribute names the report type.</summary>
        private static XmlNode FindResourceNode(GlobalEnumerations.ReportTypes reportType)
        {
            return ReporterResources.SelectSingleNode("/reporter/*[contains(concat(' ', @types, ' '), ' " + reportType + " ')]");
        }

        /// <summary>
        /// Fixed content: its text lines and barcodes (Code 128 unless a format attribute names
        /// another symbology). Otherwise the summary and the label's one barcode or image.
        /// </summary>
        protected override void BuildContent()
        {
            _Barcodes.Clear();
            _TableRows.Clear();
            _ModuleMils = MilsOf(_MilSizeIndex, 10);
            _BarHeightMils = 600;
            if (_FixedNode != null)
            {
                _InfoLines.Clear();
                foreach (XmlElement item in _FixedNode.SelectNodes("text|barcode"))
                {
                    if (item.Name == "text")
                    {
                        _InfoLines.Add(new string[] { "", item.InnerText });
                        continue;
                    }
                    ReportBarcode barcode = new ReportBarcode();
                    barcode.Data = item.InnerText;
                    barcode.Caption = IncludeCaptions ? item.GetAttribute("caption") : "";
                    if (item.HasAttribute("format"))
                    {
                        barcode.Format = (ZXing.BarcodeFormat)Enum.Parse(typeof(ZXing.BarcodeFormat), item.GetAttribute("format"));
                    }
                    _Barcodes.Add(barcode);
                }
                _SlotsPerPage = Math.Max(1, Math.Min(6, _Barcodes.Count));
                return;
            }

            SetSummaryLines(_Summary);
            _SlotsPerPage = 1;
            ReportBarcode label = new ReportBarcode();
            if (BarcodeTypeSelection == BarcodeTypes.CBI_BARCODE_GIF)
            {
                label.Image = _BarcodeImage;
            }
            else
            {
                label.Data = BarcodeData;
                label.Format = (BarcodeTypeSelection == BarcodeTypes.QR20) ? ZXing.BarcodeFormat.QR_CODE : ZXing.BarcodeFormat.CODE_128;
            }
            if (IncludeCaptions)
            {
                label.Caption = String.IsNullOrEmpty(BluetoothProfileCaption) ? Caption : Caption + "\n" + BluetoothProfileCaption;
            }
            if (label.Image != null || !String.IsNullOrEmpty(label.Data))
            {
                _Barcodes.Add(label);
            }
        }
    }

    /// <summary>
    /// Kinds of barcode label. Names that share a value are the same label under the names
    /// the initialisation and the printing code use.
    /// </summary>
    public enum BarcodeTypes
    {
        LABEL_TYPE_UNKNOWN,
        DefaultsBarcode,
        Default = DefaultsBarcode,
        HostPairing,
        PAIRING_BARCODE = HostPairing,
        ScannerOutputParameters,
        CRADLE_PAIRING_BARCODE = ScannerOutputParameters,
        HIDSlave = ScannerOutputParameters,
        SPPMasterPairing,
        SPP_MASTER_PAIRING_BARCODE = SPPMasterPairing,
        QR20 = SPPMasterPairing,
        SPPSlavePairing,
        SPPSlave = SPPSlavePairing,
        HIDPSlavePairing,
        HIDPSlave = HIDPSlavePairing,
        USBComm,
        COMM_USB = USBComm,
        SPCI,
        APP = SPCI,
        RebootBarcode,
        CBI_BARCODE_GIF
    }
}
