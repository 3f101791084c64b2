using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
using System.Xml;

namespace NGSolutionGlobals
{
    /// <summary>
    /// A scanner configuration: the parameter tree of its plug-in with the current values, the
    /// same parameters flat (by id) and by top-level group, the configuration options and the
    /// file data of the configuration.
    /// </summary>
    public class Scanner
    {
        private Dictionary<int, string> _ConfiguredCables = new Dictionary<int, string>() { { 1, "" }, { 2, "" } };
        private Dictionary<string, Parameter> _RawParameterDictionary = new Dictionary<string, Parameter>();
        private Dictionary<string, RawParameterGroup> _RawParameterGroups = new Dictionary<string, RawParameterGroup>();
        private List<ParameterItem> _ScannerParameters = new List<ParameterItem>();
        private Dictionary<string, Parameter> _ConfigOptionsDictionary = new Dictionary<string, Parameter>();
        private Dictionary<GlobalEnumerations.NGScannerCapabilities, Capability> _Capabilities = new Dictionary<GlobalEnumerations.NGScannerCapabilities, Capability>();
        private List<ProgrammingBarcodeType> _SupportedProgrammingBarcodeTypes = new List<ProgrammingBarcodeType>();

        /// <summary>An empty scanner configuration.</summary>
        public Scanner()
            : this("", "", "")
        {
        }

        /// <summary>
        /// A scanner of the given family, with the given configuration name and file name.
        /// </summary>
        public Scanner(string family, string configName, string configFileName)
        {
            Family = family;
            ConfigName = configName;
            ConfigFileName = configFileName;
            ConfigFileVersion = "";
            Notes = "";
            RSMBatchSize = "";
            RebootDefaultCable = "";
            State = GlobalEnumerations.ScannerObjectStates.Valid;
            PluginState = GlobalEnumerations.PluginStates.Unknown;
            Plugin = new ScannerPlugInVersion();
            ConfigOptions = new List<ParameterItem>();
        }

        /// <summary>Whether the configuration was built or read, or why not.</summary>
        public GlobalEnumerations.ScannerObjectStates State { get; set; }
        /// <summary>How the plug-in named in an opened file was found in the repository.</summary>
        public GlobalEnumerations.PluginStates PluginState { get; set; }
        /// <summary>The plug-in version the configuration is made with.</summary>
        public ScannerPlugInVersion Plugin { get; set; }
        /// <summary>Scanner family of the plug-in.</summary>
        public string Family { get; set; }
        /// <summary>Configuration name.</summary>
        public string ConfigName { get; set; }
        /// <summary>Path of the configuration file.</summary>
        public string ConfigFileName { get; set; }
        /// <summary>Version of the configuration file.</summary>
        public string ConfigFileVersion { get; set; }
        /// <summary>Last change of the configuration file.</summary>
        public DateTime ConfigFileModifiedDate { get; set; }
        /// <summary>Notes of the configuration.</summary>
        public string Notes { get; set; }
        /// <summary>Number of attributes sent to a scanner in one call, from the plug-in.</summary>
        public string RSMBatchSize { get; set; }
        /// <summary>Cable the scanner reboots into.</summary>
        public string RebootDefaultCable { get; set; }
        /// <summary>Whether a cable parameter was changed.</summary>
        public bool IsCableSettingChanged { get; set; }

        /// <summary>
        /// The names of the configured cables in slots 1 and 2; "" is an empty slot.
        /// </summary>
        public Dictionary<int, string> ConfiguredCables
        {
            get { return _ConfiguredCables; }
        }

        /// <summary>
        /// Every parameter of the plug-in, by id.
        /// </summary>
        public Dictionary<string, Parameter> RawParameterDictionary
        {
            get { return _RawParameterDictionary; }
        }

        /// <summary>
        /// The parameters under each top-level group of the tree, by the group's name.
        /// </summary>
        public Dictionary<string, RawParameterGroup> RawParameterGroups
        {
            get { return _RawParameterGroups; }
        }

        /// <summary>
        /// The parameter tree of the plug-in.
        /// </summary>
        public List<ParameterItem> ScannerParameters
        {
            get { return _ScannerParameters; }
        }

        /// <summary>The configuration options (the preference parameters kept with a configuration).</summary>
        public List<ParameterItem> ConfigOptions { get; set; }

        /// <summary>The configuration options, by id.</summary>
        public Dictionary<string, Parameter> ConfigOptionsDictionary
        {
            get { return _ConfigOptionsDictionary; }
        }

