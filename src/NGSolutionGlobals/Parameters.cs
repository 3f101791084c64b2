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

        public string ID { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// The titles of the groups above the parameter, joined with '\'.
        /// </summary>
        public string AbsolutePath { get; set; }
        public string UIType { get; set; }
        public string Permission { get; set; }
        public string ValueType { get; set; }
        public string DataType { get; set; }
        public bool IsRealParameter { get; set; }
        public ParameterValue CurrentValue { get; set; }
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

        public ParameterGroup()
        {
            Name = "";
            Title = "";
            UIType = "";
        }

        public string Name { get; set; }
        public string Title { get; set; }
        public string UIType { get; set; }
        public bool ShowTitle { get; set; }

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
        public GlobalEnumerations.NGItemTypes ItemType { get; set; }
        public object Item { get; set; }
    }

    /// <summary>
    /// A caption and value pair, used for parameter values and for the choices of a parameter.
    /// </summary>
    public class ParameterValue
    {
        public ParameterValue(string caption, string value)
        {
            Caption = caption;
            Value = value;
        }

        public string Value { get; set; }
        public string Caption { get; set; }
    }

    /// <summary>
    /// The parameters of one group of a plug-in, in their plain (untreed) form.
    /// </summary>
    public class RawParameterGroup
    {
        private List<Parameter> _Parameters = new List<Parameter>();

        public RawParameterGroup(string name, string title)
        {
            Name = name;
            Title = title;
        }

        public string Name { get; private set; }
        public string Title { get; private set; }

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
        public FileItem(GlobalEnumerations.FileTypes fileType, string name, string version, string filenameWithPath, string model, DateTime modifiedDate)
        {
            FileTypeCode = fileType;
            Name = name;
            Version = version;
            FilenameWithPath = filenameWithPath;
            Model = model;
            ModifiedDate = modifiedDate;
        }

        public GlobalEnumerations.FileTypes FileTypeCode { get; private set; }
        public string Name { get; private set; }
        public string Version { get; private set; }
        public string FilenameWithPath { get; private set; }
        public string Model { get; private set; }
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
