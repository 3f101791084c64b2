using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Xml;
using NGSolutionGlobals;

namespace NGPluginManager
{
    /// <summary>
    /// The local plug-in repository: the plug-ins in the plug-in folder, and the reader of the
    /// parameter definitions that plug-ins and the application settings share.
    /// A plug-in file is a zip holding CONFIGXML.xml and, optionally, FirmwareDownload.xml (the
    /// ScannerPluginFileTypes names). CONFIGXML.xml is a &lt;plug-in&gt; node with the version
    /// (see readVersion), capabilities (FillCapabilities), programming-barcodes and parameters
    /// (GetScanner), picture and images (ScannerPlugInVersion.Picture, Images).
    /// </summary>
    public class PluginManager
    {
        private static PluginManager _PluginManager;

        private string _PluginFolder;
        private string _TempFolder;
        private List<ScannerPlugInVersion> _Versions;

        private PluginManager(string pluginFolder, string tempFolder)
        {
            _PluginFolder = pluginFolder;
            _TempFolder = tempFolder;
        }

        /// <summary>
        /// The instance made by the first GetPluginManager(pluginFolder, tempFolder, logFolder) call.
        /// </summary>
        public static PluginManager GetPluginManager()
        {
            return _PluginManager;
        }

        /// <summary>
        /// Makes the instance on the first call; later calls return that same instance. Nothing is
        /// logged, so the log folder is not kept.
        /// </summary>
        public static PluginManager GetPluginManager(string pluginFolder, string tempFolder, string logFolder)
        {
            if (_PluginManager == null)
            {
                _PluginManager = new PluginManager(pluginFolder, tempFolder);
            }
            return _PluginManager;
        }

        #region Repository
        /// <summary>
        /// The local plug-ins by family. Each call gives new family and plug-in objects over the
        /// repository's versions, so callers may change the lists they get.
        /// </summary>
        public List<ScannerFamily> GetLocalPluginList()
        {
            List<ScannerFamily> families = new List<ScannerFamily>();
            foreach (ScannerPlugIn plugIn in selectPlugIns(v => true))
            {
                ScannerPlugInVersion latest = plugIn.LatestPlugIn;
                ScannerFamily family = families.Find(f => f.Name == latest.Family);
                if (family == null)
                {
                    family = new ScannerFamily(latest.Family);
                    families.Add(family);
                }
                family.ScannerPlugInList.Add(plugIn);
            }
            return families;
        }

        /// <summary>
        /// The plug-ins with versions for the model, or of the family of that name.
        /// </summary>
        public List<ScannerPlugIn> GetLocalPluginListByModel(string model)
        {
            return selectPlugIns(v => v.Models.Contains(model) || v.Family == model);
        }

        /// <summary>
        /// The plug-ins with versions for both models.
        /// </summary>
        public List<ScannerPlugIn> GetLocalPluginListByModels(string model, string secondaryModel)
        {
            return selectPlugIns(v => v.Models.Contains(model) && v.Models.Contains(secondaryModel));
        }

        /// <summary>
        /// The plug-ins for the model, holding only their versions with that firmware (as the
        /// version's own, combined or a component's firmware).
        /// </summary>
        public List<ScannerPlugIn> GetLocalPluginListByModelFirmware(string model, string firmware)
        {
            return selectPlugIns(v => (v.Models.Contains(model) || v.Family == model) && hasFirmware(v, firmware));
        }

        /// <summary>
        /// The plug-ins holding only their versions with that firmware.
        /// </summary>
        public List<ScannerPlugIn> GetLocalPluginListByFirmware(string firmware)
        {
            return selectPlugIns(v => hasFirmware(v, firmware));
        }

        /// <summary>
        /// Drops the versions whose files are no longer in the plug-in folder.
        /// </summary>
        public void ValidatePluginList()
        {
            if (_Versions != null)
            {
                _Versions.RemoveAll(v => !File.Exists(v.FilePaths[GlobalEnumerations.ScannerPluginFileTypes.CONFIGXML]));
            }
        }

        /// <summary>
        /// Reads the plug-ins of the plug-in folder again: one sub-folder per version, named by
        /// its full name, listed in full-name order, and their images. A folder that cannot be read
        /// is left out.
        /// </summary>
        public void RefreshLocalPluginList()
        {
            List<ScannerPlugInVersion> versions = new List<ScannerPlugInVersion>();
            Directory.CreateDirectory(_PluginFolder);
            foreach (string folder in Directory.GetDirectories(_PluginFolder))
            {
                try
                {
                    versions.Add(readVersion(folder));
                }
                catch (Exception)
                {
                }
            }
            versions.Sort((a, b) => string.CompareOrdinal(a.FullNameEx, b.FullNameEx));
            _Versions = versions;
            Images.RefreshImageDictionary();
        }

