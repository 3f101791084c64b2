/*
 * Keeps the application's configuration as two XML documents: an internal one loaded from a
 * resource embedded in the assembly, and a user-editable AppConfig.xml in the application folder.
 * Read lookups check the internal settings first and fall back to the user settings, replacing the
 * %DOCUMENTPATH% placeholder on the way out. Writes go only to the user document and reach disk
 * through Save. Preferences are built by InitializePreferences: the plugin manager turns the
 * internal master list into a parameter tree, the tree is flattened into a dictionary keyed by ID,
 * and stored user values are laid over it. The recent-file list lives under
 * session/recent-file-list and is rebuilt and saved on each change.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Windows.Forms;
using System.IO;
using NGSynapseCodec;
using System.Reflection;
using NGPluginManager;
using NGSolutionGlobals;

namespace DorriLia
{
    public class ApplicationResource
    {
        /// <summary>
        /// The settings element of the user AppConfig.xml; every Set method and Save act on the
        /// document this belongs to.
        /// </summary>
        private XmlElement _Settings;
        /// <summary>
        /// The settings element of the embedded internal config; Get lookups search it before the
        /// user settings, so an internal entry hides a user entry at the same XPath.
        /// </summary>
        private XmlElement _SettingsInternal;

        /// <summary>
        /// The single shared instance, created on the first GetManager call.
        /// </summary>
        private static ApplicationResource _AppResource;

        XmlDocument _AppConfig = new XmlDocument();
        XmlDocument _AppConfigInternal = new XmlDocument();

        /// <summary>
        /// Built in the constructor from the internal document's parameter-mods node and exposed
        /// through ParameterModifier.
        /// </summary>
        private ParaModifier _ParameterModifer;

        /// <summary>
        /// Parameter tree produced by the plugin manager. It stays null until InitializePreferences
        /// runs, and the preference methods throw while it is null.
        /// </summary>
        List<ParameterItem> _Preferences;

        /// <summary>
        /// A list of the over arching preferences stored in the App Config
        /// </summary>
        public List<ParameterItem> Preferences
        {
            get
            {
                return _Preferences;
            }
            set
            {
                _Preferences = value;
            }
        }

        /// <summary>
        /// Resets each flattened parameter to its default value in memory only; PreferencesSave
        /// must be called to write the defaults to disk. The guard tests the tree, but the loop
        /// walks the flat dictionary built from that tree.
        /// </summary>
        public void PreferencesSetDefaults()
        {
            if (_Preferences == null) throw new Exception("Settings not Initialized");


            foreach (Parameter parameter in _FlatParameterlist.Values)
            {
                parameter.SetCurrentValue(parameter.DefaultValue.Value);
            }

        }

        /// <summary>
        /// Returns the live dictionary itself, so changes a caller makes to its parameters affect
        /// what PreferencesSave writes.
        /// </summary>
        public Dictionary<string, Parameter> PreferencesDictionary
        {
            get { return _FlatParameterlist; }
        }

        /// <summary>
        /// Whitespace around the ID is ignored: " beep " looks up "beep". An ID not in the flat
        /// list yields an empty string.
        /// </summary>
        public string PreferenceGet(string id)
        {
            if (_FlatParameterlist.ContainsKey(id.Trim()))
            {
                return _FlatParameterlist[id.Trim()].CurrentValue.Value;
            }

            return "";
        }

        /// <summary>
        /// Clears the app-preferences node (XmlNode.RemoveAll also drops its attributes) and writes
        /// one parameter element per flattened parameter, with the ID as its id attribute and the
        /// current value as its text. It then returns the result of Save. Any exception, for
        /// example when the app-preferences node is absent, makes it return false.
        /// </summary>
        public bool PreferencesSave()
        {

            if (_Preferences == null) throw new Exception("Settings not Initialized");

            try
            {

                XmlNode prefNode = _AppConfig.SelectSingleNode("/appconfig/settings/app-preferences");

                prefNode.RemoveAll();

                foreach (Parameter parameter in _FlatParameterlist.Values)
                {
                    XmlElement element = _AppConfig.CreateElement("parameter");


                    XmlAttribute attribute = _AppConfig.CreateAttribute("id");

                    element.InnerText = parameter.CurrentValue.Value;
                    attribute.Value = parameter.ID;

                    element.Attributes.Append(attribute);

                    prefNode.AppendChild(element);
                }


                return Save();
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The first call runs the private constructor, which reads both config documents and may
        /// show an error dialog; later calls return the same object.
        /// </summary>
        public static ApplicationResource GetManager()
        {
            if (_AppResource == null)
            {
                _AppResource = new ApplicationResource();
            }

            return _AppResource;
        }

        /// <summary>
        /// Flat view of the preference tree keyed by parameter ID, filled by readParametersToList.
        /// Dictionary.Add throws if two parameters share an ID.
        /// </summary>
        Dictionary<string, Parameter> _FlatParameterlist = new Dictionary<string, Parameter>();

        /// <summary>
        /// Application.Exit asks the message loops to close rather than ending the process at once.
        /// After either error dialog the constructor still returns, and GetManager stores the
        /// instance with whatever was loaded up to that point.
        /// </summary>
        private ApplicationResource()
        {

            if (!File.Exists(Paths.App + "\\AppConfig.xml"))
            {
                MessageBox.Show("Application Configuration File Not Found. Please re-install 123Scan2 to resolve this issue. 123Scan2 will now close", "Application Configuration File Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

                Application.Exit();
                return;

            }

            try
            {
                //Load the internal app config so valeus that are only internal are readable;
                Assembly assembly = Assembly.GetExecutingAssembly();
                // The resource name is the assembly name plus ".AppConfigInternal.xml". If no
                // resource has that name, the stream is null, XmlReader.Create throws, and the
                // catch below shows the corruption message.
                using (Stream stream = assembly.GetManifestResourceStream(assembly.GetName().Name + ".AppConfigInternal.xml"))
                {
                    XmlReader internalConfigReader = XmlReader.Create(stream);
                    _AppConfigInternal.Load(internalConfigReader);
                }

                // The reader is closed in the finally block so the file is released even when
                // parsing fails; Save later overwrites this same path.
                XmlReader XmlFile = XmlReader.Create(Paths.App + "\\AppConfig.xml");
                try
                {
                    _AppConfig.Load(XmlFile);
                }
                finally
                {
                    XmlFile.Close();
                }

                // The indexer returns the first child element of the root named settings. If there
                // is none, the result is null and later lookups fail inside their own catch
                // blocks.
                _Settings = _AppConfig.DocumentElement["settings"] as XmlElement;
                _SettingsInternal = _AppConfigInternal.DocumentElement["settings"] as XmlElement;

                // The parameter-mods node is located by XPath in the internal document only.
                _ParameterModifer = new ParaModifier(_AppConfigInternal.SelectSingleNode("/appconfig/settings/preference/parameter-mods"));
            }
            catch (Exception)
            {
                MessageBox.Show("Application Configuration File Corrupted. Please re-install 123Scan2 to resolve this issue. 123Scan2 will now close", "Application Configuration File Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

                Application.Exit();
            }

        }

        /// <summary>
        /// Call this once, after GetManager. It reads the master parameter list from the internal
        /// document, lets the plugin manager build the tree, flattens it, and then copies each
        /// stored app-preferences value whose id is in the flat list; stored ids that are not in
        /// the list are ignored. The flat dictionary is not cleared first, so a second call would
        /// hit existing IDs and Add would throw.
        /// </summary>
        public void InitializePreferences(NGPluginManager.PluginManager pluginManager)
        {
            XmlNodeList preferenceMaster = _AppConfigInternal.SelectNodes("child::appconfig/child::settings/child::app-preferences-master/child::*");

            _Preferences = pluginManager.ReadParameters(preferenceMaster);

            readParametersToList(_Preferences);

            foreach (XmlNode element in _AppConfig.SelectNodes("/appconfig/settings/app-preferences/child::*"))
            {
                if (_FlatParameterlist.ContainsKey(element.Attributes["id"].Value))
                {
                    // The element's inner XML is used as the value string, so any markup inside
                    // the stored element is passed on as text.
                    _FlatParameterlist[element.Attributes["id"].Value].SetCurrentValue(element.InnerXml);
                }
            }

        }

        /// <summary>
        /// Walks the tree depth-first. Parameters are added by ID, groups are searched recursively
        /// through their Items, and items of any other type are skipped.
        /// </summary>
        private void readParametersToList(List<ParameterItem> preferenceItemTree)
        {
            foreach (ParameterItem parameter in preferenceItemTree)
            {
                if (parameter.Item is Parameter)
                {
                    _FlatParameterlist.Add((parameter.Item as Parameter).ID, parameter.Item as Parameter);
                }
                else if (parameter.Item is ParameterGroup)
                {
                    readParametersToList((parameter.Item as ParameterGroup).Items);
                }
            }
        }



        public ParaModifier ParameterModifier { get { return _ParameterModifer; } }

        public NGOptions GetOptionsSettings()
        {
            NGOptions nOptions = new NGOptions();

            return nOptions;

        }

        public bool SaveOptionsSettings(NGOptions OptionsSettings)
        {

            return true;
        }


        /// <summary>
        /// Searches the internal settings first, then the user settings, and returns the text of
        /// the first child of the first match. The result is an empty string when neither document
        /// matches, or when lookup throws (for example, a node with no child or an invalid XPath).
        /// Environment variables are not expanded here. Example: "%DOCUMENTPATH%\Logs" becomes
        /// "%PUBLIC%\Documents\Logs" unless the OS major version is 5, in which case the
        /// %ALLUSERSPROFILE% form is used.
        /// </summary>
        public string GetSettingNode(string XPath)
        {
            string value = "";
            try
            {
                if (_SettingsInternal.SelectSingleNode(XPath) != null)
                {
                    value = _SettingsInternal.SelectSingleNode(XPath).FirstChild.Value;
                }
                else if (_Settings.SelectSingleNode(XPath) != null)
                {
                    value = _Settings.SelectSingleNode(XPath).FirstChild.Value;
                }
            }
            catch
            {
                return "";
            }

            if (value.Contains("%DOCUMENTPATH%"))
            {
                value = value.Replace("%DOCUMENTPATH%", (Environment.OSVersion.Version.Major == 5 ? "%ALLUSERSPROFILE%\\Documents" : "%PUBLIC%\\Documents"));
            }

            return value;
        }

        /// <summary>
        /// Uses the same internal-then-user lookup as GetSettingNode, but returns the matched
        /// node's whole OuterXml. The placeholder is therefore replaced anywhere in the markup,
        /// attributes included.
        /// </summary>
        public string GetSettingXML(string XPath)
        {
            string value = "";
            try
            {
                if (_SettingsInternal.SelectSingleNode(XPath) != null)
                {
                    value = _SettingsInternal.SelectSingleNode(XPath).OuterXml;
                }
                else if (_Settings.SelectSingleNode(XPath) != null)
                    value = _Settings.SelectSingleNode(XPath).OuterXml;
            }
            catch
            {
                return "";
            }

            if (value.Contains("%DOCUMENTPATH%"))
            {
                value = value.Replace("%DOCUMENTPATH%", (Environment.OSVersion.Version.Major == 5 ? "%ALLUSERSPROFILE%\\Documents" : "%PUBLIC%\\Documents"));
            }
            return value;
        }

        /// <summary>
        /// The document is chosen by whether the internal settings have any match, and all nodes
        /// come from that one document; results are never merged. The placeholder is replaced in
        /// the live text nodes, so the loaded document itself changes, and for the user document
        /// the change is written by the next Save.
        /// </summary>
        public XmlNodeList GetSettingXMLNodeList(string XPath)
        {
            XmlNodeList nodeList = null;
            try
            {
                if (_SettingsInternal.SelectSingleNode(XPath) != null)
                {
                    nodeList = _SettingsInternal.SelectNodes(XPath);
                }
                else if (_Settings.SelectSingleNode(XPath) != null)
                {
                    nodeList = _Settings.SelectNodes(XPath);
                }
            }
            catch
            {
                return null;
            }

            if (nodeList == null) return null;

            foreach (XmlNode node in nodeList)
            {
                foreach (XmlNode text in node.SelectNodes("descendant-or-self::text()"))
                {
                    if (text.Value.Contains("%DOCUMENTPATH%"))
                    {
                        text.Value = text.Value.Replace("%DOCUMENTPATH%", (Environment.OSVersion.Version.Major == 5 ? "%ALLUSERSPROFILE%\\Documents" : "%PUBLIC%\\Documents"));
                    }
                }
            }

            return nodeList;
        }

        /// <summary>
        /// Checks the internal settings first, then the user settings. A missing node or a missing
        /// attribute makes the chained call throw, which is caught and returns an empty string.
        /// </summary>
        public string GetSettingAttribute(string XPath, string Attribute)
        {
            string value;
            try
            {
                if (_SettingsInternal.SelectSingleNode(XPath) != null)
                {
                    value = _SettingsInternal.SelectSingleNode(XPath).Attributes.GetNamedItem(Attribute).Value;
                }
                else
                {
                    value = _Settings.SelectSingleNode(XPath).Attributes.GetNamedItem(Attribute).Value;
                    if (value == null) value = "";
                }
            }
            catch
            {
                return "";
            }
            return value;

        }

        /// <summary>
        /// Changes only the user document in memory; the node and the attribute must already exist.
        /// Null arguments or a failed lookup return false, and nothing reaches disk until Save.
        /// </summary>
        public bool SetSettingAttribute(string XPath, string TargetAttribute, string TargetValue)
        {
            if (XPath == null || TargetAttribute == null || TargetValue == null) return false;

            try
            {
                _Settings.SelectSingleNode(XPath).Attributes.GetNamedItem(TargetAttribute).Value = TargetValue;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Replaces the text of the node's first child in the user document. The node must exist
        /// and have a child; otherwise false is returned. Call Save to persist.
        /// </summary>
        public bool SetSettingNode(string XPath, string TargetValue)
        {
            if (XPath == null || TargetValue == null) return false;
            try
            {
                _Settings.SelectSingleNode(XPath).FirstChild.Value = TargetValue;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Overwrites the user config file in place with indented UTF-8. The writer is closed
        /// even if writing throws.
        /// </summary>
        public bool Save()
        {
            try
            {
                using (XmlTextWriter xmlWriter = new XmlTextWriter(Paths.App + "\\AppConfig.xml", System.Text.Encoding.UTF8))
                {
                    xmlWriter.Formatting = Formatting.Indented;
                    _AppConfig.WriteTo(xmlWriter);
                    xmlWriter.Flush();
                    xmlWriter.Close();
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Ignores files that no longer exist and files in the temporary folders. It then searches
        /// the stored list with a case-insensitive path comparison. A match is removed so the file
        /// can be re-added at the top; otherwise the entry with the oldest modified date is dropped
        /// once the list holds 10. Example: with 10 entries and a new path, the oldest goes and the
        /// new item is written first, keeping 10. The XML is rebuilt and saved immediately.
        /// </summary>
        internal void UpdateRecentFileList(FileItem newFileItem)
        {
            Dictionary<int, FileItem> fileList = GetRecentFileList();

            if (!File.Exists(newFileItem.FilenameWithPath)) return;

            // Directory paths are upper-cased so the temp-folder comparisons below ignore case.
            string fileItemDir = new FileInfo(newFileItem.FilenameWithPath).Directory.ToString().ToUpper();

            if (fileItemDir == Paths.SystemTemp.ToUpper().TrimEnd(Path.DirectorySeparatorChar) ||
                fileItemDir == Paths.Temp.ToUpper() ||
                fileItemDir.Contains(Path.GetTempPath().ToUpper()))
                return;

            int deleteIndex = -1;
            bool fileExists = false;

            // Starts at the largest possible date, so the first entry examined always counts as
            // the earliest so far.
            DateTime earliestDateTime = new DateTime(DateTime.MaxValue.Ticks);
            foreach (int fileIterator in fileList.Keys)
            {
                if (fileList[fileIterator].FilenameWithPath.ToUpper() == newFileItem.FilenameWithPath.ToUpper())
                {
                    deleteIndex = fileIterator;
                    fileExists = true;
                    break;
                }
                else if (earliestDateTime > fileList[fileIterator].ModifiedDate)
                {
                    earliestDateTime = fileList[fileIterator].ModifiedDate;
                    deleteIndex = fileIterator;
                }
            }
            // Without a match, deleteIndex points at the oldest entry; with a match, it points at
            // the matched entry. When the list has fewer than 10 entries and there is no match,
            // nothing is removed.
            if (fileList.Count >= 10 || fileExists)
            {
                fileList.Remove(deleteIndex);
            }

            // The whole list is rebuilt in the order written below, so the new item always becomes
            // the first file element.
            _Settings["session"]["recent-file-list"].RemoveAll();

            XmlElement newFileNode = _AppConfig.CreateElement("file");

            XmlElement nameNode = _AppConfig.CreateElement("name");
            XmlText nameText = _AppConfig.CreateTextNode(newFileItem.Name);
            nameNode.AppendChild(nameText);

            XmlElement versionNode = _AppConfig.CreateElement("version");
            XmlText versionText = _AppConfig.CreateTextNode(newFileItem.Version);
            versionNode.AppendChild(versionText);

            XmlElement fileNameNode = _AppConfig.CreateElement("filename");
            XmlText fileNameText = _AppConfig.CreateTextNode(newFileItem.FilenameWithPath);
            fileNameNode.AppendChild(fileNameText);

            XmlElement fileTypeNode = _AppConfig.CreateElement("type");
            XmlText fileTypeText = _AppConfig.CreateTextNode(newFileItem.FileTypeCode.ToString());
            fileTypeNode.AppendChild(fileTypeText);

            XmlElement modelNode = _AppConfig.CreateElement("model");
            XmlText modelText = _AppConfig.CreateTextNode(newFileItem.Model);
            modelNode.AppendChild(modelText);

            XmlElement dateNode = _AppConfig.CreateElement("date");
            // The date is stored as a FILETIME count from ToFileTime, and GetRecentFileList reads
            // it back with DateTime.FromFileTime.
            XmlText dateTimeText = _AppConfig.CreateTextNode(newFileItem.ModifiedDate.ToFileTime().ToString());
            dateNode.AppendChild(dateTimeText);

            newFileNode.AppendChild(nameNode);
            newFileNode.AppendChild(versionNode);
            newFileNode.AppendChild(fileNameNode);
            newFileNode.AppendChild(fileTypeNode);
            newFileNode.AppendChild(modelNode);
            newFileNode.AppendChild(dateNode);

            _Settings["session"]["recent-file-list"].AppendChild(newFileNode);

            // The remaining entries follow the new item in the order the dictionary enumerates
            // them.
            foreach (FileItem fileIterator in fileList.Values)
            {
                newFileNode = _AppConfig.CreateElement("file");
                nameNode = _AppConfig.CreateElement("name");
                nameText = _AppConfig.CreateTextNode(fileIterator.Name);
                nameNode.AppendChild(nameText);

                versionNode = _AppConfig.CreateElement("version");
                versionText = _AppConfig.CreateTextNode(fileIterator.Version);
                versionNode.AppendChild(versionText);

                fileNameNode = _AppConfig.CreateElement("filename");
                fileNameText = _AppConfig.CreateTextNode(fileIterator.FilenameWithPath);
                fileNameNode.AppendChild(fileNameText);

                fileTypeNode = _AppConfig.CreateElement("type");
                fileTypeText = _AppConfig.CreateTextNode(fileIterator.FileTypeCode.ToString());
                fileTypeNode.AppendChild(fileTypeText);

                modelNode = _AppConfig.CreateElement("model");
                modelText = _AppConfig.CreateTextNode(fileIterator.Model);
                modelNode.AppendChild(modelText);

                dateNode = _AppConfig.CreateElement("date");
                dateTimeText = _AppConfig.CreateTextNode(fileIterator.ModifiedDate.ToFileTime().ToString());
                dateNode.AppendChild(dateTimeText);

                newFileNode.AppendChild(nameNode);
                newFileNode.AppendChild(versionNode);
                newFileNode.AppendChild(fileNameNode);
                newFileNode.AppendChild(fileTypeNode);
                newFileNode.AppendChild(modelNode);
                newFileNode.AppendChild(dateNode);

                _Settings["session"]["recent-file-list"].AppendChild(newFileNode);
            }

            Save();
        }

        /// <summary>
        /// Matches by exact, case-sensitive path, unlike UpdateRecentFileList. The loop can index 0
        /// to Count-1 because GetRecentFileList assigns contiguous keys. If no entry matches, the
        /// XML is left as it was and nothing is saved.
        /// </summary>
        internal void DeleteFromRecentFileList(FileItem fileItem)
        {
            bool isFoundInList = false;
            Dictionary<int, FileItem> fileList = GetRecentFileList();

            for (int fileIterator = 0; fileIterator < fileList.Count; fileIterator++)
            {
                if (fileList[fileIterator].FilenameWithPath == fileItem.FilenameWithPath)
                {
                    fileList.Remove(fileIterator);
                    isFoundInList = true;
                    break;
                }
            }

            if (!isFoundInList) return;

            _Settings["session"]["recent-file-list"].RemoveAll();

            foreach (FileItem fileIterator in fileList.Values)
            {
                XmlElement newFileNode = _AppConfig.CreateElement("file");

                XmlElement nameNode = _AppConfig.CreateElement("name");
                XmlText nameText = _AppConfig.CreateTextNode(fileIterator.Name);
                nameNode.AppendChild(nameText);

                XmlElement versionNode = _AppConfig.CreateElement("version");
                XmlText versionText = _AppConfig.CreateTextNode(fileIterator.Version);
                versionNode.AppendChild(versionText);

                XmlElement fileNameNode = _AppConfig.CreateElement("filename");
                XmlText fileNameText = _AppConfig.CreateTextNode(fileIterator.FilenameWithPath);
                fileNameNode.AppendChild(fileNameText);

                XmlElement fileTypeNode = _AppConfig.CreateElement("type");
                XmlText fileTypeText = _AppConfig.CreateTextNode(fileIterator.FileTypeCode.ToString());
                fileTypeNode.AppendChild(fileTypeText);

                XmlElement modelNode = _AppConfig.CreateElement("model");
                XmlText modelText = _AppConfig.CreateTextNode(fileIterator.Model);
                modelNode.AppendChild(modelText);

                XmlElement dateNode = _AppConfig.CreateElement("date");
                XmlText dateTimeText = _AppConfig.CreateTextNode(fileIterator.ModifiedDate.ToFileTime().ToString());
                dateNode.AppendChild(dateTimeText);

                newFileNode.AppendChild(nameNode);
                newFileNode.AppendChild(versionNode);
                newFileNode.AppendChild(fileNameNode);
                newFileNode.AppendChild(fileTypeNode);
                newFileNode.AppendChild(modelNode);
                newFileNode.AppendChild(dateNode);

                _Settings["session"]["recent-file-list"].AppendChild(newFileNode);
            }

            Save();
        }

        /// <summary>
        /// Returns the entries keyed 0, 1, 2 and so on in document order. Each file element must
        /// have name, version, filename, model and date children. A date that fails to parse stays
        /// 0 and becomes the FILETIME epoch in local time.
        /// </summary>
        internal Dictionary<int, FileItem> GetRecentFileList()
        {
            Dictionary<int, FileItem> fileList = new Dictionary<int, FileItem>();

            int recentFileIterator = 0;

            XmlElement recentFileListNode = _Settings["session"]["recent-file-list"];

            //If the recent file list does not contain the scanner pluginNode tags then load the files normally. 
            if (!recentFileListNode.InnerXml.Contains("<plugin>"))
            {
                // Enum.Parse ignores case but throws on an unknown type name, and that exception
                // is not caught here.
                foreach (XmlElement recentFileNode in recentFileListNode)
                {
                    GlobalEnumerations.FileTypes fileType = (GlobalEnumerations.FileTypes)Enum.Parse(typeof(GlobalEnumerations.FileTypes), recentFileNode["type"].InnerText, true);
                    long lTime = 0;
                    Int64.TryParse(recentFileNode["date"].InnerText, out lTime);
                    fileList.Add(recentFileIterator, new FileItem(
                        fileType,
                        recentFileNode["name"].InnerText,
                        recentFileNode["version"].InnerText,
                        recentFileNode["filename"].InnerText,
                        recentFileNode["model"].InnerText,
                        DateTime.FromFileTime(lTime)));
                    recentFileIterator++;
                }
            }
            // Scanner Pg xml does not contain the file type xml tag. Cannot use xpath to gather that information. 
            else
            {
                // If the substring "<plugin>" appears anywhere in the list, every entry is typed
                // SOFTWARE and any type child is ignored.
                foreach (XmlElement recentFileNode in recentFileListNode)
                {
                    long lTime = 0;
                    Int64.TryParse(recentFileNode["date"].InnerText, out lTime);
                    fileList.Add(recentFileIterator, new FileItem(
                        GlobalEnumerations.FileTypes.SOFTWARE,
                        recentFileNode["name"].InnerText,
                        recentFileNode["version"].InnerText,
                        recentFileNode["filename"].InnerText,
                        recentFileNode["model"].InnerText,
                        DateTime.FromFileTime(lTime)));
                    recentFileIterator++;

                }
            }
            return fileList;
        }
    }
}
