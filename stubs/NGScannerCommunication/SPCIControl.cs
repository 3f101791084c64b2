// Stands in for the scanner driver and the attached scanners (scanners on a serial port, SPCI):
// the serial-scanner elements of the attached-scanners file that RSMControl reads (see there),
// matched on firmware; their configuration is answered from their attribute elements.
using System.Collections.Generic;
using System.Xml;
using NGSolutionGlobals;

namespace NGScannerCommunication
{
    /// <summary>
    /// The driver of the scanners attached to a serial port (SPCI).
    /// </summary>
    public class SPCIControl
    {
        private static SPCIControl _Instance;
        private List<XmlElement> _Held = new List<XmlElement>();

        /// <summary>
        /// The driver.
        /// </summary>
        public static SPCIControl Instance()
        {
            if (_Instance == null)
            {
                _Instance = new SPCIControl();
            }
            return _Instance;
        }

        /// <summary>
        /// Reads the scanner's whole configuration as an attrib_list of attribute elements with
        /// id, datatype and value; hold keeps the scanner for this caller until ReleaseScanner.
        /// </summary>
        public SPCIStatus GetConfiguration(SPCIScanner scanner, bool hold, out string attribListXml)
        {
            attribListXml = "";
            lock (RSMControl._Lock)
            {
                XmlElement element = FindScanner(scanner);
                if (element == null)
                {
                    return SPCIStatus.NoResponse;
                }
                if (_Held.Contains(element))
                {
                    return SPCIStatus.ScannerBusy;
                }
                XmlDocument reply = new XmlDocument();
                XmlElement root = reply.CreateElement("attrib_list");
                reply.AppendChild(root);
                foreach (XmlElement attribute in element.SelectNodes("attribute"))
                {
                    RSMControl.AddAttribute(root, attribute);
                }
                if (hold)
                {
                    _Held.Add(element);
                }
                attribListXml = reply.OuterXml;
                return SPCIStatus.Success;
            }
        }

        /// <summary>
        /// Lets the scanner go, so that it can be read again.
        /// </summary>
        public void ReleaseScanner(SPCIScanner scanner)
        {
            lock (RSMControl._Lock)
            {
                _Held.Remove(FindScanner(scanner));
            }
        }

        /// <summary>
        /// The attached serial scanner with the scanner's firmware, or null.
        /// </summary>
        private static XmlElement FindScanner(SPCIScanner scanner)
        {
            RSMControl.ReadAttachedScanners();
            foreach (XmlElement element in RSMControl.AttachedScanners.SelectNodes("/attached-scanners/serial-scanner"))
            {
                if (element.GetAttribute("firmware") == scanner.Firmware)
                {
                    return element;
                }
            }
            return null;
        }
    }
}