        /// <summary>
        /// Imports a plug-in file (a zip of the files ScannerPluginFileTypes names, as
        /// "&lt;type&gt;.xml") into the plug-in folder: it is unpacked into the temp folder, read,
        /// then copied to a folder named by its full name. A file that is not such a zip gives
        /// PluginZipFileCorrupted; a version that is already there with the same or a higher build
        /// gives PluginNameStructFileConflict with that version's full name as message; a newer
        /// build replaces it.
        /// </summary>
        public void ImportPlugin(string fileName, out string importedPluginName)
        {
            if (!File.Exists(fileName))
            {
                throw new PluginManagerException(ExceptionType.PluginFileNonExist, fileName);
            }
            string tempFolder = Path.Combine(_TempFolder, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(tempFolder);
            try
            {
                ScannerPlugInVersion version;
                try
                {
                    using (ZipArchive archive = ZipFile.OpenRead(fileName))
                    {
                        foreach (GlobalEnumerations.ScannerPluginFileTypes type in Enum.GetValues(typeof(GlobalEnumerations.ScannerPluginFileTypes)))
                        {
                            ZipArchiveEntry entry = archive.GetEntry(type + ".xml");
                            if (entry != null)
                            {
                                entry.ExtractToFile(Path.Combine(tempFolder, entry.Name));
                            }
                        }
                    }
                    version = readVersion(tempFolder);
                }
                catch (Exception ex)
                {
                    throw new PluginManagerException(ExceptionType.PluginZipFileCorrupted, ex.Message);
                }

                string target = Path.Combine(_PluginFolder, version.FullNameEx);
                if (Directory.Exists(target))
                {
                    ScannerPlugInVersion existing = readVersion(target);
                    if (existing.Build >= version.Build)
                    {
                        throw new PluginManagerException(ExceptionType.PluginNameStructFileConflict, existing.FullNameEx);
                    }
                    Directory.Delete(target, true);
                }
                Directory.CreateDirectory(target);
                foreach (string file in Directory.GetFiles(tempFolder))
                {
                    File.Copy(file, Path.Combine(target, Path.GetFileName(file)));
                }
                importedPluginName = version.FullNameEx;
            }
            finally
            {
                Directory.Delete(tempFolder, true);
            }
            RefreshLocalPluginList();
        }

        /// <summary>
        /// Reads the capabilities of the version from its config XML
        /// (/plug-in/capabilities/capability: id, capability children, attribute children with id
        /// and text) and its firmware download capability and driver version from its
        /// FirmwareDownload file (/firmware-download @capability, @driver-version).
        /// </summary>
        public void FillCapabilities(ScannerPlugInVersion version)
        {
            XmlDocument config = loadXml(version.FilePaths[GlobalEnumerations.ScannerPluginFileTypes.CONFIGXML]);
            version.Capabilities.Clear();
            foreach (XmlElement node in config.SelectNodes("/plug-in/capabilities/capability"))
            {
                GlobalEnumerations.NGScannerCapabilities id;
                if (Enum.TryParse(node.GetAttribute("id"), out id))
                {
                    version.Capabilities[id] = readCapability(node);
                }
            }
            string download;
            if (version.FilePaths.TryGetValue(GlobalEnumerations.ScannerPluginFileTypes.FirmwareDownload, out download))
            {
                XmlElement root = loadXml(download).DocumentElement;
                version.FirmwareDownloadCapability = (GlobalEnumerations.FirmwareDownloadCapabilities)Enum.Parse(typeof(GlobalEnumerations.FirmwareDownloadCapabilities), root.GetAttribute("capability"));
                version.FirmwareDownloadDriverVersion = new Version(root.GetAttribute("driver-version"));
            }
        }

        /// <summary>
        /// A new scanner configuration of the version: its parameter tree (/plug-in/parameters,
        /// read as ReadParameters reads), the parameters flat and by top-level group, its
        /// capabilities, programming barcode types (/plug-in/programming-barcodes/*) and RSM batch
        /// size, every parameter at its default.
        /// </summary>
        public Scanner GetScanner(ScannerPlugInVersion version)
        {
            XmlDocument config = loadXml(version.FilePaths[GlobalEnumerations.ScannerPluginFileTypes.CONFIGXML]);
            Scanner scanner = new Scanner(version.Family, "", "");
            scanner.Plugin = version;
            scanner.RSMBatchSize = config.DocumentElement.GetAttribute("rsm-attribute-batch-size");
            scanner.ScannerParameters.AddRange(ReadParameters(config.SelectNodes("/plug-in/parameters/*")));
            foreach (ParameterItem item in scanner.ScannerParameters)
            {
                ParameterGroup group = item.Item as ParameterGroup;
                RawParameterGroup rawGroup = null;
                if (group != null)
                {
                    rawGroup = new RawParameterGroup(group.Name, group.Title);
                    scanner.RawParameterGroups[group.Name] = rawGroup;
                }
                addRawParameters(scanner, rawGroup, item);
            }
            FillCapabilities(version);
            foreach (KeyValuePair<GlobalEnumerations.NGScannerCapabilities, Capability> capability in version.Capabilities)
            {
                scanner.Capabilities.Add(capability.Key, capability.Value);
            }
            foreach (XmlElement node in config.SelectNodes("/plug-in/programming-barcodes/*"))
            {
                scanner.SupportedProgrammingBarcodeTypes.Add(new ProgrammingBarcodeType()
                {
                    BarcodeID = node.GetAttribute("id"),
                    MaxBarcodesPerPage = readInt(node, "max-barcodes-per-page"),
                    MaxCharLength = readInt(node, "max-char-length"),
                    BarcodeHeight = readInt(node, "barcode-height"),
                    MILSize = readInt(node, "mil-size")
                });
            }
            return scanner;
        }

        private void addRawParameters(Scanner scanner, RawParameterGroup rawGroup, ParameterItem item)
        {
            Parameter parameter = item.Item as Parameter;
            if (parameter != null)
            {
                if (!scanner.RawParameterDictionary.ContainsKey(parameter.ID))
                {
                    scanner.RawParameterDictionary.Add(parameter.ID, parameter);
                }
                if (rawGroup != null)
                {
                    rawGroup.Parameters.Add(parameter);
                }
                return;
            }
            foreach (ParameterItem child in ((ParameterGroup)item.Item).Items)
            {
                addRawParameters(scanner, rawGroup, child);
            }
        }

        private List<ScannerPlugIn> selectPlugIns(Func<ScannerPlugInVersion, bool> match)
        {
            if (_Versions == null)
            {
                RefreshLocalPluginList();
            }
            List<ScannerPlugIn> plugIns = new List<ScannerPlugIn>();
            foreach (ScannerPlugInVersion version in _Versions)
            {
                if (!match(version))
                {
                    continue;
                }
                ScannerPlugIn plugIn = new ScannerPlugIn(version.Family, version.Name);
                int index = plugIns.IndexOf(plugIn);
                if (index < 0)
                {
                    plugIns.Add(plugIn);
                }
                else
                {
                    plugIn = plugIns[index];
                }
                plugIn.AddPluginVersion(version);
            }
            return plugIns;
        }

        private static bool hasFirmware(ScannerPlugInVersion version, string firmware)
        {
            return version.Firmware == firmware || version.CombinedFirmware == firmware || version.FirmwareComponents.ContainsValue(firmware);
        }

        /// <summary>
        /// The version in a plug-in folder, from its config XML: /plug-in @family, @name,
        /// @revision, @build, @firmware, @combined-firmware, @firmware-display-name (else the
        /// firmware), @rsm-version; models/model; firmware-components/component (@model, text).
        /// </summary>
        private ScannerPlugInVersion readVersion(string folder)
        {
            ScannerPlugInVersion version = new ScannerPlugInVersion();
            foreach (GlobalEnumerations.ScannerPluginFileTypes type in Enum.GetValues(typeof(GlobalEnumerations.ScannerPluginFileTypes)))
            {
                string file = Path.Combine(folder, type + ".xml");
                if (File.Exists(file))
                {
                    version.FilePaths.Add(type, file);
                }
            }
            XmlElement root = loadXml(version.FilePaths[GlobalEnumerations.ScannerPluginFileTypes.CONFIGXML]).DocumentElement;
            version.Family = root.GetAttribute("family");
            version.Name = root.GetAttribute("name");
            version.Revision = root.GetAttribute("revision");
            if (version.Family == "" || version.Name == "" || version.Revision == "")
            {
                throw new InvalidDataException("The plug-in has no family, name or revision.");
            }
            version.FullName = version.FullNameEx;
            version.Build = readInt(root, "build");
            version.Firmware = root.GetAttribute("firmware");
            version.CombinedFirmware = root.GetAttribute("combined-firmware");
            version.FirmwareDisplayName = root.HasAttribute("firmware-display-name") ? root.GetAttribute("firmware-display-name") : version.Firmware;
            version.RSMVersion = readInt(root, "rsm-version");
            foreach (XmlNode model in root.SelectNodes("models/model"))
            {
                version.Models.Add(model.InnerText);
            }
            foreach (XmlElement component in root.SelectNodes("firmware-components/component"))
            {
                version.FirmwareComponents[component.GetAttribute("model")] = component.InnerText;
            }
            version.IsAvailable = true;
            return version;
        }

        private Capability readCapability(XmlElement node)
        {
            List<Capability> capabilities = new List<Capability>();
            List<NGSolutionGlobals.Attribute> attributes = new List<NGSolutionGlobals.Attribute>();
            foreach (XmlElement child in node.SelectNodes("capability"))
            {
                capabilities.Add(readCapability(child));
            }
            foreach (XmlElement child in node.SelectNodes("attribute"))
            {
                attributes.Add(new NGSolutionGlobals.Attribute() { ID = child.GetAttribute("id"), Value = child.InnerText });
            }
            return new Capability() { ID = node.GetAttribute("id"), Capabilities = capabilities, Attributes = attributes };
        }

        private static int readInt(XmlElement element, string name)
        {
            int value;
            int.TryParse(element.GetAttribute(name), out value);
            return value;
        }

        private static XmlDocument loadXml(string file)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(file);
            return doc;
        }
        #endregion

