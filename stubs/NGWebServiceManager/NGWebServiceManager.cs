// Stand-in for the maker's update web service client. It serves the updates from a local update
// server: the folder (a file: URL) or the server on 127.0.0.1 that the setting
// preference/web-service/url names. That folder holds index.xml, which lists what is on offer:
//   <updates>
//     <manifest>AppUpdateManifest.NGManifest</manifest>
//     <plug-in family=".." name=".." revision=".." build=".." firmware=".." file="x.scnplg">
//       <models><model>..</model></models>
//     </plug-in>
//   </updates>
// A plug-in entry repeats the attributes and models of the plug-in node of the plug-in's own
// CONFIGXML.xml and adds its file; file names are relative to the folder. Answers and downloads
// come on a worker thread, as the callers wait for them with Monitor.Wait.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Threading;
using System.Xml;
using NGSolutionGlobals;

namespace NGWebServiceManager
{
    /// <summary>
    /// Stage of a download list, raised with DownLoadListEvent.
    /// </summary>
    public class DownLoadListEventArgs : System.EventArgs
    {
        /// <summary>
        /// The DownloadStage as int.
        /// </summary>
        public int downloadListStatus { get; set; }
    }

    /// <summary>
    /// Progress of a download list.
    /// </summary>
    public class DownloadListProgressEventArgs : System.EventArgs
    {
        /// <summary>
        /// Percent of the package downloaded.
        /// </summary>
        public int downloadListProgressprogressCount { get; set; }

        /// <summary>
        /// Index of the file being downloaded.
        /// </summary>
        public int downloadListProgressWebItemNumber { get; set; }

        /// <summary>
        /// Estimated seconds left.
        /// </summary>
        public double EstimatedTimeLeft { get; set; }

        /// <summary>
        /// Bytes downloaded so far.
        /// </summary>
        public long DownloadCompleted { get; set; }

        /// <summary>
        /// Size of the whole package in bytes.
        /// </summary>
        public long PackageSize { get; set; }
    }

    /// <summary>
    /// Stages of a download list.
    /// </summary>
    public enum DownloadStage
    {
        STAGE_START,
        STAGE_FAIL,
        STAGE_COMPLETED,
        STAGE_CANCELLED
    }

    /// <summary>
    /// Web service error.
    /// </summary>
    public class ErrorEventArgs : System.EventArgs
    {
    }

    /// <summary>
    /// Language list answer.
    /// </summary>
    public class LanguageListAvailableEventArgs : System.EventArgs
    {
    }

    /// <summary>
    /// Answer to a plug-in list query.
    /// </summary>
    public class PluginsListAvailableEventArgs : System.EventArgs
    {
        /// <summary>
        /// Whether the query succeeded.
        /// </summary>
        public WebServiceQueryStatus uRLAvailableStatus { get; set; }

        /// <summary>
        /// The plug-ins on offer that match the query.
        /// </summary>
        public List<ScannerPlugInVersion> PluginVersionList { get; set; }
    }

    /// <summary>
    /// Answer to a URL query.
    /// </summary>
    public class URLAvailableEventArgs : System.EventArgs
    {
        /// <summary>
        /// Whether the query succeeded.
        /// </summary>
        public WebServiceQueryStatus URLAvailableStatus { get; set; }

        /// <summary>
        /// The URL asked for.
        /// </summary>
        public string AvailableURL { get; set; }
    }

    /// <summary>
    /// Client of the local update server; one instance per process.
    /// </summary>
    public class WebServiceManager
    {
        private const string INDEX_FILE = "index.xml";
        private const int BUFFER_SIZE = 8192;

        private static WebServiceManager _Manager;
        private static readonly object _ManagerLock = new object();

        private Uri _ServiceUri;
        private ICredentials _Credentials;
        private volatile bool _DownloadCancelled;

