using System;
using System.Collections.Generic;

namespace NGSolutionGlobals
{
    /// <summary>
    /// One parameter of a scanner configuration or of the application preferences: its definition
    /// (id, titles, types, permission), its allowed values and its current and default values.
    /// </summary>
    public class Parameter
    {
        private Dictionary<string, ParameterValue> _ParaValues = new Dictionary<string, ParameterValue>();

        /// <summary>An empty parameter; its current and default values are empty pairs.</summary>
        public Parameter()
        {
            ID = "";
            Title = "";
            AbsolutePath = "";
            UIType = "";
            Permission = "";
            ValueType = "";
            DataType = "";
            CurrentValue = new ParameterValue("", "");
            DefaultValue = new ParameterValue("", "");
        }

        /// <summary>The parameter id (the scanner attribute number).</summary>
        public string ID { get; set; }
        /// <summary>The title shown for the parameter.</summary>
        public string Title { get; set; }
        /// <summary>
        /// The titles of the groups above the parameter, joined with '\'.
        /// </summary>
        public string AbsolutePath { get; set; }
        /// <summary>How the parameter is shown (list, check, text...).</summary>
        public string UIType { get; set; }
        /// <summary>The access to the parameter, e.g. "R W P".</summary>
        public string Permission { get; set; }
        /// <summary>The type of the value, e.g. B, W, F, S or A.</summary>
        public string ValueType { get; set; }
        /// <summary>The data type written with the value.</summary>
        public string DataType { get; set; }
        /// <summary>Set for each parameter read from a definition or built from staging data.</summary>
        public bool IsRealParameter { get; set; }
        /// <summary>The value the parameter has now.</summary>
        public ParameterValue CurrentValue { get; set; }
        /// <summary>The value the parameter starts with.</summary>
        public ParameterValue DefaultValue { get; set; }

        /// <summary>
        /// The allowed values keyed by value; empty for a free-value parameter.
        /// </summary>
        public Dictionary<string, ParameterValue> ParaValues
        {
            get { return _ParaValues; }
        }

        /// <summary>
        /// Sets the current value. A value in the allowed list takes that entry's caption; any other
        /// value is its own caption. The current value is a copy, so changing it leaves the list as
        /// it is.
        /// </summary>
        public void SetCurrentValue(string value)
        {
            ParameterValue allowed;
            if (value != null && _ParaValues.TryGetValue(value, out allowed))
            {
                CurrentValue = new ParameterValue(allowed.Caption, allowed.Value);
            }
            else
            {
                CurrentValue = new ParameterValue(value, value);
            }
        }

        /// <summary>Sets the current value to a copy of the given pair.</summary>
        public void SetCurrentValue(ParameterValue value)
        {
            CurrentValue = new ParameterValue(value.Caption, value.Value);
        }
    }

    /// <summary>
    /// A named group of parameters and sub-groups in the parameter tree.
    /// </summary>
    public class ParameterGroup
    {
        private List<ParameterItem> _Items = new List<ParameterItem>();

        /// <summary>An empty group without a name.</summary>
        public ParameterGroup()
        {
            Name = "";
            Title = "";
            UIType = "";
        }

        /// <summary>The name of the group.</summary>
        public string Name { get; set; }
        /// <summary>The title shown for the group.</summary>
        public string Title { get; set; }
        /// <summary>How the group is shown.</summary>
        public string UIType { get; set; }
        /// <summary>Whether the title is shown.</summary>
        public bool ShowTitle { get; set; }

        /// <summary>The parameters and sub-groups of the group, in order.</summary>
        public List<ParameterItem> Items
        {
            get { return _Items; }
        }
    }

    /// <summary>
    /// A node of the parameter tree: Item is a Parameter or a ParameterGroup, as ItemType says.
    /// </summary>
    public class ParameterItem
    {
        /// <summary>Whether Item is a parameter or a group.</summary>
        public GlobalEnumerations.NGItemTypes ItemType { get; set; }
        /// <summary>The Parameter or ParameterGroup.</summary>
        public object Item { get; set; }
    }

    /// <summary>
    /// A caption and value pair, used for parameter values and for the choices of a parameter.
    /// </summary>
    public class ParameterValue
    {
        /// <summary>A pair of the caption and the value.</summary>
        public ParameterValue(string caption, string value)
        {
            Caption = caption;
            Value = value;
        }

        /// <summary>The value.</summary>
        public string Value { get; set; }
        /// <summary>The text shown for the value.</summary>
        public string Caption { get; set; }
    }

    /// <summary>
    /// The parameters of one group of a plug-in, in their plain (untreed) form.
    /// </summary>
    public class RawParameterGroup
    {
        private List<Parameter> _Parameters = new List<Parameter>();

        /// <summary>An empty group with the given name and title.</summary>
        public RawParameterGroup(string name, string title)
        {
            Name = name;
            Title = title;
        }

        /// <summary>The name of the group.</summary>
        public string Name { get; private set; }
        /// <summary>The title shown for the group.</summary>
        public string Title { get; private set; }

        /// <summary>The parameters of the group, in order.</summary>
        public List<Parameter> Parameters
        {
            get { return _Parameters; }
        }
    }

    /// <summary>
    /// An entry of the recent-file list.
    /// </summary>
    public class FileItem
    {
        /// <summary>An entry for the file with the given type, name, version, path, model and date.</summary>
        public FileItem(GlobalEnumerations.FileTypes fileType, string name, string version, string filenameWithPath, string model, DateTime modifiedDate)
        {
            FileTypeCode = fileType;
            Name = name;
            Version = version;
            FilenameWithPath = filenameWithPath;
            Model = model;
            ModifiedDate = modifiedDate;
        }

        /// <summary>The type of the file.</summary>
        public GlobalEnumerations.FileTypes FileTypeCode { get; private set; }
        /// <summary>The name shown for the file.</summary>
        public string Name { get; private set; }
        /// <summary>The version of its content.</summary>
        public string Version { get; private set; }
        /// <summary>The full path of the file.</summary>
        public string FilenameWithPath { get; private set; }
        /// <summary>The model or family the file is for.</summary>
        public string Model { get; private set; }
        /// <summary>When the file was last changed or used.</summary>
        public DateTime ModifiedDate { get; private set; }
    }

    /// <summary>
    /// The clipboard of the application; it holds nothing yet.
    /// </summary>
    public class NGClipBoard
    {
    }

    /// <summary>
    /// The options settings of the application; it holds nothing yet.
    /// </summary>
    public class NGOptions
    {
    }

    /// <summary>
    /// What the application manager offers to the libraries that it hands itself to.
    /// </summary>
    public interface IScannerDataProvider
    {
        /// <summary>The plug-in version for a scanner's model and firmware.</summary>
        ScannerPlugInVersion GetScannerPluginVersion(string Model, string Firmware, string CombinedFirmware);
        /// <summary>The plug-in version for a scanner paired with a secondary device.</summary>
        ScannerPlugInVersion GetCombinedScannerPluginVersion(string Model, string Firmware, string CombinedFirmware, string SecondaryModel, string SecondaryFirmware, int BluetoothState);
        /// <summary>The local plug-in for a model, holding all its versions.</summary>
        ScannerPlugIn GetPlugin(string ScannerModel);
    }
}
