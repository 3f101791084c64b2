using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using System.Xml;
using NGSolutionGlobals;

namespace NGReporter
{
    /// <summary>
    /// Common base of every report: page set-up, header and footer resources, and the report's
    /// content (information lines, a table, barcodes) laid out as WPF pages, printed, or written as
    /// XPS, RTF or CSV. The content is kept in plain fields (no WPF type), so a report object loads
    /// where WPF does not run; only the methods that build pages use WPF.
    /// </summary>
    public abstract class Report
    {
        #region Content
        /// <summary>
        /// One barcode of a report: its data in a symbology, its caption lines, or a ready image
        /// (a BitmapSource or an image stream, kept as object).
        /// </summary>
        protected class ReportBarcode
        {
            public string Data;
            public ZXing.BarcodeFormat Format = ZXing.BarcodeFormat.CODE_128;
            public string Caption = "";
            public object Image;
        }

        private const double DipPerInch = 96.0;
        private static Dictionary<string, PaperType> _PaperSizes;
        private static XmlDocument _Resources;

        protected ResourceInfo _Resource = new ResourceInfo();
        protected SummaryReportInfo _Summary;
        protected object _ScannerBitmap;
        protected object _FooterBitmap;
        protected List<string[]> _InfoLines = new List<string[]>();
        protected string[] _TableHeader = new string[0];
        protected List<string[]> _TableRows = new List<string[]>();
        protected List<ReportBarcode> _Barcodes = new List<ReportBarcode>();
        protected int _SlotsPerPage = 1;
        /// <summary>Barcodes alternate left and right (diagonal layout) instead of being centred.</summary>
        protected bool _Staggered;
        /// <summary>Width of a narrow bar in thousandths of an inch.</summary>
        protected double _ModuleMils = 10;
        /// <summary>Height of a linear barcode in thousandths of an inch.</summary>
        protected double _BarHeightMils = 500;
        protected string _DocumentName = "Report";
        #endregion

        /// <summary>Margins in hundredths of an inch.</summary>
        public int LeftMargin { get; set; }
        public int RightMargin { get; set; }
        public int TopMargin { get; set; }
        public int BottomMargin { get; set; }
        /// <summary>0 = portrait, 1 = landscape.</summary>
        public int PageOrientation { get; set; }
        public int PaperSizeIndex { get; set; }

        /// <summary>True to write the column titles as the first line of a CSV file.</summary>
        public bool CSVTitleRowVisable { get; set; }

        protected Report()
        {
            LeftMargin = RightMargin = TopMargin = BottomMargin = 100;
            CSVTitleRowVisable = true;
        }

        #region Resources and page set-up
        /// <summary>
        /// The paper sizes a report can be laid out on, keyed "0", "1", ... in list order.
        /// </summary>
        public Dictionary<string, PaperType> GetPaperSizeList()
        {
            if (_PaperSizes == null)
            {
                Dictionary<string, PaperType> sizes = new Dictionary<string, PaperType>();
                sizes.Add("0", new PaperType("Letter (8.5 x 11 in)", 8.5, 11));
                sizes.Add("1", new PaperType("Legal (8.5 x 14 in)", 8.5, 14));
                sizes.Add("2", new PaperType("A4 (210 x 297 mm)", 210 / 25.4, 297 / 25.4));
                sizes.Add("3", new PaperType("A5 (148 x 210 mm)", 148 / 25.4, 210 / 25.4));
                _PaperSizes = sizes;
            }
            return _PaperSizes;
        }

        /// <summary>The header and footer resources of the report.</summary>
        public ResourceInfo GetResourceInfo()
        {
            return _Resource;
        }

        /// <summary>Replaces the header and footer resources (null gives empty ones).</summary>
        public void SetResourceInfo(ResourceInfo info)
        {
            _Resource = (info == null) ? new ResourceInfo() : info;
        }

