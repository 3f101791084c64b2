using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using NGScannerCommunication;
using NGSolutionGlobals;
using NGValidator;

namespace NGStatistics
{
    /// <summary>
    /// Reads scanner statistics from attached scanners and from statistics files. The definition
    /// file names the statistics (attribute id and title) and the groups they are reset in.
    /// </summary>
    public class StatisticsManager
    {
        #region Fields

        private static StatisticsManager _Manager;
        private RSMControl _RSMControl;
        // Statistic id -> title, in the order of the definition file.
        private Dictionary<string, string> _Names = new Dictionary<string, string>();
        // Group id -> ids of its statistics.
        private Dictionary<string, List<string>> _Groups = new Dictionary<string, List<string>>();

        #endregion

        #region Manager

        /// <summary>
        /// Creates the manager on the first call, then (re)loads the statistics definitions and keeps
        /// the scanner control used for attached scanners.
        /// </summary>
        public static StatisticsManager GetManager(string statDataDefinitionPath, RSMControl rsmControl)
        {
            if (_Manager == null)
            {
                _Manager = new StatisticsManager();
            }

            _Manager._RSMControl = rsmControl;
            _Manager.LoadDefinitions(statDataDefinitionPath);
            return _Manager;
        }

        /// <summary>
        /// Returns the manager made by GetManager(path, rsmControl), or null before that call.
        /// </summary>
        public static StatisticsManager GetManager()
        {
            return _Manager;
        }

        private void LoadDefinitions(string path)
        {
            XmlDocument doc = new XmlDocument();
            using (FileStream stream = File.OpenRead(path))
            {
                doc.Load(stream);
            }

            _Names.Clear();
            _Groups.Clear();
            foreach (XmlNode group in doc.SelectNodes("/statistics/group"))
            {
                List<string> ids = new List<string>();
                foreach (XmlNode stat in group.SelectNodes("attribute"))
                {
                    string id = stat.Attributes["id"].Value;
                    ids.Add(id);
                    _Names[id] = stat.Attributes["name"].Value;
                }
                _Groups[group.Attributes["id"].Value] = ids;
            }
        }

        #endregion

        #region Files

        /// <summary>
        /// Reads the time stamp, notes and statistics of scanner.Filename (the caller has checked
        /// that it exists). A .scnstc file whose self-hash no longer matches gives NotValid, a file
        /// that cannot be read gives File_Error.
        /// </summary>
        public GlobalEnumerations.ScannerObjectStates GetStatisticDataFromFile(ref StatScanner scanner)
        {
            // Only the files this program saves (.scnstc) carry the self-hash; .stgstc files come
            // from a staging drive without one.
            if (scanner.Filename.ToLower().EndsWith(".scnstc") && !Validator.CheckValidity(scanner.Filename))
            {
                return GlobalEnumerations.ScannerObjectStates.NotValid;
            }

            try
            {
                ReadFromFile(scanner);
            }
            catch (Exception)
            {
                return GlobalEnumerations.ScannerObjectStates.File_Error;
            }

            return GlobalEnumerations.ScannerObjectStates.Normal;
        }