        #region Parameter definitions
        /// <summary>
        /// Reads a tree of parameter definitions:
        /// &lt;group name title ui-type show-title&gt; holds groups and parameters;
        /// &lt;parameter id title ui-type permission value-type data-type default&gt; holds its allowed
        /// values as &lt;value caption="..." key="..."&gt;value&lt;/value&gt;, keyed by the key (the value
        /// when it has none; key 999 of a text parameter holds its allowed-text pattern). A parameter
        /// starts at its default.
        /// Other nodes are skipped.
        /// </summary>
        public List<ParameterItem> ReadParameters(XmlNodeList parameterNodes)
        {
            return readParameters(parameterNodes, "");
        }

        private List<ParameterItem> readParameters(XmlNodeList nodes, string path)
        {
            List<ParameterItem> items = new List<ParameterItem>();
            foreach (XmlNode node in nodes)
            {
                XmlElement element = node as XmlElement;
                if (element == null)
                {
                    continue;
                }
                if (element.Name == "group")
                {
                    ParameterGroup group = new ParameterGroup();
                    group.Name = element.GetAttribute("name");
                    group.Title = element.GetAttribute("title");
                    group.UIType = element.GetAttribute("ui-type");
                    group.ShowTitle = element.GetAttribute("show-title") == "true";
                    group.Items.AddRange(readParameters(element.ChildNodes, path == "" ? group.Title : path + "\\" + group.Title));
                    items.Add(new ParameterItem() { ItemType = GlobalEnumerations.NGItemTypes.GROUP, Item = group });
                }
                else if (element.Name == "parameter")
                {
                    items.Add(new ParameterItem() { ItemType = GlobalEnumerations.NGItemTypes.PARAMETER, Item = readParameter(element, path) });
                }
            }
            return items;
        }

        private Parameter readParameter(XmlElement element, string path)
        {
            Parameter parameter = new Parameter();
            parameter.ID = element.GetAttribute("id");
            parameter.Title = element.GetAttribute("title");
            parameter.AbsolutePath = path;
            parameter.UIType = element.GetAttribute("ui-type");
            parameter.Permission = element.GetAttribute("permission");
            parameter.ValueType = element.GetAttribute("value-type");
            parameter.DataType = element.GetAttribute("data-type");
            parameter.IsRealParameter = true;
            foreach (XmlNode valueNode in element.SelectNodes("value"))
            {
                XmlAttribute caption = valueNode.Attributes["caption"];
                XmlAttribute key = valueNode.Attributes["key"];
                parameter.ParaValues[key == null ? valueNode.InnerText : key.Value] = new ParameterValue(caption == null ? valueNode.InnerText : caption.Value, valueNode.InnerText);
            }
            parameter.SetCurrentValue(element.GetAttribute("default"));
            parameter.DefaultValue = new ParameterValue(parameter.CurrentValue.Caption, parameter.CurrentValue.Value);
            return parameter;
        }
        #endregion
    }
}
