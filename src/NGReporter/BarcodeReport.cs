using System;
using System.Collections.Generic;
using NGSolutionGlobals;

namespace NGReporter
{
    /// <summary>
    /// The programming-barcode report of a configuration: the summary block, then the parameter
    /// settings as barcodes in the chosen type, size and number per page, optionally framed by the
    /// set-defaults, erase-all-rules and enable/disable parameter-barcode barcodes.
    /// </summary>
    public class BarcodeReport : Report
    {
        private static readonly string[] _BarcodeTypes = { "Code 128", "Code 128 Concatenated", "PDF417", "Data Matrix" };
        private static readonly string[] _BarcodesPerPage = { "1", "2", "4", "6", "8", "10", "12", "14", "16" };

        private List<string> _AppendLastParamBarcodes = new List<string>();
        private int _MilSizeIndex;

        public BarcodeReport()
        {
            SetDefaults();
        }

        #region Settings
        public bool CableConnectionReport { get; set; }
        public bool ImageSettingsReport { get; set; }
        public bool IncludeCaptions { get; set; }
        /// <summary>Index into GetBarcodeTypes().</summary>
        public int BarcodeType { get; set; }
        public int BarcodesPerPage { get; set; }
        /// <summary>Bar height of the plug-in, in mils.</summary>
        public int BarcodeHeight { get; set; }
        public int DefaultMilSize { get; set; }
        public int Max1DChars { get; set; }
        public int Max1DConcatChars { get; set; }
        public int MaxPDFChars { get; set; }
        public int MaxDataMatrixChars { get; set; }
        /// <summary>Highest bar height in mils by barcodes per page ("6"; "6L" in landscape).</summary>
        public Dictionary<string, int> MaxBarcodeHeights { get; set; }
        /// <summary>Widest narrow bar in mils: "default", "landscape", "landscapeOneBarcode".</summary>
        public Dictionary<string, int> MaxBarcodeMilSizes { get; set; }
        public bool DiagonalLayout { get; set; }
        public bool DisplayEnableDisableParamBarcodes { get; set; }
        public bool FirstBarcodeEnableReading { get; set; }
        public bool LastBarcodeDisableReading { get; set; }
        public bool OnlyChangedParams { get; set; }
        public bool StartsWithSetDefaults { get; set; }
        public bool ADFEraseAllRulesEnabled { get; set; }

        /// <summary>Ids of the parameters printed after all the others.</summary>
        public List<string> AppendLastParamBarcodes
        {
            get { return _AppendLastParamBarcodes; }
        }
        #endregion

        private void SetDefaults()
        {
            IncludeCaptions = true;
            BarcodeType = 0;
            BarcodesPerPage = 6;
            BarcodeHeight = 500;
            DefaultMilSize = 10;
            Max1DChars = Max1DConcatChars = 20;
            MaxPDFChars = 1700;
            MaxDataMatrixChars = 1500;
            MaxBarcodeHeights = new Dictionary<string, int>();
            MaxBarcodeMilSizes = new Dictionary<string, int>();
            DiagonalLayout = DisplayEnableDisableParamBarcodes = false;
            FirstBarcodeEnableReading = LastBarcodeDisableReading = OnlyChangedParams = false;
            StartsWithSetDefaults = ADFEraseAllRulesEnabled = CableConnectionReport = ImageSettingsReport = false;
            _MilSizeIndex = 0;
            _Summary = null;
        }

        /// <summary>Starts a new report: default settings, no barcodes, and the report's titles.</summary>
        public void InitBarcodeReport()
        {
            SetDefaults();
            ParamBarcodes.Clear();
            InitReport("barcode-report");
        }

        /// <summary>The barcode types, in the order of BarcodeType.</summary>
        public List<string> GetBarcodeTypes()
        {
            return new List<string>(_BarcodeTypes);
        }

        /// <summary>The barcodes-per-page choices keyed "0", "1", ... in ascending order.</summary>
        public Dictionary<string, string> GetBarcodesPerPageList()
        {
            Dictionary<string, string> list = new Dictionary<string, string>();
            for (int i = 0; i < _BarcodesPerPage.Length; i++)
            {
                list.Add(i.ToString(), _BarcodesPerPage[i]);
            }
            return list;
        }

        /// <summary>The barcode sizes offered, keyed "0", "1", ...; values are milSizeInfo.</summary>
        public Dictionary<string, object> GetBarcodeFormats()
        {
            return MilSizeFormats();
        }

        /// <summary>
        /// Lowers maxBarcodes to what the paper holds: one barcode slot needs 0.6 in of the page
        /// height less 2 in of margins, and a landscape page holds at most 6.
        /// </summary>
        public void GetMaxBarcodesPerPage(int paperSizeIndex, int pageOrientation, ref int maxBarcodes)
        {
            Dictionary<string, PaperType> sizes = GetPaperSizeList();
            PaperType paper = sizes.ContainsKey(paperSizeIndex.ToString()) ? sizes[paperSizeIndex.ToString()] : sizes["0"];
            double height = (pageOrientation == 1) ? paper.Width : paper.Height;
            int fits = (int)((height - 2) / 0.6);
            if (pageOrientation == 1)
            {
                fits = Math.Min(fits, 6);
            }
            maxBarcodes = Math.Max(0, Math.Min(maxBarcodes, fits));
        }