        private void ReadFromFile(StatScanner scanner)
        {
            XmlDocument doc = new XmlDocument();
            using (FileStream stream = File.OpenRead(scanner.Filename))
            {
                doc.Load(stream);
            }

            XmlNode notes = doc.SelectSingleNode("//notes");
            scanner.Notes = notes == null ? string.Empty : notes.InnerText;
            XmlNode timeStamp = doc.SelectSingleNode("//time-stamp");
            DateTime time;
            if (timeStamp != null && DateTime.TryParseExact(timeStamp.InnerText, "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out time))
            {
                scanner.TimeStamp = time;
            }

            SetValues(scanner, doc.SelectSingleNode("//attrib_list"));
        }

        #endregion

        #region Attached scanners

        /// <summary>
        /// Reads the statistics of the attached scanner (scanner.Scanner) and takes its plug-in.
        /// </summary>
        public void GetStatisticDataFromConnectedScanner(ref StatScanner scanner)
        {
            scanner.Plugin = scanner.Scanner.PlugIn != null && scanner.Scanner.PlugIn.IsAvailable ? scanner.Scanner.PlugIn : scanner.Scanner.LatestPlugIn;
            ReadFromScanner(scanner);
        }

        /// <summary>
        /// Reads the statistics of the attached scanner again and returns the status of the read.
        /// </summary>
        public RSMStatus RefreshScannerStatistics(ref StatScanner scanner)
        {
            return ReadFromScanner(scanner);
        }

        /// <summary>
        /// Reads the statistics again from their source: the attached scanner when fromScanner is
        /// true, otherwise the scanner's file.
        /// </summary>
        public void UpdateStats(StatScanner scanner, bool fromScanner)
        {
            if (fromScanner)
            {
                ReadFromScanner(scanner);
            }
            else
            {
                ReadFromFile(scanner);
            }
        }

        /// <summary>
        /// Sets the statistics of one group to zero on the attached scanner, then reads them again.
        /// </summary>
        public bool ResetStatistics(ref StatScanner scanner, string groupId)
        {
            List<string> ids;
            if (!_Groups.TryGetValue(groupId, out ids))
            {
                return false;
            }

            return Reset(scanner, ids);
        }

        /// <summary>
        /// Sets every statistic to zero on the attached scanner, then reads them again.
        /// </summary>
        public bool ResetAllStatistics(ref StatScanner scanner)
        {
            return Reset(scanner, new List<string>(_Names.Keys));
        }

        private bool Reset(StatScanner scanner, List<string> ids)
        {
            if (scanner.Scanner == null)
            {
                return false;
            }

            // Only the statistics the scanner reported are written.
            StringBuilder xml = new StringBuilder("<attrib_list>");
            int count = 0;
            foreach (string id in ids)
            {
                if (scanner.Statistics.ContainsKey(id))
                {
                    xml.Append("<attribute><id>" + id + "</id><datatype>D</datatype><value>0</value></attribute>");
                    count++;
                }
            }
            xml.Append("</attrib_list>");

            if (count == 0 || _RSMControl.SetAttributes(scanner.Scanner, xml.ToString(), true) != RSMStatus.Success)
            {
                return false;
            }

            return ReadFromScanner(scanner) == RSMStatus.Success;
        }

        private RSMStatus ReadFromScanner(StatScanner scanner)
        {
            if (scanner.Scanner == null)
            {
                return RSMStatus.DataUnknown;
            }

            string reply;
            RSMStatus status = _RSMControl.GetScannerAttributes(scanner.Scanner, "<attrib_list>" + string.Join(",", _Names.Keys) + "</attrib_list>", out reply);
            if (status != RSMStatus.Success)
            {
                return status;
            }

            XmlDocument doc = new XmlDocument();
            try
            {
                doc.LoadXml(reply.Replace("&#x3;", string.Empty));
            }
            catch (XmlException)
            {
                return RSMStatus.InvalidReply;
            }

            SetValues(scanner, doc.DocumentElement);
            scanner.TimeStamp = DateTime.Now;
            return status;
        }

        #endregion

        /// <summary>
        /// Replaces the statistics of the scanner with the defined ones found among the attribute
        /// children (id, value) of attribList, in the order of the definitions.
        /// </summary>
        private void SetValues(StatScanner scanner, XmlNode attribList)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            if (attribList != null)
            {
                foreach (XmlNode attribute in attribList.SelectNodes("attribute"))
                {
                    values[attribute["id"].InnerText.Trim()] = attribute["value"].InnerText.Trim();
                }
            }

            scanner.Statistics.Clear();
            foreach (KeyValuePair<string, string> definition in _Names)
            {
                string value;
                if (values.TryGetValue(definition.Key, out value))
                {
                    scanner.Statistics.Add(definition.Key, new StatItem { ID = definition.Key, Name = definition.Value, CurrentValue = value, DisplayValue = value });
                }
            }
        }
    }
}
