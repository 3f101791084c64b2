// Stands in for the scanner driver and the attached scanners (scanners on USB, RSM): the scanners
// come from the XML file that the setting
// /appconfig/settings/preference/scanner-stand-in/attached-scanners-file names (a relative path is
// taken from the program folder), read again whenever that file or setting changes:
//   <attached-scanners>
//     <scanner model="..." serial="..." firmware="..." secondary-model="..." secondary-firmware="..." bluetooth-state="0">
//       <property name="DeviceClass">...</property>
//       <attribute id="616" datatype="S">value</attribute>
//     </scanner>
//     <serial-scanner firmware="..."> <attribute .../> </serial-scanner>
//   </attached-scanners>
// Attribute reads answer from the file and the writes this stand-in got (persistent writes go into
// the file's attributes in memory, temporary ones last until the scanner reboots). Beeper/LED,
// reboot, auto-switching and clean-up calls are kept in CallRecord.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Xml;
using DorriLia;
using NGSolutionGlobals;

namespace NGScannerCommunication
{
    /// <summary>
    /// The driver of the scanners attached over USB (RSM).
    /// </summary>
    public class RSMControl
    {
        /// <summary>
        /// Status values of the RSM calls.
        /// </summary>
        public static class ErrorCodes
        {
            /// <summary>The call succeeded.</summary>
            public const RSMStatus Success = RSMStatus.Success;
            /// <summary>The scanner did not answer the attribute call.</summary>
            public const RSMStatus ScannerAttrib = RSMStatus.ScannerAttrib;
            /// <summary>The reply could not be read.</summary>
            public const RSMStatus InvalidReply = RSMStatus.InvalidReply;
            /// <summary>The reply lacks the data asked for.</summary>
            public const RSMStatus DataUnknown = RSMStatus.DataUnknown;
        }

        private const string SettingPath = "/appconfig/settings/preference/scanner-stand-in/attached-scanners-file";

        private static RSMControl _Instance;
        internal static readonly object _Lock = new object();
        private static string _LoadedFile;
        private static DateTime _LoadedTime;
        private static XmlDocument _Attached = new XmlDocument();
        private static Dictionary<XmlElement, Dictionary<string, XmlElement>> _Temporary = new Dictionary<XmlElement, Dictionary<string, XmlElement>>();

        private IScannerDataProvider _DataProvider;
        private List<string> _CallRecord = new List<string>();

        /// <summary>
        /// Raised with the scanners found when the attached scanners are read.
        /// </summary>
        public event RSMScannerDiscoveryEventHandler ScannersFound;

        /// <summary>
        /// Whether the scanner is put in privilege mode for programming.
        /// </summary>
        public bool EnterPrivilegeModeWhenProgramming { get; set; }

        /// <summary>
        /// The beeper/LED, reboot, auto-switching and clean-up calls received, oldest first.
        /// </summary>
        internal List<string> CallRecord
        {
            get { lock (_Lock) { return new List<string>(_CallRecord); } }
        }

        /// <summary>
        /// The driver, which asks the data provider for the plug-ins of the scanners it finds.
        /// </summary>
        public static RSMControl Instance(IScannerDataProvider dataProvider)
        {
            if (_Instance == null)
            {
                _Instance = new RSMControl();
            }
            _Instance._DataProvider = dataProvider;
            _Instance.GetLocalScanners();
            return _Instance;
        }

        /// <summary>
        /// The scanners attached to this computer; the file is read again when it changed, and the
        /// scanners then found are announced through ScannersFound.
        /// </summary>
        public List<RSMScanner> GetLocalScanners()
        {
            bool found;
            List<RSMScanner> scanners = new List<RSMScanner>();
            lock (_Lock)
            {
                found = ReadAttachedScanners();
                int id = 0;
                foreach (XmlElement element in _Attached.SelectNodes("/attached-scanners/scanner"))
                {
                    id++;
                    RSMScanner scanner = new RSMScanner(element.GetAttribute("serial"), element.GetAttribute("model"), IPAddress.Loopback);
                    scanner.Id = id;
                    Fill(scanner, element);
                    scanners.Add(scanner);
                }
            }
            if (found && scanners.Count > 0 && ScannersFound != null)
            {
                ScannersFound(this, new RSMScannerDiscoveryArgs(new List<RSMScanner>(scanners)));
            }
            return scanners;
        }