        #region Delegates and events
        /// <summary>Handles a download list stage.</summary>
        public delegate void DownLoadListEventHandler(object sender, DownLoadListEventArgs args);
        /// <summary>Handles download list progress.</summary>
        public delegate void DownloadListProgressEventHandler(object sender, DownloadListProgressEventArgs args);
        /// <summary>Handles a language list answer.</summary>
        public delegate void LanguageListAvailableEventHandler(object sender, LanguageListAvailableEventArgs args);
        /// <summary>Handles a web service error.</summary>
        public delegate void OnErrorEventHandler(object sender, ErrorEventArgs args);
        /// <summary>Handles a plug-in list answer.</summary>
        public delegate void PluginListAvailableEventHandler(object sender, PluginsListAvailableEventArgs args);
        /// <summary>Handles a URL answer.</summary>
        public delegate void URLAvailableEventHandler(object sender, URLAvailableEventArgs args);
        /// <summary>Handles the start of a query.</summary>
        public delegate void WebServiceQueryStartedEventHandler(object sender, WebServiceQueryStartedEventArgs args);

        /// <summary>
        /// Answer to GetAppUpdateManifestFileURL.
        /// </summary>
        public event URLAvailableEventHandler AppUpdateManifestURLAvailableEvent;

        /// <summary>
        /// Answer to GetAllPlugins.
        /// </summary>
        public event PluginListAvailableEventHandler AllPluginsListAvailableEvent;

        /// <summary>
        /// Answer to GetPluginListByFamily.
        /// </summary>
        public event PluginListAvailableEventHandler PluginListByFamilyAvailableEvent;

        /// <summary>
        /// Answer to GetPluginListByModel.
        /// </summary>
        public event PluginListAvailableEventHandler PluginListByModelAvailableEvent;

        /// <summary>
        /// Answer to GetPluginListByModelandFirmwareVersion.
        /// </summary>
        public event PluginListAvailableEventHandler PluginListByModelandFirmwareVersionAvailableEvent;

        /// <summary>
        /// Stages of DownloadList.
        /// </summary>
        public event DownLoadListEventHandler DownLoadListEvent;

        /// <summary>
        /// Progress of DownloadList.
        /// </summary>
        public event DownloadListProgressEventHandler DownloadListProgressEvent;
        #endregion

        private WebServiceManager()
        {
        }

        /// <summary>
        /// Returns the single instance.
        /// </summary>
        public static WebServiceManager GetWebServiceManager()
        {
            lock (_ManagerLock)
            {
                if (_Manager == null)
                {
                    _Manager = new WebServiceManager();
                }
                return _Manager;
            }
        }

        /// <summary>
        /// Folder the downloads are written to until they are whole.
        /// </summary>
        public string TempDownloadFolder { get; set; }

        /// <summary>
        /// Sets the folder or server URL of the update server; an invalid URL leaves it unset.
        /// </summary>
        public void SetServiceUrl(string url)
        {
            Uri uri;
            _ServiceUri = Uri.TryCreate(url.TrimEnd('/') + "/", UriKind.Absolute, out uri) && IsLocal(uri) ? uri : null;
        }

        /// <summary>
        /// Sets the credentials sent to the server; an empty user name sends none.
        /// </summary>
        public void AuthenticateServer(string userName, string password)
        {
            _Credentials = string.IsNullOrEmpty(userName) ? null : new NetworkCredential(userName, password);
        }

