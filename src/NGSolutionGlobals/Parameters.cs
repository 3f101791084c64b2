using System.Xml;
using System.Net;
using System.Windows.Media.Imaging;
using System.Windows.Documents;
using NGSolutionGlobals;
using NGScannerCommunication;
using NGSMSPackage;
using NGReporter;
using NGWebServiceManager;
using NGPluginManager;
using System;
using System.Collections;
using System.Collections.Generic;

namespace NGSolutionGlobals
{
    public class Parameter
    {
        public Parameter() { }
        public string ID { get; set; }
        public string Title { get; set; }
        public string AbsolutePath { get; set; }
        public string UIType { get; set; }
        public string Permission { get; set; }
        public string ValueType { get; set; }
        public string DataType { get; set; }
        public bool IsRealParameter { get; set; }
        public ParameterValue CurrentValue { get; set; }
        public ParameterValue DefaultValue { get; set; }
        public Dictionary<string, ParameterValue> ParaValues { get; set; }
        public void SetCurrentValue(string value) { throw new NotImplementedException(); }
        public void SetCurrentValue(ParameterValue value) { throw new NotImplementedException(); }
    }

    public class ParameterGroup
    {
        public ParameterGroup() { }
        public string Name { get; set; }
        public string Title { get; set; }
        public string UIType { get; set; }
        public bool ShowTitle { get; set; }
        public List<ParameterItem> Items { get; set; }
    }

    public class ParameterItem
    {
        public ParameterItem() { }
        public GlobalEnumerations.NGItemTypes ItemType { get; set; }
        public object Item { get; set; }
    }

    public class ParameterValue
    {
        public ParameterValue(string caption, string value) { }
        public string Value { get; set; }
        public string Caption { get; set; }
    }

    public class RawParameterGroup
    {
        public RawParameterGroup(string name, string title) { }
        public List<Parameter> Parameters { get; set; }
    }

    public class FileItem
    {
        public FileItem(GlobalEnumerations.FileTypes fileType, string name, string version, string filenameWithPath, string model, DateTime modifiedDate) { }
        public GlobalEnumerations.FileTypes FileTypeCode { get; set; }
        public string Name { get; set; }
        public string Version { get; set; }
        public string FilenameWithPath { get; set; }
        public string Model { get; set; }
        public DateTime ModifiedDate { get; set; }
    }

    public class NGClipBoard
    {
        public NGClipBoard() { }
    }

    public class NGOptions
    {
        public NGOptions() { }
    }

    public interface IScannerDataProvider
    {
    }
}