        /// <summary>
        /// Reads the given attributes (request "&lt;attrib_list&gt;id,id&lt;/attrib_list&gt;") into
        /// an attrib_list of attribute elements with id, datatype and value; unknown ids are left out.
        /// </summary>
        public RSMStatus GetScannerAttributes(RSMScanner scanner, string requestXml, out string responseXml)
        {
            responseXml = "";
            XmlDocument request = new XmlDocument();
            request.LoadXml(requestXml);
            lock (_Lock)
            {
                XmlElement element = FindScanner(scanner);
                if (element == null)
                {
                    return RSMStatus.ScannerAttrib;
                }
                XmlDocument reply = new XmlDocument();
                XmlElement root = reply.CreateElement("attrib_list");
                reply.AppendChild(root);
                foreach (string id in request.DocumentElement.InnerText.Split(','))
                {
                    XmlElement attribute = FindAttribute(element, id.Trim());
                    if (attribute != null)
                    {
                        AddAttribute(root, attribute);
                    }
                }
                responseXml = reply.OuterXml;
                return RSMStatus.Success;
            }
        }

        /// <summary>
        /// Lists the ids of every attribute the scanner has, as attrib_list/attribute elements.
        /// </summary>
        public RSMStatus GetAllScannerAttributes(RSMScanner scanner, out string responseXml)
        {
            responseXml = "";
            lock (_Lock)
            {
                XmlElement element = FindScanner(scanner);
                if (element == null)
                {
                    return RSMStatus.ScannerAttrib;
                }
                XmlDocument reply = new XmlDocument();
                XmlElement root = reply.CreateElement("attrib_list");
                reply.AppendChild(root);
                foreach (XmlElement attribute in element.SelectNodes("attribute"))
                {
                    AddChild(root, "attribute", attribute.GetAttribute("id"));
                }
                responseXml = reply.OuterXml;
                return RSMStatus.Success;
            }
        }

        /// <summary>
        /// Writes the attributes of an attrib_list (attribute elements with id, datatype, value);
        /// persistent writes outlive a reboot, the others last until the scanner reboots.
        /// </summary>
        public RSMStatus SetAttributes(RSMScanner scanner, string attribListXml, bool persistent)
        {
            XmlDocument request = new XmlDocument();
            request.LoadXml(attribListXml);
            lock (_Lock)
            {
                XmlElement element = FindScanner(scanner);
                if (element == null)
                {
                    return RSMStatus.ScannerAttrib;
                }
                if (!_Temporary.ContainsKey(element))
                {
                    _Temporary.Add(element, new Dictionary<string, XmlElement>());
                }
                foreach (XmlElement item in request.DocumentElement.SelectNodes("attribute"))
                {
                    string id = item["id"].InnerText.Trim();
                    XmlElement attribute = _Attached.CreateElement("attribute");
                    attribute.SetAttribute("id", id);
                    attribute.SetAttribute("datatype", item["datatype"].InnerText);
                    attribute.InnerText = item["value"].InnerText;
                    _Temporary[element].Remove(id);
                    if (persistent)
                    {
                        XmlElement stored = (XmlElement)element.SelectSingleNode("attribute[@id='" + id + "']");
                        if (stored != null)
                        {
                            element.ReplaceChild(attribute, stored);
                        }
                        else
                        {
                            element.AppendChild(attribute);
                        }
                    }
                    else
                    {
                        _Temporary[element].Add(id, attribute);
                    }
                }
                return RSMStatus.Success;
            }
        }