        /// <summary>
        /// The reporter's resource file (ReporterResources.xml in ParamBarcodes.DataFilePath).
        /// </summary>
        internal static XmlDocument ReporterResources
        {
            get
            {
                if (_Resources == null)
                {
                    XmlDocument document = new XmlDocument();
                    document.Load(ParamBarcodes.DataFilePath + "\\ReporterResources.xml");
                    _Resources = document;
                }
                return _Resources;
            }
        }

        /// <summary>
        /// Copies title1..title10 of the resource node into the resource's titles; a missing title
        /// becomes "".
        /// </summary>
        protected static void LoadTitles(XmlNode node, ResourceInfo resource)
        {
            for (int i = 1; i < resource.title.Length; i++)
            {
                XmlNode title = (node == null) ? null : node.SelectSingleNode("title" + i);
                resource.title[i] = (title == null) ? "" : title.InnerText;
            }
        }

        /// <summary>Loads the titles of the reporter resource node of this report into its resources.</summary>
        protected void InitReport(string resourceNode)
        {
            LoadTitles(ReporterResources.SelectSingleNode("/reporter/" + resourceNode), _Resource);
            _DocumentName = _Resource.title[1];
        }

        private PaperType Paper
        {
            get
            {
                Dictionary<string, PaperType> sizes = GetPaperSizeList();
                string key = PaperSizeIndex.ToString();
                return sizes.ContainsKey(key) ? sizes[key] : sizes["0"];
            }
        }

        /// <summary>Page width and height in inches after the orientation.</summary>
        protected void GetPageSize(out double width, out double height)
        {
            width = (PageOrientation == 1) ? Paper.Height : Paper.Width;
            height = (PageOrientation == 1) ? Paper.Width : Paper.Height;
        }
        #endregion

        #region Content helpers
        /// <summary>The summary block printed at the top of the report.</summary>
        public void SetSummaryInfo(SummaryReportInfo info)
        {
            _Summary = info;
        }

        /// <summary>Fills the information lines from the summary block of a report.</summary>
        protected void SetSummaryLines(SummaryReportInfo info)
        {
            _InfoLines.Clear();
            if (info == null)
            {
                return;
            }
            AddInfo("Scanner", info.ScannerName);
            AddInfo("Plug-in", info.PlugInName);
            AddInfo("Configuration", info.ConfigFileName);
            AddInfo("File", info.WindowsFileName);
            AddInfo("File version", info.FileVersion);
            AddInfo("Modified", info.FileModifyDate);
            AddInfo("Firmware", info.FirmwareVersion);
            AddInfo("Printed", info.FilePrintDate);
            AddInfo("Notes", info.Notes);
            _ScannerBitmap = info.ScannerBitmapObject;
            _FooterBitmap = info.FooterBitmapObject;
        }

        /// <summary>Adds a label and value line when the value is not empty.</summary>
        protected void AddInfo(string label, string value)
        {
            if (!String.IsNullOrEmpty(value))
            {
                _InfoLines.Add(new string[] { label, value });
            }
        }

        /// <summary>
        /// One table row per parameter of the scanner (group path, title, value, default), every
        /// parameter or only those whose value differs from its default.
        /// </summary>
        protected void SetParameterRows(Scanner scanner, bool onlyChanged)
        {
            _TableHeader = new string[] { "Group", "Parameter", "Value", "Default" };
            _TableRows.Clear();
            if (scanner == null || scanner.RawParameterGroups == null)
            {
                return;
            }
            foreach (RawParameterGroup group in scanner.RawParameterGroups.Values)
            {
                foreach (Parameter parameter in group.Parameters)
                {
                    if (onlyChanged && parameter.CurrentValue.Value == parameter.DefaultValue.Value)
                    {
                        continue;
                    }
                    _TableRows.Add(new string[] { group.Title, parameter.Title, parameter.CurrentValue.Caption, parameter.DefaultValue.Caption });
                }
            }
        }

