using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace NGSolutionGlobals
{
    /// <summary>
    /// One file of an application update, as listed in the application update manifest.
    /// </summary>
    public class ApplicationUpdate
    {
        /// <summary>
        /// Name of the updated component.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Version of the updated component.
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// URL the file is downloaded from.
        /// </summary>
        public string AbsoluteSourcePath { get; set; }

        /// <summary>
        /// Local path the file is installed to.
        /// </summary>
        public string AbsoluteTargetPath { get; set; }

        /// <summary>
        /// MD5 digest of the file as hex.
        /// </summary>
        public string CheckSum { get; set; }

        /// <summary>
        /// Size of the file in bytes.
        /// </summary>
        public long SizeInBytes { get; set; }

        /// <summary>
        /// True when the application must restart to use the file.
        /// </summary>
        public bool RebootRequired { get; set; }
    }

    /// <summary>
    /// The application update manifest: the version on offer and its files. Stored as
    /// &lt;manifest version=".."&gt; with one &lt;file&gt; element per update.
    /// </summary>
    public class NGAppUpdateManifest
    {
        private List<ApplicationUpdate> _FileUpdates = new List<ApplicationUpdate>();

        /// <summary>
        /// Creates an empty manifest.
        /// </summary>
        public NGAppUpdateManifest()
        {
            Version = "";
        }

        /// <summary>
        /// Application version the manifest offers.
        /// </summary>
        public string Version { get; private set; }

        /// <summary>
        /// Files of the update.
        /// </summary>
        public List<ApplicationUpdate> FileUpdates
        {
            get { return _FileUpdates; }
            set { _FileUpdates = value; }
        }

        /// <summary>
        /// Reads the manifest file; false (and nothing changed) when it is missing or malformed.
        /// </summary>
        public bool LoadManifest(string path)
        {
            try
            {
                XmlDocument document = new XmlDocument();
                document.Load(path);
                XmlElement root = document.DocumentElement;
                if (root.Name != "manifest" || root.GetAttribute("version") == "")
                {
                    return false;
                }

                List<ApplicationUpdate> updates = new List<ApplicationUpdate>();
                foreach (XmlElement file in root.SelectNodes("file"))
                {
                    updates.Add(new ApplicationUpdate
                    {
                        Name = file.GetAttribute("name"),
                        Version = file.GetAttribute("version"),
                        AbsoluteSourcePath = file.GetAttribute("source"),
                        AbsoluteTargetPath = file.GetAttribute("target"),
                        CheckSum = file.GetAttribute("checksum"),
                        SizeInBytes = long.Parse(file.GetAttribute("size"), CultureInfo.InvariantCulture),
                        RebootRequired = file.GetAttribute("reboot") == "true"
                    });
                }
                Version = root.GetAttribute("version");
                _FileUpdates = updates;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Writes the manifest file; throws when it cannot be written.
        /// </summary>
        public void SaveManifest(string path)
        {
            XmlDocument document = new XmlDocument();
            XmlElement root = document.CreateElement("manifest");
            root.SetAttribute("version", Version);
            document.AppendChild(root);
            foreach (ApplicationUpdate update in _FileUpdates)
            {
                XmlElement file = document.CreateElement("file");
                file.SetAttribute("name", update.Name);
                file.SetAttribute("version", update.Version);
                file.SetAttribute("source", update.AbsoluteSourcePath);
                file.SetAttribute("target", update.AbsoluteTargetPath);
                file.SetAttribute("checksum", update.CheckSum);
                file.SetAttribute("size", update.SizeInBytes.ToString(CultureInfo.InvariantCulture));
                file.SetAttribute("reboot", update.RebootRequired ? "true" : "false");
                root.AppendChild(file);
            }
            document.Save(path);
        }
    }

    /// <summary>
    /// Result of an update query: application updates, new plug-ins and plug-in updates.
    /// </summary>
    public class WebUpdates
    {
        /// <summary>
        /// Creates an invalid result with empty lists.
        /// </summary>
        public WebUpdates()
        {
            ApplicationUpdates = new List<ApplicationUpdate>();
            NewPlugins = new List<ScannerPlugInVersion>();
            PluginUpdates = new List<ScannerPlugInVersion>();
        }

        /// <summary>
        /// True when the query that made this result succeeded.
        /// </summary>
        public bool IsValid { get; set; }

        /// <summary>
        /// Kind of updates this result holds.
        /// </summary>
        public GlobalEnumerations.WebUpdateFileTypes CurrentType { get; set; }

        /// <summary>
        /// Application files to update.
        /// </summary>
        public List<ApplicationUpdate> ApplicationUpdates { get; set; }

        /// <summary>
        /// Plug-ins not in the local repository.
        /// </summary>
        public List<ScannerPlugInVersion> NewPlugins { get; set; }

        /// <summary>
        /// Other versions of plug-ins in the local repository.
        /// </summary>
        public List<ScannerPlugInVersion> PluginUpdates { get; set; }
    }
}
