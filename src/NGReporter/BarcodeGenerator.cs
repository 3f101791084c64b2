using System.Collections.Generic;
using System.IO;
using System.Windows.Media.Imaging;
using ZXing;
using ZXing.Common;

namespace NGReporter
{
    /// <summary>
    /// Makes barcodes: the module matrix of the data in a symbology (ZXing's encoders), and from it
    /// a WPF image for the pages (ZXing's WPF writer) or a device-independent bitmap for RTF files. One module is one
    /// pixel; the report scales it to the mil size.
    /// </summary>
    public class BarcodeGenerator
    {
        /// <summary>The modules of the data, without quiet zone (a linear barcode is one row high).</summary>
        public BitMatrix Encode(string data, BarcodeFormat format)
        {
            Dictionary<EncodeHintType, object> hints = new Dictionary<EncodeHintType, object>();
            hints.Add(EncodeHintType.MARGIN, 0);
            return new MultiFormatWriter().encode(data ?? "", format, 0, 0, hints);
        }

        /// <summary>
        /// A black-on-white image of the matrix, drawn by ZXing's WPF writer (one pixel a module, no
        /// human-readable text).
        /// </summary>
        public BitmapSource CreateImage(BitMatrix matrix, BarcodeFormat format)
        {
            EncodingOptions options = new EncodingOptions();
            options.PureBarcode = true;
            WriteableBitmap image = new ZXing.Rendering.WriteableBitmapRenderer().Render(matrix, format, "", options);
            image.Freeze();
            return image;
        }

        /// <summary>
        /// The matrix as a 24-bit device-independent bitmap (BITMAPINFOHEADER and bottom-up rows
        /// padded to four bytes), the form RTF's \dibitmap picture takes.
        /// </summary>
        public byte[] CreateDib(BitMatrix matrix)
        {
            int stride = (matrix.Width * 3 + 3) & ~3;
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(40);
            writer.Write(matrix.Width);
            writer.Write(matrix.Height);
            writer.Write((short)1);
            writer.Write((short)24);
            writer.Write(0);
            writer.Write(stride * matrix.Height);
            writer.Write(3780);
            writer.Write(3780);
            writer.Write(0);
            writer.Write(0);
            for (int y = matrix.Height - 1; y >= 0; y--)
            {
                byte[] row = new byte[stride];
                for (int x = 0; x < matrix.Width; x++)
                {
                    byte value = matrix[x, y] ? (byte)0 : (byte)255;
                    row[x * 3] = row[x * 3 + 1] = row[x * 3 + 2] = value;
                }
                writer.Write(row);
            }
            writer.Flush();
            return stream.ToArray();
        }
    }
}