        /// <summary>
        /// The barcode sizes offered, keyed "0", "1", ...; values are milSizeInfo. The first is the
        /// report's default size.
        /// </summary>
        protected static Dictionary<string, object> MilSizeFormats()
        {
            double[] mils = { 0, 7.5, 10, 13, 15, 20 };
            Dictionary<string, object> formats = new Dictionary<string, object>();
            for (int i = 0; i < mils.Length; i++)
            {
                formats.Add(i.ToString(), new milSizeInfo(i == 0 ? "Default size" : mils[i] + " mil", mils[i]));
            }
            return formats;
        }

        /// <summary>The narrow-bar width of a size index; the default size (or an unknown index) gives defaultMils.</summary>
        protected static double MilsOf(long milSizeIndex, double defaultMils)
        {
            Dictionary<string, object> formats = MilSizeFormats();
            string key = milSizeIndex.ToString();
            double mils = formats.ContainsKey(key) ? ((milSizeInfo)formats[key]).Mils : 0;
            return (mils > 0) ? mils : defaultMils;
        }

        /// <summary>Builds the report's content from its data before it is laid out or saved.</summary>
        protected virtual void BuildContent()
        {
        }
        #endregion

        #region WPF pages
        /// <summary>
        /// Lays the report out on fixed pages: header (logo and titles), information lines, table,
        /// barcodes in their slots, and the footer with the page number on every page.
        /// </summary>
        public FixedDocument GenerateFixedDocumentReport()
        {
            BuildContent();
            double pageWidth, pageHeight;
            GetPageSize(out pageWidth, out pageHeight);
            double width = pageWidth * DipPerInch, height = pageHeight * DipPerInch;
            double left = LeftMargin * DipPerInch / 100, right = width - RightMargin * DipPerInch / 100;
            double top = TopMargin * DipPerInch / 100, bottom = height - BottomMargin * DipPerInch / 100 - 40;

            FixedDocument document = new FixedDocument();
            document.DocumentPaginator.PageSize = new Size(width, height);
            List<FixedPage> pages = new List<FixedPage>();
            FixedPage page = null;
            double y = 0;
            Action newPage = delegate
            {
                page = new FixedPage();
                page.Width = width;
                page.Height = height;
                pages.Add(page);
                y = DrawHeader(page, left, right, top);
            };
            newPage();

            // The scanner's picture sits at the right of the information lines on the first page.
            double textWidth = (_ScannerBitmap != null) ? right - left - 104 : right - left;
            if (_ScannerBitmap != null)
            {
                DrawImage(page, ToImageSource(_ScannerBitmap), right - 96, y, 96, 96);
            }
            foreach (string[] line in _InfoLines)
            {
                if (y + 16 > bottom)
                {
                    newPage();
                }
                y = DrawText(page, (line[0] == "") ? line[1] : line[0] + ":  " + line[1], left, y, textWidth, 12, false);
            }
            y += 8;

            if (_TableRows.Count > 0)
            {
                double column = (right - left) / Math.Max(1, _TableHeader.Length);
                List<string[]> rows = new List<string[]>();
                rows.Add(_TableHeader);
                rows.AddRange(_TableRows);
                for (int r = 0; r < rows.Count; r++)
                {
                    if (y + 16 > bottom)
                    {
                        newPage();
                    }
                    double rowBottom = y;
                    for (int c = 0; c < rows[r].Length; c++)
                    {
                        rowBottom = Math.Max(rowBottom, DrawText(page, rows[r][c], left + c * column, y, column - 4, 10, r == 0));
                    }
                    y = rowBottom + 2;
                }
                y += 8;
            }

            double slot = (bottom - DrawHeader(null, left, right, top)) / Math.Max(1, _SlotsPerPage);
            for (int b = 0; b < _Barcodes.Count; b++)
            {
                if (y + slot > bottom + 1)
                {
                    newPage();
                }
                DrawBarcode(page, _Barcodes[b], left, y, right - left, slot, _Staggered ? (b % 2 == 0 ? -1 : 1) : 0);
                y += slot;
            }

            for (int p = 0; p < pages.Count; p++)
            {
                DrawFooter(pages[p], left, right, bottom, "Page " + (p + 1) + " of " + pages.Count);
                PageContent content = new PageContent();
                content.Child = pages[p];
                document.Pages.Add(content);
            }
            return document;
        }