        /// <summary>Selects the barcode size by its index in GetBarcodeFormats().</summary>
        public void SetMilSize(int milSizeIndex)
        {
            _MilSizeIndex = milSizeIndex;
        }

        /// <summary>
        /// Chooses the settings to print from the scanner's parameter groups (only IMAGING for an
        /// image-settings report): the mandatory parameters always, and the others unless this is a
        /// cable-connection report or only changed values are printed and the value is the default.
        /// Parameters named in AppendLastParamBarcodes go last.
        /// </summary>
        public void SetBarcodeInfo(Scanner scanner)
        {
            ParamBarcodes.Clear();
            if (scanner == null || scanner.RawParameterGroups == null)
            {
                return;
            }
            List<Parameter> last = new List<Parameter>();
            foreach (KeyValuePair<string, RawParameterGroup> group in scanner.RawParameterGroups)
            {
                if (ImageSettingsReport && group.Key != "IMAGING")
                {
                    continue;
                }
                foreach (Parameter parameter in group.Value.Parameters)
                {
                    bool mandatory = ParamBarcodes.MandatoryParams.Contains(parameter.ID);
                    bool unchanged = parameter.CurrentValue.Value == parameter.DefaultValue.Value;
                    if (!mandatory && (CableConnectionReport || (OnlyChangedParams && unchanged)))
                    {
                        continue;
                    }
                    if (_AppendLastParamBarcodes.Contains(parameter.ID))
                    {
                        last.Add(parameter);
                    }
                    else
                    {
                        ParamBarcodes.Add(parameter);
                    }
                }
            }
            foreach (Parameter parameter in last)
            {
                ParamBarcodes.Add(parameter);
            }
        }

        /// <summary>
        /// The summary lines and the barcodes: bar height and narrow-bar width limited by the
        /// settings for this layout, settings packed by the chosen type's character limit.
        /// </summary>
        protected override void BuildContent()
        {
            SetSummaryLines(_Summary);
            _TableRows.Clear();
            _Barcodes.Clear();
            _SlotsPerPage = Math.Max(1, BarcodesPerPage);
            _Staggered = DiagonalLayout;
            string layout = BarcodesPerPage + (PageOrientation == 1 ? "L" : "");
            _BarHeightMils = (BarcodeHeight > 0) ? BarcodeHeight : 500;
            if (MaxBarcodeHeights != null && MaxBarcodeHeights.ContainsKey(layout) && MaxBarcodeHeights[layout] > 0)
            {
                _BarHeightMils = Math.Min(_BarHeightMils, MaxBarcodeHeights[layout]);
            }
            _ModuleMils = MilsOf(_MilSizeIndex, (DefaultMilSize > 0) ? DefaultMilSize : 10);
            string milKey = (PageOrientation != 1) ? "default" : (BarcodesPerPage == 1 ? "landscapeOneBarcode" : "landscape");
            if (MaxBarcodeMilSizes != null && MaxBarcodeMilSizes.ContainsKey(milKey) && MaxBarcodeMilSizes[milKey] > 0)
            {
                _ModuleMils = Math.Min(_ModuleMils, MaxBarcodeMilSizes[milKey]);
            }

            ZXing.BarcodeFormat format = ZXing.BarcodeFormat.CODE_128;
            int maxChars = Max1DChars;
            if (BarcodeType == 1)
            {
                maxChars = Max1DConcatChars;
            }
            else if (BarcodeType == 2)
            {
                format = ZXing.BarcodeFormat.PDF_417;
                maxChars = MaxPDFChars;
            }
            else if (BarcodeType == 3)
            {
                format = ZXing.BarcodeFormat.DATA_MATRIX;
                maxChars = MaxDataMatrixChars;
            }

            bool enableDisable = DisplayEnableDisableParamBarcodes;
            if (enableDisable && FirstBarcodeEnableReading)
            {
                AddBarcode(ParamBarcodes.GetProgrammingBarcode("enable-parameter-barcodes"), ZXing.BarcodeFormat.CODE_128);
            }
            if (StartsWithSetDefaults)
            {
                AddBarcode(ParamBarcodes.GetProgrammingBarcode("set-defaults"), ZXing.BarcodeFormat.CODE_128);
            }
            if (ADFEraseAllRulesEnabled)
            {
                AddBarcode(ParamBarcodes.GetProgrammingBarcode("erase-all-rules"), ZXing.BarcodeFormat.CODE_128);
            }
            foreach (string[] barcode in ParamBarcodes.GetBarcodes(Math.Max(1, maxChars), BarcodeType != 0))
            {
                AddBarcode(barcode, format);
            }
            if (enableDisable && LastBarcodeDisableReading)
            {
                AddBarcode(ParamBarcodes.GetProgrammingBarcode("disable-parameter-barcodes"), ZXing.BarcodeFormat.CODE_128);
            }
        }

        private void AddBarcode(string[] barcode, ZXing.BarcodeFormat format)
        {
            ReportBarcode item = new ReportBarcode();
            item.Data = barcode[0];
            item.Caption = IncludeCaptions ? barcode[1] : "";
            item.Format = format;
            _Barcodes.Add(item);
        }
    }
}