        /// <summary>
        /// True when the index of the update server can be read.
        /// </summary>
        public bool CheckServiceAvailability()
        {
            try
            {
                LoadIndex();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Raises AppUpdateManifestURLAvailableEvent with the URL of the application update manifest.
        /// </summary>
        public void GetAppUpdateManifestFileURL()
        {
            StartWorker(delegate
            {
                URLAvailableEventArgs args = new URLAvailableEventArgs { URLAvailableStatus = WebServiceQueryStatus.RequestFailure, AvailableURL = "" };
                try
                {
                    XmlNode manifest = LoadIndex().SelectSingleNode("manifest");
                    args.AvailableURL = new Uri(_ServiceUri, manifest.InnerText.Trim()).AbsoluteUri;
                    args.URLAvailableStatus = WebServiceQueryStatus.Success;
                }
                catch (Exception)
                {
                }
                URLAvailableEventHandler handler = AppUpdateManifestURLAvailableEvent;
                if (handler != null) handler(this, args);
            });
        }

        /// <summary>
        /// Raises AllPluginsListAvailableEvent with every plug-in on offer.
        /// </summary>
        public void GetAllPlugins()
        {
            QueryPlugins(null, null, null, () => AllPluginsListAvailableEvent);
        }

        /// <summary>
        /// Raises PluginListByFamilyAvailableEvent with the plug-ins of a scanner family.
        /// </summary>
        public void GetPluginListByFamily(string family)
        {
            QueryPlugins(family, null, null, () => PluginListByFamilyAvailableEvent);
        }

        /// <summary>
        /// Raises PluginListByModelAvailableEvent with the plug-ins for a scanner model.
        /// </summary>
        public void GetPluginListByModel(string model)
        {
            QueryPlugins(null, model, null, () => PluginListByModelAvailableEvent);
        }

        /// <summary>
        /// Raises PluginListByModelandFirmwareVersionAvailableEvent with the plug-ins for a model and firmware.
        /// </summary>
        public void GetPluginListByModelandFirmwareVersion(string model, string firmwareVersion)
        {
            QueryPlugins(null, model, firmwareVersion, () => PluginListByModelandFirmwareVersionAvailableEvent);
        }

        /// <summary>
        /// Downloads each URL to its local path on a worker thread, raising the stages and progress.
        /// </summary>
        public void DownloadList(Dictionary<string, string> urlToLocalPath, long totalSize)
        {
            List<KeyValuePair<string, string>> items = new List<KeyValuePair<string, string>>(urlToLocalPath);
            _DownloadCancelled = false;
            StartWorker(delegate
            {
                RaiseDownloadStage(DownloadStage.STAGE_START);
                RaiseDownloadStage(Download(items, totalSize));
            });
        }

        /// <summary>
        /// Stops the download in progress.
        /// </summary>
        public void CancelDownloads()
        {
            _DownloadCancelled = true;
        }

        #region Internal methods
        private void StartWorker(ThreadStart work)
        {
            Thread worker = new Thread(work);
            worker.IsBackground = true;
            worker.Start();
        }

        /// <summary>
        /// Only a folder or a server on this machine is an update server here.
        /// </summary>
        private static bool IsLocal(Uri uri)
        {
            return uri.IsFile || uri.IsLoopback;
        }

        private WebClient NewClient()
        {
            WebClient client = new WebClient();
            client.Credentials = _Credentials;
            return client;
        }

        /// <summary>
        /// Reads and checks the index; throws when it is missing or malformed.
        /// </summary>
        private XmlElement LoadIndex()
        {
            XmlDocument index = new XmlDocument();
            using (WebClient client = NewClient())
            {
                index.LoadXml(client.DownloadString(new Uri(_ServiceUri, INDEX_FILE)));
            }
            if (index.DocumentElement.Name != "updates")
            {
                throw new XmlException("Not an update index");
            }
            return index.DocumentElement;
        }

        private void QueryPlugins(string family, string model, string firmware, Func<PluginListAvailableEventHandler> answer)
        {
            StartWorker(delegate
            {
                PluginsListAvailableEventArgs args = new PluginsListAvailableEventArgs { uRLAvailableStatus = WebServiceQueryStatus.RequestFailure, PluginVersionList = new List<ScannerPlugInVersion>() };
                try
                {
                    foreach (XmlElement entry in LoadIndex().SelectNodes("plug-in"))
                    {
                        ScannerPlugInVersion version = ReadPlugin(entry);
                        if ((family == null || string.Equals(version.Family, family, StringComparison.OrdinalIgnoreCase))
                            && (model == null || version.Models.Exists(m => string.Equals(m, model, StringComparison.OrdinalIgnoreCase)))
                            && (firmware == null || string.Equals(version.Firmware, firmware, StringComparison.OrdinalIgnoreCase)))
                        {
                            args.PluginVersionList.Add(version);
                        }
                    }
                    args.uRLAvailableStatus = WebServiceQueryStatus.Success;
                }
                catch (Exception)
                {
                    args.PluginVersionList.Clear();
                }
                PluginListAvailableEventHandler handler = answer();
                if (handler != null) handler(this, args);
            });
        }

        /// <summary>
        /// Builds the plug-in version an index entry offers; its size is that of the file.
        /// </summary>
        private ScannerPlugInVersion ReadPlugin(XmlElement entry)
        {
            ScannerPlugInVersion version = new ScannerPlugInVersion();
            version.Family = entry.GetAttribute("family");
            version.Name = entry.GetAttribute("name");
            version.Revision = entry.GetAttribute("revision");
            version.Build = int.Parse(entry.GetAttribute("build"), CultureInfo.InvariantCulture);
            version.Firmware = entry.GetAttribute("firmware");
            version.FullName = version.FullNameEx;
            foreach (XmlNode model in entry.SelectNodes("models/model"))
            {
                version.Models.Add(model.InnerText.Trim());
            }
            Uri file = new Uri(_ServiceUri, entry.GetAttribute("file"));
            version.DownloadURL = file.AbsoluteUri;
            WebRequest request = WebRequest.Create(file);
            request.Credentials = _Credentials;
            using (WebResponse response = request.GetResponse())
            {
                version.Size = response.ContentLength;
            }
            return version;
        }

        /// <summary>
        /// Downloads every item into the temporary download folder and copies it to its local path
        /// when whole; returns the final stage. A cancelled or failed item leaves its local path as
        /// it was.
        /// </summary>
        private DownloadStage Download(List<KeyValuePair<string, string>> items, long totalSize)
        {
            byte[] buffer = new byte[BUFFER_SIZE];
            long done = 0;
            DateTime started = DateTime.Now;
            string partial = null;
            try
            {
                partial = Path.Combine(TempDownloadFolder, Guid.NewGuid().ToString("N"));
                for (int item = 0; item < items.Count; item++)
                {
                    if (!IsLocal(new Uri(items[item].Key)))
                    {
                        return DownloadStage.STAGE_FAIL;
                    }
                    using (WebClient client = NewClient())
                    using (Stream source = client.OpenRead(items[item].Key))
                    using (FileStream target = File.Create(partial))
                    {
                        int read;
                        while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            if (_DownloadCancelled)
                            {
                                return DownloadStage.STAGE_CANCELLED;
                            }
                            target.Write(buffer, 0, read);
                            done += read;
                            RaiseProgress(item, done, Math.Max(totalSize, done), started);
                        }
                    }
                    if (_DownloadCancelled)
                    {
                        return DownloadStage.STAGE_CANCELLED;
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(items[item].Value));
                    File.Copy(partial, items[item].Value, true);
                }
                return DownloadStage.STAGE_COMPLETED;
            }
            catch (Exception)
            {
                return _DownloadCancelled ? DownloadStage.STAGE_CANCELLED : DownloadStage.STAGE_FAIL;
            }
            finally
            {
                if (partial != null)
                {
                    File.Delete(partial);
                }
            }
        }

        private void RaiseProgress(int item, long done, long total, DateTime started)
        {
            double seconds = (DateTime.Now - started).TotalSeconds;
            DownloadListProgressEventHandler handler = DownloadListProgressEvent;
            if (handler != null)
            {
                handler(this, new DownloadListProgressEventArgs
                {
                    downloadListProgressprogressCount = (int)(done * 100 / total),
                    downloadListProgressWebItemNumber = item,
                    EstimatedTimeLeft = seconds * (total - done) / done,
                    DownloadCompleted = done,
                    PackageSize = total
                });
            }
        }

        private void RaiseDownloadStage(DownloadStage stage)
        {
            DownLoadListEventHandler handler = DownLoadListEvent;
            if (handler != null) handler(this, new DownLoadListEventArgs { downloadListStatus = (int)stage });
        }
        #endregion
    }

    /// <summary>
    /// Start of a web service query.
    /// </summary>
    public class WebServiceQueryStartedEventArgs : System.EventArgs
    {
        /// <summary>
        /// Whether the query could be started.
        /// </summary>
        public WebServiceQueryStatus Status { get; set; }
    }

    /// <summary>
    /// Outcome of a web service query.
    /// </summary>
    public enum WebServiceQueryStatus
    {
        Success,
        RequestFailure
    }
}