        /// <summary>Draws the logo and titles; returns the y below them.</summary>
        private double DrawHeader(FixedPage page, double left, double right, double top)
        {
            double y = top;
            if (_Resource.LogoObject != null)
            {
                if (page != null)
                {
                    DrawImage(page, ToImageSource(_Resource.LogoObject), left, y, 0, 40);
                }
                y += 44;
            }
            for (int i = 1; i < _Resource.title.Length; i++)
            {
                if (!String.IsNullOrEmpty(_Resource.title[i]))
                {
                    y = (page == null) ? y + 20 : DrawText(page, _Resource.title[i], left, y, right - left, i == 1 ? 16 : 12, i == 1);
                }
            }
            return y + 8;
        }

        private void DrawFooter(FixedPage page, double left, double right, double bottom, string pageText)
        {
            double y = bottom + 4;
            string line1 = _Resource.FooterTextLine1, line2 = _Resource.FooterTextLine2;
            if (!String.IsNullOrEmpty(line1))
            {
                y = DrawText(page, line1, left, y, right - left - 100, 8, false);
            }
            if (!String.IsNullOrEmpty(line2))
            {
                y = DrawText(page, line2, left, y, right - left - 100, 8, false);
            }
            if (!String.IsNullOrEmpty(_Resource.Hyperlink))
            {
                DrawText(page, _Resource.Hyperlink, left, y, right - left - 100, 8, false);
            }
            DrawText(page, pageText, right - 90, bottom + 4, 90, 8, false);
            if (_FooterBitmap != null)
            {
                DrawImage(page, ToImageSource(_FooterBitmap), right - 90, bottom + 16, 0, 20);
            }
        }

        /// <summary>Places wrapped text; returns the y below it.</summary>
        private static double DrawText(FixedPage page, string text, double x, double y, double width, double size, bool bold)
        {
            TextBlock block = new TextBlock();
            block.Text = text ?? "";
            block.FontFamily = new FontFamily("Arial");
            block.FontSize = size;
            block.FontWeight = bold ? FontWeights.Bold : FontWeights.Normal;
            block.TextWrapping = TextWrapping.Wrap;
            block.Width = Math.Max(10, width);
            block.Measure(new Size(block.Width, double.PositiveInfinity));
            FixedPage.SetLeft(block, x);
            FixedPage.SetTop(block, y);
            page.Children.Add(block);
            return y + Math.Max(block.DesiredSize.Height, size * 1.3);
        }

        /// <summary>Places an image; a zero width keeps the image's aspect ratio at the given height.</summary>
        private static void DrawImage(FixedPage page, ImageSource source, double x, double y, double width, double height)
        {
            if (source == null)
            {
                return;
            }
            Image image = new Image();
            image.Source = source;
            image.Height = height;
            image.Width = (width > 0) ? width : height * source.Width / Math.Max(1, source.Height);
            image.Stretch = Stretch.Fill;
            RenderOptions.SetBitmapScalingMode(image, BitmapScalingMode.NearestNeighbor);
            FixedPage.SetLeft(image, x);
            FixedPage.SetTop(image, y);
            page.Children.Add(image);
        }

