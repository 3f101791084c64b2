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
    public class ApplicationUpdate
    {
        public string Name { get; set; }
        public string Version { get; set; }
        public string AbsoluteSourcePath { get; set; }
        public string AbsoluteTargetPath { get; set; }
        public string CheckSum { get; set; }
        public long SizeInBytes { get; set; }
        public bool RebootRequired { get; set; }
    }

    public class NGAppUpdateManifest
    {
        public NGAppUpdateManifest() { }
        public string Version { get; set; }
        public List<ApplicationUpdate> FileUpdates { get; set; }
        public bool LoadManifest(string path) { throw new NotImplementedException(); }
        public void SaveManifest(string path) { throw new NotImplementedException(); }
    }

    public class WebUpdates
    {
        public WebUpdates() { }
        public bool IsValid { get; set; }
        public GlobalEnumerations.WebUpdateFileTypes CurrentType { get; set; }
        public List<ApplicationUpdate> ApplicationUpdates { get; set; }
        public List<ScannerPlugInVersion> NewPlugins { get; set; }
        public List<ScannerPlugInVersion> PluginUpdates { get; set; }
    }
}
