using System;
using System.Collections.Generic;
using System.Linq;
using NGSolutionGlobals;

namespace NGSMSPackage
{
    /// <summary>
    /// An SMS package (.smspkg): a zip holding the package XML and, in its plug-in folder, the plug-ins of its
    /// rules.
    /// </summary>
    public class SMSPackage
    {
        private SMSPackageManager _Manager;
        private List<SMSRule> _Rules = new List<SMSRule>();

        internal SMSPackage(SMSPackageManager manager, SMSGlobalData globalData)
        {
            _Manager = manager;
            GlobalData = globalData;
        }

        /// <summary>Name of the package.</summary>
        public string Name { get; set; }

        /// <summary>Version of the package.</summary>
        public string Version { get; set; }

        /// <summary>Notes of the package.</summary>
        public string Notes { get; set; }

        /// <summary>Path of the package file.</summary>
        public string Filename { get; set; }

        /// <summary>Folder the package file was unpacked into (or is built in).</summary>
        public string ExtractedFilePath { get; internal set; }

        /// <summary>Valid, or PATH_ERROR when the package file could not be read.</summary>
        public GlobalEnumerations.SMSPackageStates Status { get; set; }

        /// <summary>The data its rules share.</summary>
        public SMSGlobalData GlobalData { get; private set; }

        /// <summary>The device rules.</summary>
        public List<SMSRule> Rules
        {
            get { return _Rules; }
        }

        /// <summary>How the package is started.</summary>
        public ParameterValue ExecutionMode { get; set; }

        /// <summary>True when a log file is written.</summary>
        public bool EnableLogging { get; set; }

        /// <summary>Folder of the log file.</summary>
        public string LogPath { get; set; }

        /// <summary>How the log file is written.</summary>
        public ParameterValue LogMethod { get; set; }

        /// <summary>Largest size of the log file in KB.</summary>
        public int LogFileSize { get; set; }

        /// <summary>
        /// Adds a rule with the next free id and the defaults of the data definition.
        /// </summary>
        public void AddNewRule(out SMSRule rule)
        {
            int id = _Rules.Count == 0 ? 1 : _Rules.Max(r => r.Id) + 1;
            rule = new SMSRule(id, GlobalData);
            rule.ManagementProtocol = _Manager.GetChoice("management-protocol", null);
            rule.RecurrentPattern = _Manager.GetChoice("recurrent-pattern", null);
            rule.OnDateTimeComplete = DateTime.Now;
            _Rules.Add(rule);
            GlobalData.IsSaved = false;
        }
    }
}