        /// <summary>
        /// Sends beeper/LED codes one after the other with the delay between them.
        /// </summary>
        public RSMStatus ControlBeeperLED(RSMScanner scanner, List<BeeperLEDCode> codes, TimeSpan delay)
        {
            return ControlBeeperLED(scanner, codes.ConvertAll(code => (int)code), delay);
        }

        /// <summary>
        /// Sends device beeper/LED codes one after the other with the delay between them.
        /// </summary>
        public RSMStatus ControlBeeperLED(RSMScanner scanner, List<int> codes, TimeSpan delay)
        {
            lock (_Lock)
            {
                if (FindScanner(scanner) == null)
                {
                    return RSMStatus.ScannerAttrib;
                }
                _CallRecord.Add(scanner.SerialNumber + " beeper-led " + string.Join(",", codes) + " " + delay.TotalMilliseconds + "ms");
                return RSMStatus.Success;
            }
        }

        /// <summary>
        /// Sends one beeper/LED code.
        /// </summary>
        public RSMStatus ControlBeeperLED(RSMScanner scanner, BeeperLEDCode code)
        {
            return ControlBeeperLED(scanner, (int)code);
        }

        /// <summary>
        /// Sends one device beeper/LED code.
        /// </summary>
        public RSMStatus ControlBeeperLED(RSMScanner scanner, int code)
        {
            return ControlBeeperLED(scanner, new List<int> { code }, TimeSpan.Zero);
        }

        /// <summary>
        /// Reads the scanner's firmware, topology, properties, configuration name and plug-ins again.
        /// </summary>
        public void RefreshScanner(ref RSMScanner scanner)
        {
            UpdateTopology(ref scanner);
        }

        /// <summary>
        /// Reads the scanner's topology (secondary model and firmware, Bluetooth state) and the
        /// rest of its data again.
        /// </summary>
        public RSMStatus UpdateTopology(ref RSMScanner scanner)
        {
            lock (_Lock)
            {
                XmlElement element = FindScanner(scanner);
                if (element == null)
                {
                    return RSMStatus.ScannerAttrib;
                }
                Fill(scanner, element);
                return RSMStatus.Success;
            }
        }

        /// <summary>
        /// Turns the driver's switching of scanners between hosts on or off.
        /// </summary>
        public void SetCoreScannerAutoSwitching(bool enable)
        {
            lock (_Lock)
            {
                _CallRecord.Add("auto-switching " + (enable ? "on" : "off"));
            }
        }

        /// <summary>
        /// Reboots a scanner: its temporary attribute values are lost.
        /// </summary>
        public void RebootDevice(RSMScanner scanner)
        {
            lock (_Lock)
            {
                XmlElement element = FindScanner(scanner);
                if (element != null)
                {
                    _Temporary.Remove(element);
                    _CallRecord.Add(scanner.SerialNumber + " reboot");
                }
            }
        }

        /// <summary>
        /// Reboots every attached scanner: all temporary attribute values are lost.
        /// </summary>
        public void RebootAllScanners()
        {
            lock (_Lock)
            {
                _Temporary.Clear();
                _CallRecord.Add("reboot all");
            }
        }

        /// <summary>
        /// Closes the driver; the attached scanners are read afresh on the next call.
        /// </summary>
        public void Cleanup()
        {
            lock (_Lock)
            {
                _LoadedFile = null;
                _Attached = new XmlDocument();
                _Temporary.Clear();
                _CallRecord.Add("cleanup");
            }
        }

        /// <summary>
        /// Reads the attached-scanners file when the setting or the file changed since the last
        /// read; true when it was read. No setting or no file means no attached scanners.
        /// </summary>
        internal static bool ReadAttachedScanners()
        {
            string file = ApplicationResource.GetManager().GetSettingNode(SettingPath);
            if (file != "" && !Path.IsPathRooted(file))
            {
                file = Path.Combine(Paths.App, file);
            }
            DateTime time = File.Exists(file) ? File.GetLastWriteTimeUtc(file) : DateTime.MinValue;
            if (file == _LoadedFile && time == _LoadedTime)
            {
                return false;
            }
            _LoadedFile = file;
            _LoadedTime = time;
            _Attached = new XmlDocument();
            _Temporary.Clear();
            if (time != DateTime.MinValue)
            {
                _Attached.Load(file);
            }
            return true;
        }

