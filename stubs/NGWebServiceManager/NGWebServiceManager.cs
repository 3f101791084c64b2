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

namespace NGWebServiceManager
{
    public class DownLoadListEventArgs : System.EventArgs
    {
        public int downloadListStatus { get; set; }
    }

    public class DownloadListProgressEventArgs : System.EventArgs
    {
        public int downloadListProgressprogressCount { get; set; }
        public int downloadListProgressWebItemNumber { get; set; }
        public double EstimatedTimeLeft { get; set; }
        public long DownloadCompleted { get; set; }
        public long PackageSize { get; set; }
    }

    public enum DownloadStage
    {
        STAGE_START,
        STAGE_FAIL,
        STAGE_COMPLETED,
        STAGE_CANCELLED
    }
    public class ErrorEventArgs : System.EventArgs
    {
    }

    public class LanguageListAvailableEventArgs : System.EventArgs
    {
    }

    public class PluginsListAvailableEventArgs : System.EventArgs
    {
        public WebServiceQueryStatus uRLAvailableStatus { get; set; }
        public List<ScannerPlugInVersion> PluginVersionList { get; set; }
    }

    public class URLAvailableEventArgs : System.EventArgs
    {
        public WebServiceQueryStatus URLAvailableStatus { get; set; }
        public string AvailableURL { get; set; }
    }

    public class WebServiceManager
    {
        public static WebServiceManager GetWebServiceManager() { throw new NotImplementedException(); }
        public string TempDownloadFolder { get; set; }
        public void SetServiceUrl(string url) { throw new NotImplementedException(); }
        public void AuthenticateServer(string userName, string password) { throw new NotImplementedException(); }
        public bool CheckServiceAvailability() { throw new NotImplementedException(); }
        public void GetAppUpdateManifestFileURL() { throw new NotImplementedException(); }
        public void GetAllPlugins() { throw new NotImplementedException(); }
        public void GetPluginListByFamily(string family) { throw new NotImplementedException(); }
        public void GetPluginListByModel(string model) { throw new NotImplementedException(); }
        public void GetPluginListByModelandFirmwareVersion(string model, string firmwareVersion) { throw new NotImplementedException(); }
        public void DownloadList(Dictionary<string, string> urlToLocalPath, long totalSize) { throw new NotImplementedException(); }
        public void CancelDownloads() { throw new NotImplementedException(); }
        public event WebServiceManager.URLAvailableEventHandler AppUpdateManifestURLAvailableEvent;
        public event WebServiceManager.PluginListAvailableEventHandler AllPluginsListAvailableEvent;
        public event WebServiceManager.PluginListAvailableEventHandler PluginListByFamilyAvailableEvent;
        public event WebServiceManager.PluginListAvailableEventHandler PluginListByModelAvailableEvent;
        public event WebServiceManager.PluginListAvailableEventHandler PluginListByModelandFirmwareVersionAvailableEvent;
        public event WebServiceManager.DownLoadListEventHandler DownLoadListEvent;
        public event WebServiceManager.DownloadListProgressEventHandler DownloadListProgressEvent;
        public delegate void DownLoadListEventHandler(object sender, DownLoadListEventArgs args);
        public delegate void DownloadListProgressEventHandler(object sender, DownloadListProgressEventArgs args);
        public delegate void LanguageListAvailableEventHandler(object sender, LanguageListAvailableEventArgs args);
        public delegate void OnErrorEventHandler(object sender, ErrorEventArgs args);
        public delegate void PluginListAvailableEventHandler(object sender, PluginsListAvailableEventArgs args);
        public delegate void URLAvailableEventHandler(object sender, URLAvailableEventArgs args);
        public delegate void WebServiceQueryStartedEventHandler(object sender, WebServiceQueryStartedEventArgs args);
    }

    public class WebServiceQueryStartedEventArgs : System.EventArgs
    {
        public WebServiceQueryStatus Status { get; set; }
    }

    public enum WebServiceQueryStatus
    {
        Success,
        RequestFailure
    }
}