/*
 * Keeps one data definition per process and moves SMS packages between files and SMSPackage
 * objects. Opening a package unzips it into a fresh temporary folder and reads package.xml into
 * the package and its SMSRule objects. Saving reverses this: WritePackageFolder builds a folder
 * holding the XML, each rule's configuration file and plug-in file, and the folder is then zipped.
 * Option settings are stored as choice values and turned back into ParameterValue objects through
 * GetChoice, which throws for a value the definition lacks. Failed file operations are turned into
 * IOReturnCodes by GetIOReturnCode.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Xml;
using DorriLia;
using NGSolutionGlobals;
using NGValidator;

namespace NGSMSPackage
{
    /// <summary>
    /// Creates, opens and saves SMS packages. The data definition (Specifications\SMS\SMSDataDef.xml) gives
    /// the name of the packages' plug-in folder, the defaults of a new package and the choices (caption and
    /// value) of its option settings.
    /// </summary>
    public class SMSPackageManager
    {
        /// <summary>
        /// Name of the package XML both in the zip and in any folder WritePackageFolder fills, so
        /// reading and writing must agree on it.
        /// </summary>
        private const string PackageXmlName = "package.xml";

        /// <summary>
        /// Once set, every later GetManager call returns this instance, whatever path it is given.
        /// </summary>
        private static SMSPackageManager _Manager;
        private XmlDocument _Definition;

        private SMSPackageManager(XmlDocument definition)
        {
            _Definition = definition;
        }

        /// <summary>
        /// The manager, made on the first call from the data definition file.
        /// </summary>
        public static SMSPackageManager GetManager(string smsDataDefinitionPath)
        {
            // Only the first call loads a definition; the path given on any later call is ignored.
            if (_Manager == null)
            {
                XmlDocument definition = new XmlDocument();
                // With no resolver, external resources the definition refers to are not fetched
                // while it loads.
                definition.XmlResolver = null;
                definition.Load(smsDataDefinitionPath);
                _Manager = new SMSPackageManager(definition);
            }
            return _Manager;
        }

        /// <summary>
        /// A new package with the defaults of the data definition and no rules.
        /// </summary>
        public SMSPackage GetSMSPackage()
        {
            // NewPackage also gives the package a new, empty extraction folder, even though
            // nothing is unpacked into it.
            SMSPackage package = NewPackage();
            // Each default read below must exist in the definition; a missing one throws here, and
            // nothing in this method catches it.
            XmlNode defaults = _Definition.DocumentElement["new-package"];
            package.Name = defaults["name"].InnerText;
            package.Version = defaults["version"].InnerText;
            package.Notes = "";
            package.Filename = "";
            package.ExecutionMode = GetChoice("execution-mode", null);
            package.LogPath = defaults["log-path"].InnerText;
            package.LogMethod = GetChoice("log-method", null);
            package.LogFileSize = int.Parse(defaults["log-file-size"].InnerText);
            package.Status = GlobalEnumerations.SMSPackageStates.Valid;
            return package;
        }

        /// <summary>
        /// Opens a package file: unpacks it into a temporary folder and reads its XML. A file that cannot be
        /// read gives a package with the state PATH_ERROR.
        /// </summary>
        public SMSPackage GetSMSPackage(string filePath)
        {
            // The extraction folder is made before the try, so a package that ends up PATH_ERROR
            // still has one.
            SMSPackage package = NewPackage();
            package.Filename = filePath;
            try
            {
                // The target is a new GUID-named folder, so extracted names cannot clash with
                // older files.
                ZipFile.ExtractToDirectory(filePath, package.ExtractedFilePath);
                XmlDocument document = new XmlDocument();
                document.XmlResolver = null;
                document.Load(Path.Combine(package.ExtractedFilePath, PackageXmlName));
                XmlElement root = document.DocumentElement;
                package.Name = root["name"].InnerText;
                package.Version = root["version"].InnerText;
                package.Notes = root["notes"].InnerText;

                // Choice values are checked against the definition; an unknown value throws an
                // XmlException, which the catch below turns into PATH_ERROR.
                XmlElement global = root["global-data"];
                package.GlobalData.EventOnPackageDownload = bool.Parse(global["event-on-package-download"].InnerText);
                package.ExecutionMode = GetChoice("execution-mode", global["execution-mode"].InnerText);
                package.EnableLogging = bool.Parse(global["enable-logging"].InnerText);
                package.LogPath = global["log-path"].InnerText;
                package.LogMethod = GetChoice("log-method", global["log-method"].InnerText);
                package.LogFileSize = int.Parse(global["log-file-size"].InnerText);

                // Each rule keeps the id from its attribute, and AddNewRule later numbers new
                // rules from the largest of them.
                foreach (XmlElement node in root.SelectNodes("rules/rule"))
                {
                    SMSRule rule = new SMSRule(int.Parse(node.GetAttribute("id")), package.GlobalData);
                    rule.DeviceName = node["device-name"].InnerText;
                    rule.PluginFullname = node["plugin-fullname"].InnerText;
                    rule.PluginFilename = node["plugin-filename"].InnerText;
                    rule.ManagementProtocol = GetChoice("management-protocol", node["management-protocol"].InnerText);
                    rule.EnableConfigureScanner = bool.Parse(node["enable-configure-scanner"].InnerText);
                    // The stored path is relative, such as "2\cfg.xml" for rule 2, and is rebased
                    // onto the extraction folder; an empty value means the rule has no file.
                    rule.ConfigFileSource = node["config-file"].InnerText;
                    if (rule.ConfigFileSource != "")
                    {
                        rule.ConfigFileSource = Path.Combine(package.ExtractedFilePath, rule.ConfigFileSource);
                    }
                    rule.EnableFirmwareDownload = bool.Parse(node["enable-firmware-download"].InnerText);
                    rule.EnableLogging = bool.Parse(node["enable-logging"].InnerText);
                    rule.EventOnServiceStart = bool.Parse(node["event-on-service-start"].InnerText);
                    rule.EventOnScannerConnect = bool.Parse(node["event-on-scanner-connect"].InnerText);
                    rule.EventOnDateTime = bool.Parse(node["event-on-date-time"].InnerText);
                    // Reads the round-trip "o" text written by WritePackageFolder; RoundtripKind
                    // keeps the value's Kind.
                    rule.OnDateTimeComplete = DateTime.Parse(node["on-date-time"].InnerText, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                    rule.RecurrentPattern = GetChoice("recurrent-pattern", node["recurrent-pattern"].InnerText);
                    package.Rules.Add(rule);
                }
                package.Status = GlobalEnumerations.SMSPackageStates.Valid;
            }
            catch (Exception)
            {
                package.Status = GlobalEnumerations.SMSPackageStates.PATH_ERROR;
            }
            // On failure, fields and rules read before the error stay in the package along with
            // the PATH_ERROR state.
            return package;
        }

        /// <summary>
        /// Writes the package to its Filename: a zip of the package XML, the rules' configuration files and,
        /// in the plug-in folder, the rules' plug-ins.
        /// </summary>
        public GlobalEnumerations.IOReturnCodes SaveSMSPackage(SMSPackage package)
        {
            // A new folder is used because plug-in and configuration files are copied from
            // ExtractedFilePath; writing into that same folder would copy files onto themselves.
            string folder = NewFolder();
            try
            {
                // The empty map means a rule that does not configure the scanner gets no
                // configuration file.
                WritePackageFolder(package, folder, new Dictionary<int, string>());
                // ZipFile.CreateFromDirectory throws when the target exists, so an older file is
                // removed first.
                if (File.Exists(package.Filename))
                {
                    File.Delete(package.Filename);
                }
                ZipFile.CreateFromDirectory(folder, package.Filename);
            }
            catch (Exception e)
            {
                return GetIOReturnCode(e);
            }
            package.ExtractedFilePath = folder;
            return GlobalEnumerations.IOReturnCodes.Success;
        }

        /// <summary>
        /// Writes the package XML into a folder, with each rule's configuration file in a sub-folder named by
        /// the rule's id and the rules' plug-ins in its plug-in folder. A rule that does not load its own
        /// configuration gets the file that configFiles holds for its id, if any.
        /// </summary>
        internal static void WritePackageFolder(SMSPackage package, string folder, Dictionary<int, string> configFiles)
        {
            string pluginFolder = Path.Combine(folder, package.GlobalData.PluginFolder);
            // The plug-in folder is created even for a package without rules.
            Directory.CreateDirectory(pluginFolder);

            XmlDocument document = new XmlDocument();
            XmlElement root = document.CreateElement("sms-package");
            document.AppendChild(root);
            AddText(root, "name", package.Name);
            AddText(root, "version", package.Version);
            AddText(root, "notes", package.Notes);

            // Passing null makes an empty element that serves as a container.
            XmlElement global = AddText(root, "global-data", null);
            AddText(global, "event-on-package-download", package.GlobalData.EventOnPackageDownload);
            AddText(global, "execution-mode", package.ExecutionMode.Value);
            AddText(global, "enable-logging", package.EnableLogging);
            AddText(global, "log-path", package.LogPath);
            AddText(global, "log-method", package.LogMethod.Value);
            AddText(global, "log-file-size", package.LogFileSize.ToString());

            XmlElement rules = AddText(root, "rules", null);
            foreach (SMSRule rule in package.Rules)
            {
                // WritePluginFile can set PluginFilename, so it has to run before plugin-filename
                // is written below.
                WritePluginFile(package, rule, pluginFolder);
                // Example: rule 3 with EnableConfigureScanner false and configFiles {3:
                // "C:\t\s.xml"} uses that file, so the copy lands in 3\s.xml.
                string configSource = rule.EnableConfigureScanner ? rule.ConfigFileSource : null;
                if (!rule.EnableConfigureScanner && configFiles.ContainsKey(rule.Id))
                {
                    configSource = configFiles[rule.Id];
                }
                string configFile = "";
                if (!string.IsNullOrEmpty(configSource))
                {
                    // Only the file name is kept, under a folder named by the id, so two rules'
                    // files with the same name do not collide.
                    configFile = Path.Combine(rule.Id.ToString(), Path.GetFileName(configSource));
                    Directory.CreateDirectory(Path.Combine(folder, rule.Id.ToString()));
                    // Overwriting lets a second write into an existing staging folder replace the
                    // earlier file.
                    File.Copy(configSource, Path.Combine(folder, configFile), true);
                }

                XmlElement node = AddText(rules, "rule", null);
                node.SetAttribute("id", rule.Id.ToString());
                AddText(node, "device-name", rule.DeviceName);
                AddText(node, "plugin-fullname", rule.PluginFullname);
                AddText(node, "plugin-filename", rule.PluginFilename);
                AddText(node, "management-protocol", rule.ManagementProtocol.Value);
                AddText(node, "enable-configure-scanner", rule.EnableConfigureScanner);
                AddText(node, "config-file", configFile);
                AddText(node, "enable-firmware-download", rule.EnableFirmwareDownload);
                AddText(node, "enable-logging", rule.EnableLogging);
                AddText(node, "event-on-service-start", rule.EventOnServiceStart);
                AddText(node, "event-on-scanner-connect", rule.EventOnScannerConnect);
                AddText(node, "event-on-date-time", rule.EventOnDateTime);
                AddText(node, "on-date-time", rule.OnDateTimeComplete.ToString("o", CultureInfo.InvariantCulture));
                AddText(node, "recurrent-pattern", rule.RecurrentPattern.Value);
            }
            // The XML is saved last, so a failed copy above leaves the folder without package.xml.
            document.Save(Path.Combine(folder, PackageXmlName));
        }

        /// <summary>
        /// The choice of a choice list of the data definition with the given value (its default when the value
        /// is null).
        /// </summary>
        internal ParameterValue GetChoice(string listName, string value)
        {
            // The list name goes straight into the XPath; a list the definition lacks gives null,
            // and the GetAttribute call on the next lines throws.
            XmlElement list = (XmlElement)_Definition.DocumentElement.SelectSingleNode("choice-list[@name='" + listName + "']");
            if (value == null)
            {
                value = list.GetAttribute("default");
            }
            // Values are compared as exact strings and the first match wins; its inner text
            // becomes the caption.
            foreach (XmlElement choice in list.SelectNodes("choice"))
            {
                if (choice.GetAttribute("value") == value)
                {
                    return new ParameterValue(choice.InnerText, value);
                }
            }
            throw new XmlException("Value '" + value + "' is not a choice of " + listName);
        }

        // Puts the plug-in file of a rule into the plug-in folder: a plug-in from the repository is packed
        // as a plug-in file (a zip of its files, each named by its file type, with the self-hash mark),
        // else the file bundled in the package the rule was read from is copied.
        private static void WritePluginFile(SMSPackage package, SMSRule rule, string pluginFolder)
        {
            // A plug-in available in the repository is packed again; otherwise the file bundled in
            // the opened package is reused.
            if (rule.Plugin != null && rule.Plugin.IsAvailable)
            {
                rule.PluginFilename = rule.Plugin.FullNameEx + ".scnplg";
                string target = Path.Combine(pluginFolder, rule.PluginFilename);
                // File.Delete does not throw for a missing file, and creating an archive with
                // ZipFile.Open fails when the file exists, so the old one goes first.
                File.Delete(target);
                using (ZipArchive archive = ZipFile.Open(target, ZipArchiveMode.Create))
                {
                    foreach (KeyValuePair<GlobalEnumerations.ScannerPluginFileTypes, string> file in rule.Plugin.FilePaths)
                    {
                        // Each entry is named after its file type, so every type gives one entry
                        // such as "<type>.xml".
                        archive.CreateEntryFromFile(file.Value, file.Key.ToString() + ".xml");
                    }
                }
                // This runs after the using block has closed the archive, so the zip is complete
                // on disk.
                Validator.AddSelfHash(target);
                return;
            }
            if (!string.IsNullOrEmpty(rule.PluginFilename))
            {
                // A bundled file that is not found is skipped quietly, while the XML still names
                // it.
                string bundledFile = Path.Combine(Path.Combine(package.ExtractedFilePath, package.GlobalData.PluginFolder), rule.PluginFilename);
                if (File.Exists(bundledFile))
                {
                    File.Copy(bundledFile, Path.Combine(pluginFolder, rule.PluginFilename), true);
                }
            }
        }

        private SMSPackage NewPackage()
        {
            // The name of the plug-in folder comes from the definition's plugin-folder element.
            SMSPackage package = new SMSPackage(this, new SMSGlobalData(_Definition.DocumentElement["plugin-folder"].InnerText));
            package.ExtractedFilePath = NewFolder();
            return package;
        }

        /// <summary>
        /// The return code that tells the cause of a failed file operation.
        /// </summary>
        internal static GlobalEnumerations.IOReturnCodes GetIOReturnCode(Exception e)
        {
            // Order matters: FileNotFoundException, DirectoryNotFoundException and
            // PathTooLongException derive from IOException, so they are tested before the
            // IOException case, which would otherwise report them as FILE_IN_USE.
            if (e is UnauthorizedAccessException)
            {
                return GlobalEnumerations.IOReturnCodes.ACCESS_DENIED;
            }
            if (e is DirectoryNotFoundException || e is ArgumentException || e is NotSupportedException || e is PathTooLongException)
            {
                return GlobalEnumerations.IOReturnCodes.INVALID_PATH;
            }
            if (e is FileNotFoundException)
            {
                return GlobalEnumerations.IOReturnCodes.FILE_NOT_FOUND;
            }
            if (e is IOException)
            {
                return GlobalEnumerations.IOReturnCodes.FILE_IN_USE;
            }
            return GlobalEnumerations.IOReturnCodes.OtherError;
        }

        private static string NewFolder()
        {
            // The "N" format gives 32 hex digits with no hyphens, so each call makes a separate
            // folder under Temp\SMS; nothing here removes these folders.
            string folder = Path.Combine(Path.Combine(Paths.Temp, "SMS"), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        private static XmlElement AddText(XmlElement parent, string name, object value)
        {
            XmlElement element = parent.OwnerDocument.CreateElement(name);
            if (value is bool)
            {
                // Writes lowercase text, which bool.Parse reads back on open.
                element.InnerText = (bool)value ? "true" : "false";
            }
            else if (value != null)
            {
                // Any value other than a string or bool throws an InvalidCastException, so callers
                // pass numbers as text; a null value leaves the element empty.
                element.InnerText = (string)value;
            }
            parent.AppendChild(element);
            return element;
        }
    }
}