        /// <summary>The capabilities of the plug-in.</summary>
        public Dictionary<GlobalEnumerations.NGScannerCapabilities, Capability> Capabilities
        {
            get { return _Capabilities; }
        }

        /// <summary>The symbologies the scanner takes programming barcodes in.</summary>
        public List<ProgrammingBarcodeType> SupportedProgrammingBarcodeTypes
        {
            get { return _SupportedProgrammingBarcodeTypes; }
        }

        /// <summary>The ADF rules of the configuration.</summary>
        public ADFParaCat ADFParameterCat { get; private set; }
        /// <summary>The driver's-licence parsing rules of the configuration.</summary>
        public DLParsingParaCat DLParsingParameterCat { get; private set; }

        /// <summary>
        /// Sets the ADF rules of the configuration.
        /// </summary>
        public void AddADFRules(ADFParaCat adf)
        {
            ADFParameterCat = adf;
        }

        /// <summary>
        /// Sets the driver's-licence parsing rules of the configuration.
        /// </summary>
        public void AddDLParsingRules(DLParsingParaCat dlp)
        {
            DLParsingParameterCat = dlp;
        }

        /// <summary>
        /// The first group named groupName in the tree (depth first), or null.
        /// </summary>
        public ParameterGroup SearchScannerParaGroup(List<ParameterItem> items, string groupName)
        {
            foreach (ParameterItem item in items)
            {
                ParameterGroup group = item.Item as ParameterGroup;
                if (group == null)
                {
                    continue;
                }
                if (group.Name == groupName)
                {
                    return group;
                }
                ParameterGroup found = SearchScannerParaGroup(group.Items, groupName);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// The first group named groupName below group (depth first), or null.
        /// </summary>
        public ParameterGroup SearchScannerParaGroup(ParameterGroup group, string groupName)
        {
            return SearchScannerParaGroup(group.Items, groupName);
        }
    }

    /// <summary>
    /// The plug-ins of one scanner family. Families are equal by name and sort by name.
    /// </summary>
    public class ScannerFamily : IComparable
    {
        private List<ScannerPlugIn> _ScannerPlugInList = new List<ScannerPlugIn>();

        /// <summary>A family with no plug-ins yet.</summary>
        public ScannerFamily(string name)
        {
            Name = name;
        }

        /// <summary>Family name.</summary>
        public string Name { get; private set; }

        /// <summary>The plug-ins of the family.</summary>
        public List<ScannerPlugIn> ScannerPlugInList
        {
            get { return _ScannerPlugInList; }
        }

        /// <summary>Orders families by name.</summary>
        public int CompareTo(object obj)
        {
            return string.CompareOrdinal(Name, ((ScannerFamily)obj).Name);
        }

        /// <summary>Families are equal by name.</summary>
        public override bool Equals(object obj)
        {
            ScannerFamily other = obj as ScannerFamily;
            return other != null && other.Name == Name;
        }

        /// <summary>Hash of the name.</summary>
        public override int GetHashCode()
        {
            return (Name ?? "").GetHashCode();
        }
    }

    /// <summary>
    /// A scanner plug-in (family and name) with its versions, keyed by the versions' full names and
    /// ordered newest first, so the first one is the newest revision. Plug-ins are equal by family
    /// and name.
    /// </summary>
    public class ScannerPlugIn
    {
        private string _Family;
        private string _Name;
        private SortedDictionary<string, ScannerPlugInVersion> _ScannerPlugInVersionList = new SortedDictionary<string, ScannerPlugInVersion>(Comparer<string>.Create((a, b) => string.CompareOrdinal(b, a)));

        /// <summary>A plug-in with no versions yet.</summary>
        public ScannerPlugIn(string family, string name)
        {
            _Family = family;
            _Name = name;
            FullName = family + "-" + name;
            Models = new List<string>();
        }

        /// <summary>"family-name".</summary>
        public string FullName { get; private set; }

        /// <summary>
        /// The models of all its versions.
        /// </summary>
        public List<string> Models { get; set; }

        /// <summary>
        /// The newest version; a version that is not available when there is none.
        /// </summary>
        public ScannerPlugInVersion LatestPlugIn
        {
            get
            {
                if (_ScannerPlugInVersionList.Count == 0)
                {
                    return new ScannerPlugInVersion() { Family = _Family, Name = _Name, IsAvailable = false };
                }
                return _ScannerPlugInVersionList.Values.First();
            }
        }

        /// <summary>The version that fits an attached scanner's firmware.</summary>
        public ScannerPlugInVersion CompatiblePluginVersion { get; set; }
        /// <summary>How CompatiblePluginVersion stands to the latest version.</summary>
        public GlobalEnumerations.CompatiblePluginVersionStates CompatiblePluginVersionState { get; set; }
        /// <summary>Status of the plug-in for an attached scanner.</summary>
        public GlobalEnumerations.ScannerPluginStatuses Status { get; set; }

        /// <summary>The versions, by full name ("family-name-revision"), newest first.</summary>
        public SortedDictionary<string, ScannerPlugInVersion> ScannerPlugInVersionList
        {
            get { return _ScannerPlugInVersionList; }
        }

        /// <summary>
        /// Adds a version and its models. A version whose full name is already listed is left
        /// out, so the list is not changed while callers go through it.
        /// </summary>
        public void AddPluginVersion(ScannerPlugInVersion version)
        {
            if (_ScannerPlugInVersionList.ContainsKey(version.FullNameEx))
            {
                return;
            }
            _ScannerPlugInVersionList.Add(version.FullNameEx, version);
            foreach (string model in version.Models)
            {
                if (!Models.Contains(model))
                {
                    Models.Add(model);
                }
            }
        }

        /// <summary>Plug-ins are equal by family and name.</summary>
        public override bool Equals(object obj)
        {
            ScannerPlugIn other = obj as ScannerPlugIn;
            return other != null && other._Family == _Family && other._Name == _Name;
        }

        /// <summary>Hash of the full name.</summary>
        public override int GetHashCode()
        {
            return FullName.GetHashCode();
        }
    }

    /// <summary>
    /// One version (revision and build) of a scanner plug-in: its names, firmware, models, the
    /// files it holds, and its capabilities once FillCapabilities has read them.
    /// </summary>
    public class ScannerPlugInVersion
    {
        private Dictionary<GlobalEnumerations.ScannerPluginFileTypes, string> _FilePaths = new Dictionary<GlobalEnumerations.ScannerPluginFileTypes, string>();
        private Dictionary<GlobalEnumerations.NGScannerCapabilities, Capability> _Capabilities = new Dictionary<GlobalEnumerations.NGScannerCapabilities, Capability>();

        /// <summary>An empty version, not available.</summary>
        public ScannerPlugInVersion()
        {
            Name = "";
            Family = "";
            Revision = "";
            FullName = "";
            Firmware = "";
            CombinedFirmware = "";
            FirmwareDisplayName = "";
            FirmwareComponents = new Dictionary<string, string>();
            Models = new List<string>();
            FirmwareDownloadDriverVersion = new Version(0, 0);
        }

        /// <summary>Whether the version is in the local repository.</summary>
        public bool IsAvailable { get; set; }
        /// <summary>Whether a scanner of this version is attached.</summary>
        public bool IsConnected { get; set; }
        /// <summary>Whether this is the newest version for an attached scanner.</summary>
        public bool IsLatest { get; set; }
        /// <summary>Plug-in name (the model it is made for).</summary>
        public string Name { get; set; }
        /// <summary>Scanner family.</summary>
        public string Family { get; set; }
        /// <summary>Revision of 5 characters ("01.00").</summary>
        public string Revision { get; set; }
        /// <summary>Build within the revision.</summary>
        public int Build { get; set; }

        /// <summary>
        /// "family-name", the plug-in this version belongs to.
        /// </summary>
        public string PluginName
        {
            get { return Family + "-" + Name; }
        }

        /// <summary>
        /// "family-name-revision"; the last character is the minor part of the revision.
        /// </summary>
        public string PluginNameEx
        {
            get { return FullNameEx; }
        }

        /// <summary>
        /// The name shown to the user; the repository gives it the full name.
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// "family-name-revision", the name configurations store (revision of 5 characters).
        /// </summary>
        public string FullNameEx
        {
            get { return Family + "-" + Name + "-" + Revision; }
        }

        /// <summary>Scanner firmware the version is made for.</summary>
        public string Firmware { get; set; }
        /// <summary>Firmware of the scanner and its paired device together.</summary>
        public string CombinedFirmware { get; set; }
        /// <summary>Firmware name shown to the user.</summary>
        public string FirmwareDisplayName { get; set; }
        /// <summary>Firmware of each paired device, by model.</summary>
        public Dictionary<string, string> FirmwareComponents { get; set; }
        /// <summary>The models the version is for.</summary>
        public List<string> Models { get; set; }
        /// <summary>Kind of the plug-in, copied between versions.</summary>
        public object Type { get; set; }
        /// <summary>RSM version of the scanner (1 or 2).</summary>
        public int RSMVersion { get; set; }
        /// <summary>Where the update server offers the version.</summary>
        public string DownloadURL { get; set; }
        /// <summary>Size of the plug-in file on the update server.</summary>
        public long Size { get; set; }

        /// <summary>
        /// The scanner picture of the plug-in (its config XML's picture node, base64), or null.
        /// </summary>
        public BitmapSource Picture
        {
            get
            {
                string file;
                if (!_FilePaths.TryGetValue(GlobalEnumerations.ScannerPluginFileTypes.CONFIGXML, out file))
                {
                    return null;
                }
                XmlDocument doc = new XmlDocument();
                doc.Load(file);
                XmlNode picture = doc.SelectSingleNode("/plug-in/picture");
                return picture == null ? null : Images.FromBase64(picture.InnerText);
            }
        }

        /// <summary>
        /// The files of the plug-in in the repository, by type.
        /// </summary>
        public Dictionary<GlobalEnumerations.ScannerPluginFileTypes, string> FilePaths
        {
            get { return _FilePaths; }
        }

        /// <summary>How firmware may be downloaded to scanners of this version.</summary>
        public GlobalEnumerations.FirmwareDownloadCapabilities FirmwareDownloadCapability { get; set; }
        /// <summary>Driver version the firmware download was made for.</summary>
        public Version FirmwareDownloadDriverVersion { get; set; }
        /// <summary>How the version stands to the newest one for an attached scanner.</summary>
        public GlobalEnumerations.CompatiblePluginVersionStates CompatiblePluginState { get; set; }

        /// <summary>The capabilities by id, once FillCapabilities has read them.</summary>
        public Dictionary<GlobalEnumerations.NGScannerCapabilities, Capability> Capabilities
        {
            get { return _Capabilities; }
        }

        /// <summary>
        /// True when a is the same or a later version than b: a later revision, or the same
        /// revision with the same or a higher build.
        /// </summary>
        public static bool operator >=(ScannerPlugInVersion a, ScannerPlugInVersion b)
        {
            int revision = string.CompareOrdinal(a.Revision, b.Revision);
            return revision > 0 || (revision == 0 && a.Build >= b.Build);
        }

        /// <summary>
        /// True when a is the same or an earlier version than b.
        /// </summary>
        public static bool operator <=(ScannerPlugInVersion a, ScannerPlugInVersion b)
        {
            return b >= a;
        }
    }

    /// <summary>
    /// A scanner model and its base model (the part that names the scanning engine).
    /// </summary>
    public class ScannerModel
    {
        /// <summary>A model and its base model.</summary>
        public ScannerModel(string baseModel, string model)
        {
            BaseModel = baseModel;
            Model = model;
        }

        /// <summary>The base model.</summary>
        public string BaseModel { get; private set; }
        /// <summary>The model.</summary>
        public string Model { get; private set; }
    }

    /// <summary>
    /// A capability node of a plug-in: its id, the capabilities below it and its attributes.
    /// </summary>
    public class Capability
    {
        /// <summary>Capability id.</summary>
        public string ID { get; set; }
        /// <summary>The capabilities below this one.</summary>
        public IEnumerable Capabilities { get; set; }
        /// <summary>The attributes of the capability.</summary>
        public IEnumerable Attributes { get; set; }
    }

    /// <summary>
    /// An id and value pair of a capability.
    /// </summary>
    public class Attribute
    {
        /// <summary>Attribute id.</summary>
        public string ID { get; set; }
        /// <summary>Attribute value.</summary>
        public string Value { get; set; }
    }

    /// <summary>
    /// A barcode symbology the scanner can read programming barcodes in, with the limits of the
    /// barcode reports printed in it.
    /// </summary>
    public class ProgrammingBarcodeType
    {
        /// <summary>Symbology id.</summary>
        public string BarcodeID { get; set; }
        /// <summary>Most barcodes on one page.</summary>
        public int MaxBarcodesPerPage { get; set; }
        /// <summary>Most characters in one barcode.</summary>
        public int MaxCharLength { get; set; }
        /// <summary>Barcode height.</summary>
        public int BarcodeHeight { get; set; }
        /// <summary>Module width in mils.</summary>
        public int MILSize { get; set; }
    }
}