        /// <summary>
        /// Draws one barcode in its slot at the report's module width: a linear barcode at the bar
        /// height, a 2D barcode with square modules; the caption goes below it. Side -1 puts it at
        /// the left, 1 at the right, 0 in the middle.
        /// </summary>
        private void DrawBarcode(FixedPage page, ReportBarcode barcode, double left, double y, double width, double slot, int side)
        {
            double captionHeight = String.IsNullOrEmpty(barcode.Caption) ? 0 : 14 * barcode.Caption.Split('\n').Length;
            double available = Math.Max(20, slot - captionHeight - 12);
            double imageWidth, imageHeight;
            ImageSource source;
            if (barcode.Image != null)
            {
                source = ToImageSource(barcode.Image);
                if (source == null)
                {
                    return;
                }
                imageHeight = Math.Min(available, source.Height);
                imageWidth = Math.Min(width, imageHeight * source.Width / Math.Max(1, source.Height));
            }
            else
            {
                BarcodeGenerator generator = new BarcodeGenerator();
                ZXing.Common.BitMatrix matrix = generator.Encode(barcode.Data, barcode.Format);
                source = generator.CreateImage(matrix, barcode.Format);
                double module = _ModuleMils * DipPerInch / 1000;
                imageWidth = matrix.Width * module;
                imageHeight = (matrix.Height == 1) ? Math.Min(available, _BarHeightMils * DipPerInch / 1000) : matrix.Height * module;
                if (imageWidth > width || imageHeight > available)
                {
                    double scale = Math.Min(width / imageWidth, available / imageHeight);
                    imageWidth *= scale;
                    imageHeight *= scale;
                }
            }
            DrawImage(page, source, left + (width - imageWidth) * (side + 1) / 2, y + 4, imageWidth, imageHeight);
            if (captionHeight > 0)
            {
                TextBlock caption = new TextBlock();
                caption.Text = barcode.Caption;
                caption.FontFamily = new FontFamily("Arial");
                caption.FontSize = 10;
                caption.Width = width;
                caption.TextAlignment = TextAlignment.Center;
                caption.TextWrapping = TextWrapping.Wrap;
                FixedPage.SetLeft(caption, left);
                FixedPage.SetTop(caption, y + imageHeight + 6);
                page.Children.Add(caption);
            }
        }

        /// <summary>An ImageSource from a BitmapSource, or decoded from an image stream or its bytes; null for anything else.</summary>
        protected static ImageSource ToImageSource(object image)
        {
            if (image is ImageSource)
            {
                return (ImageSource)image;
            }
            if (image is byte[])
            {
                image = new MemoryStream((byte[])image);
            }
            if (image is Stream)
            {
                Stream stream = (Stream)image;
                stream.Position = 0;
                return BitmapFrame.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            }
            return null;
        }

        /// <summary>Sends the report's pages to the printer the user picks in the print dialog.</summary>
        public void PrintReport()
        {
            PrintDialog dialog = new PrintDialog();
            dialog.PrintTicket.PageOrientation = (PageOrientation == 1) ? System.Printing.PageOrientation.Landscape : System.Printing.PageOrientation.Portrait;
            if (dialog.ShowDialog() == true)
            {
                dialog.PrintDocument(GenerateFixedDocumentReport().DocumentPaginator, _DocumentName);
            }
        }

        /// <summary>Writes the report's pages to an XPS file.</summary>
        public void SaveXPSReport(string fileName)
        {
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }
            XpsDocument xps = new XpsDocument(fileName, FileAccess.ReadWrite);
            try
            {
                XpsDocumentWriter writer = XpsDocument.CreateXpsDocumentWriter(xps);
                writer.Write(GenerateFixedDocumentReport());
            }
            finally
            {
                xps.Close();
            }
        }

