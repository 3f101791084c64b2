using System;
using NGSolutionGlobals;

namespace NGSMSPackage
{
    /// <summary>
    /// One device rule of an SMS package: the plug-in of the devices it targets, what it does to them and
    /// when it runs.
    /// </summary>
    public class SMSRule
    {
        private string _PluginFullname;
        private string _PluginFilename;

        internal SMSRule(int id, SMSGlobalData globalData)
        {
            Id = id;
            GlobalData = globalData;
            DeviceName = "Device Group " + id.ToString();
        }

        /// <summary>Number of the rule within its package.</summary>
        public int Id { get; private set; }

        /// <summary>Name of the devices the rule targets.</summary>
        public string DeviceName { get; set; }

        /// <summary>Full name (FullNameEx) of the rule's plug-in when it is available, else the saved one.</summary>
        public string PluginFullname
        {
            get { return Plugin != null && Plugin.IsAvailable ? Plugin.FullNameEx : _PluginFullname; }
            internal set { _PluginFullname = value; }
        }

        /// <summary>File name of the rule's plug-in in the package's plug-in folder.</summary>
        public string PluginFilename
        {
            get { return _PluginFilename; }
            internal set { _PluginFilename = value; }
        }

        /// <summary>The rule's plug-in version from the repository.</summary>
        public ScannerPlugInVersion Plugin { get; set; }

        /// <summary>State of the rule's plug-in in the repository.</summary>
        public GlobalEnumerations.PluginStates PluginState { get; set; }

        /// <summary>Protocol the devices are managed with.</summary>
        public ParameterValue ManagementProtocol { get; set; }

        /// <summary>True when the rule loads the configuration file ConfigFileSource into the devices.</summary>
        public bool EnableConfigureScanner { get; set; }

        /// <summary>Path of the configuration file the rule loads.</summary>
        public string ConfigFileSource { get; set; }

        /// <summary>True when the rule updates the devices' firmware to the plug-in's.</summary>
        public bool EnableFirmwareDownload { get; set; }

        /// <summary>True when the rule's actions are logged.</summary>
        public bool EnableLogging { get; set; }

        /// <summary>True when the rule runs when the service starts.</summary>
        public bool EventOnServiceStart { get; set; }

        /// <summary>True when the rule runs when a device connects.</summary>
        public bool EventOnScannerConnect { get; set; }

        /// <summary>True when the rule runs at OnDateTimeComplete.</summary>
        public bool EventOnDateTime { get; set; }

        /// <summary>Date and time the rule runs at.</summary>
        public DateTime OnDateTimeComplete { get; set; }

        /// <summary>How often the timed rule recurs ("no" = once).</summary>
        public ParameterValue RecurrentPattern { get; set; }

        /// <summary>The data of the package the rule belongs to.</summary>
        public SMSGlobalData GlobalData { get; private set; }
    }
}
