using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace NGVendor
{
    /// <summary>
    /// The branding of the application: whether it is an OEM build, and the vendor's texts. Both come
    /// from VendorInfo.xml beside the program; without that file it is no OEM build and has no texts.
    /// </summary>
    public static partial class VendorInfo
    {
        private static XmlDocument _VendorDocument;

        /// <summary>
        /// True only when the vendor file says oem="true".
        /// </summary>
        public static bool IsOEM
        {
            get
            {
                XmlElement root = GetVendorDocument().DocumentElement;
                return root != null && root.GetAttribute("oem") == "true";
            }
        }

        /// <summary>
        /// The vendor text with the given key, or "" when there is none.
        /// </summary>
        public static string GetText(string key)
        {
            XmlElement root = GetVendorDocument().DocumentElement;
            if (root == null)
            {
                return "";
            }
            foreach (XmlNode text in root.SelectNodes("text"))
            {
                if (text.Attributes["key"] != null && text.Attributes["key"].Value == key)
                {
                    return text.InnerText;
                }
            }
            return "";
        }

        /// <summary>
        /// Loaded once; Paths is not used here, because Paths itself asks for IsOEM while it is built.
        /// </summary>
        private static XmlDocument GetVendorDocument()
        {
            if (_VendorDocument == null)
            {
                XmlDocument document = new XmlDocument();
                string file = Path.Combine(Application.StartupPath, "VendorInfo.xml");
                if (File.Exists(file))
                {
                    document.Load(file);
                }
                _VendorDocument = document;
            }
            return _VendorDocument;
        }
    }
}