        /// <summary>A PNG of an image (see ToImageSource) for the RTF file; null when it is no bitmap.</summary>
        private static byte[] EncodePng(object image)
        {
            BitmapSource source = ToImageSource(image) as BitmapSource;
            if (source == null)
            {
                return null;
            }
            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(source));
            MemoryStream stream = new MemoryStream();
            encoder.Save(stream);
            return stream.ToArray();
        }
        #endregion

        #region RTF and CSV
        /// <summary>
        /// Writes the same content as the pages as an RTF document: titles, information lines, the
        /// table as tab-separated lines, and each barcode as a bitmap picture with its caption.
        /// </summary>
        public void SaveRTFReport(string fileName)
        {
            BuildContent();
            double pageWidth, pageHeight;
            GetPageSize(out pageWidth, out pageHeight);
            StringBuilder rtf = new StringBuilder();
            rtf.Append("{\\rtf1\\ansi\\deff0{\\fonttbl{\\f0 Arial;}}");
            rtf.AppendFormat("\\paperw{0}\\paperh{1}\\margl{2}\\margr{3}\\margt{4}\\margb{5}{6}\\f0\\fs20\n",
                (int)(pageWidth * 1440), (int)(pageHeight * 1440), LeftMargin * 144 / 10, RightMargin * 144 / 10,
                TopMargin * 144 / 10, BottomMargin * 144 / 10, PageOrientation == 1 ? "\\landscape" : "");
            if (_Resource.LogoObject != null)
            {
                AppendPng(rtf, EncodePng(_Resource.LogoObject));
            }
            for (int i = 1; i < _Resource.title.Length; i++)
            {
                if (!String.IsNullOrEmpty(_Resource.title[i]))
                {
                    rtf.Append(i == 1 ? "{\\b\\fs32 " : "{\\fs24 ").Append(RtfText(_Resource.title[i])).Append("}\\par\n");
                }
            }
            if (_ScannerBitmap != null)
            {
                AppendPng(rtf, EncodePng(_ScannerBitmap));
            }
            foreach (string[] line in _InfoLines)
            {
                rtf.Append((line[0] == "") ? "" : "{\\b " + RtfText(line[0]) + ":} ").Append(RtfText(line[1])).Append("\\par\n");
            }
            if (_TableRows.Count > 0)
            {
                rtf.Append("\\par{\\b ").Append(RtfText(String.Join("\t", _TableHeader))).Append("}\\par\n");
                foreach (string[] row in _TableRows)
                {
                    rtf.Append(RtfText(String.Join("\t", row))).Append("\\par\n");
                }
            }
            BarcodeGenerator generator = new BarcodeGenerator();
            foreach (ReportBarcode barcode in _Barcodes)
            {
                rtf.Append("\\par\\qc ");
                if (barcode.Image != null)
                {
                    AppendPng(rtf, EncodePng(barcode.Image));
                }
                else
                {
                    ZXing.Common.BitMatrix matrix = generator.Encode(barcode.Data, barcode.Format);
                    double twips = _ModuleMils * 1.44;
                    rtf.AppendFormat("{{\\pict\\dibitmap0\\picw{0}\\pich{1}\\picwgoal{2}\\pichgoal{3}\n", matrix.Width, matrix.Height,
                        (int)(matrix.Width * twips), (int)(matrix.Height == 1 ? _BarHeightMils * 1.44 : matrix.Height * twips));
                    AppendHex(rtf, generator.CreateDib(matrix));
                    rtf.Append("}");
                }
                rtf.Append("\\par ").Append(RtfText(barcode.Caption)).Append("\\par\\ql\n");
            }
            rtf.Append("\\par{\\fs16 ").Append(RtfText(_Resource.FooterTextLine1)).Append("\\par ")
                .Append(RtfText(_Resource.FooterTextLine2)).Append("\\par ").Append(RtfText(_Resource.Hyperlink)).Append("}\\par\n");
            if (_FooterBitmap != null)
            {
                AppendPng(rtf, EncodePng(_FooterBitmap));
            }
            rtf.Append("}");
            File.WriteAllText(fileName, rtf.ToString(), Encoding.ASCII);
        }

        private static void AppendPng(StringBuilder rtf, byte[] png)
        {
            if (png == null)
            {
                return;
            }
            rtf.Append("{\\pict\\pngblip\n");
            AppendHex(rtf, png);
            rtf.Append("}\\par\n");
        }

        private static void AppendHex(StringBuilder rtf, byte[] data)
        {
            for (int i = 0; i < data.Length; i++)
            {
                rtf.Append(data[i].ToString("x2"));
                if (i % 64 == 63)
                {
                    rtf.Append('\n');
                }
            }
            rtf.Append('\n');
        }

        /// <summary>Escapes text for RTF: braces and backslashes, line breaks, and non-ASCII as \u.</summary>
        protected static string RtfText(string text)
        {
            StringBuilder result = new StringBuilder();
            foreach (char c in text ?? "")
            {
                if (c == '\\' || c == '{' || c == '}')
                {
                    result.Append('\\').Append(c);
                }
                else if (c == '\n')
                {
                    result.Append("\\line ");
                }
                else if (c == '\t')
                {
                    result.Append("\\tab ");
                }
                else if (c < 32)
                {
                }
                else if (c > 126)
                {
                    result.Append("\\u").Append((int)(short)c).Append('?');
                }
                else
                {
                    result.Append(c);
                }
            }
            return result.ToString();
        }

        /// <summary>Writes the table as CSV: the title row when CSVTitleRowVisable, then one line per row.</summary>
        public void SaveCSVReport(string fileName)
        {
            BuildContent();
            StringBuilder csv = new StringBuilder();
            if (CSVTitleRowVisable)
            {
                csv.AppendLine(CsvLine(_TableHeader));
            }
            foreach (string[] row in _TableRows)
            {
                csv.AppendLine(CsvLine(row));
            }
            File.WriteAllText(fileName, csv.ToString(), Encoding.UTF8);
        }

        private static string CsvLine(string[] fields)
        {
            string[] quoted = new string[fields.Length];
            for (int i = 0; i < fields.Length; i++)
            {
                string field = fields[i] ?? "";
                quoted[i] = (field.IndexOfAny(new char[] { ',', '"', '\r', '\n' }) >= 0) ? "\"" + field.Replace("\"", "\"\"") + "\"" : field;
            }
            return String.Join(",", quoted);
        }
        #endregion
    }

    /// <summary>The header and footer resources of a report.</summary>
    public class ResourceInfo
    {
        private object _LogoBitmap;
        private string[] _Title = new string[11];

        public ResourceInfo()
        {
            for (int i = 0; i < _Title.Length; i++)
            {
                _Title[i] = "";
            }
        }

        public string Hyperlink { get; set; }
        public string FooterTextLine1 { get; set; }
        public string FooterTextLine2 { get; set; }

        public BitmapSource LogoBitmap
        {
            get { return (BitmapSource)_LogoBitmap; }
            set { _LogoBitmap = value; }
        }

        /// <summary>The logo without naming its WPF type.</summary>
        internal object LogoObject
        {
            get { return _LogoBitmap; }
        }

        /// <summary>Title lines 1..10 of the header (index 0 is unused).</summary>
        public string[] title
        {
            get { return _Title; }
        }
    }

    /// <summary>A paper size; width and height in inches in portrait.</summary>
    public class PaperType
    {
        public PaperType(string name, double width, double height)
        {
            PaperName = name;
            Width = width;
            Height = height;
        }

        public string PaperName { get; private set; }
        public double Width { get; private set; }
        public double Height { get; private set; }
    }

    /// <summary>A barcode size choice: its description and narrow-bar width in mils (0 = the default).</summary>
    public class milSizeInfo
    {
        public milSizeInfo(string description, double mils)
        {
            desc = description;
            Mils = mils;
        }

        public string desc { get; private set; }
        public double Mils { get; private set; }
    }

    public enum PageOrientation
    {
        Portrait,
        Landscape
    }

    /// <summary>Error log of the reporter.</summary>
    public static class ReporterUtil
    {
        public static bool LoggingEnabled { get; set; }

        /// <summary>
        /// When logging is enabled, appends the time, the message and the exception to
        /// Logs\Reporter.log in the application data folder.
        /// </summary>
        public static void LogError(string message, Exception ex)
        {
            if (!LoggingEnabled)
            {
                return;
            }
            try
            {
                string folder = DorriLia.Paths.ApplicationData + "\\Logs";
                Directory.CreateDirectory(folder);
                File.AppendAllText(folder + "\\Reporter.log", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "  " + message
                    + ((ex == null || ex.ToString() == message) ? "" : Environment.NewLine + ex) + Environment.NewLine);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }
    }
}
