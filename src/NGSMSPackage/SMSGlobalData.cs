using System;

namespace NGSMSPackage
{
    /// <summary>
    /// The data of an SMS package that its rules share.
    /// </summary>
    public class SMSGlobalData
    {
        private string _PluginFolder;

        internal SMSGlobalData(string pluginFolder)
        {
            _PluginFolder = pluginFolder;
        }

        /// <summary>False while the package has changes that are not saved.</summary>
        public bool IsSaved { get; set; }

        /// <summary>Name of the package's folder that holds its bundled plug-ins.</summary>
        public string PluginFolder
        {
            get { return _PluginFolder; }
        }

        /// <summary>True when the rules run as soon as the package reaches the host.</summary>
        public bool EventOnPackageDownload { get; set; }
    }
}