        /// <summary>
        /// The attached scanner with the scanner's model and serial number, or null.
        /// </summary>
        private static XmlElement FindScanner(RSMScanner scanner)
        {
            ReadAttachedScanners();
            foreach (XmlElement element in _Attached.SelectNodes("/attached-scanners/scanner"))
            {
                if (element.GetAttribute("serial") == scanner.SerialNumber && element.GetAttribute("model") == scanner.Model)
                {
                    return element;
                }
            }
            return null;
        }

        /// <summary>
        /// The scanner's current attribute: a temporary value first, then the stored one.
        /// </summary>
        private static XmlElement FindAttribute(XmlElement element, string id)
        {
            if (_Temporary.ContainsKey(element) && _Temporary[element].ContainsKey(id))
            {
                return _Temporary[element][id];
            }
            return (XmlElement)element.SelectSingleNode("attribute[@id='" + id + "']");
        }

        /// <summary>
        /// The attached-scanners document as last read.
        /// </summary>
        internal static XmlDocument AttachedScanners
        {
            get { return _Attached; }
        }

        private static void AddChild(XmlElement parent, string name, string text)
        {
            XmlElement child = parent.OwnerDocument.CreateElement(name);
            child.InnerText = text;
            parent.AppendChild(child);
        }

        /// <summary>
        /// Adds a stored attribute to a reply as an attribute element with id, datatype and value.
        /// </summary>
        internal static void AddAttribute(XmlElement reply, XmlElement attribute)
        {
            XmlElement item = reply.OwnerDocument.CreateElement("attribute");
            AddChild(item, "id", attribute.GetAttribute("id"));
            AddChild(item, "datatype", attribute.GetAttribute("datatype"));
            AddChild(item, "value", attribute.InnerText);
            reply.AppendChild(item);
        }

        /// <summary>
        /// Copies the attached scanner's data into the scanner object; its plug-ins come from the
        /// data provider.
        /// </summary>
        private void Fill(RSMScanner scanner, XmlElement element)
        {
            int bluetoothState = 0;
            int.TryParse(element.GetAttribute("bluetooth-state"), out bluetoothState);
            scanner.Firmware = element.GetAttribute("firmware");
            scanner.SecondaryModel = element.GetAttribute("secondary-model");
            scanner.SecondaryFirmware = element.GetAttribute("secondary-firmware");
            scanner.BluetoothState = bluetoothState;
            scanner.Properties.Clear();
            foreach (XmlElement property in element.SelectNodes("property"))
            {
                scanner.Properties[property.GetAttribute("name")] = property.InnerText;
            }
            XmlElement configName = FindAttribute(element, "616");
            scanner.ConfigName = configName != null ? configName.InnerText : "";
            XmlElement rsmVersion = FindAttribute(element, "20011");
            Version version;
            scanner.IsRSM2 = rsmVersion != null && Version.TryParse(rsmVersion.InnerText, out version) && version >= new Version(2, 0);
            if (_DataProvider != null)
            {
                if (string.IsNullOrEmpty(scanner.SecondaryModel))
                {
                    scanner.PlugIn = _DataProvider.GetScannerPluginVersion(scanner.Model, scanner.Firmware, "");
                }
                else
                {
                    scanner.PlugIn = _DataProvider.GetCombinedScannerPluginVersion(scanner.Model, scanner.Firmware, "", scanner.SecondaryModel, scanner.SecondaryFirmware, scanner.BluetoothState);
                }
                scanner.LatestPlugIn = _DataProvider.GetPlugin(scanner.Model).LatestPlugIn;
            }
        }
    }
}
