/*
 * Holds shared helpers: a per-protocol parameter filter built from XML, a static table of working
 * folders, several event-argument types that carry update and download status, and a web-download
 * driver. ParaModifier is built once from a configuration node and then answers IsExcluded and
 * ModValue lookups against its two protocol-keyed maps. Paths fills all its folder strings in one
 * private constructor run for its static singleton, so each static getter returns a value fixed at
 * first use. WebDownloadInterface builds one WebUpdateEventArgs, advances its stage with
 * UpdateProgress and hands it, and then a WebUpdateCompleteEventArgs, to the NGEvents raisers.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using NGSolutionGlobals;
using NGVendor;

namespace DorriLia
{
    /// <summary>
    /// Answers two questions per protocol: whether a parameter ID is excluded, and which
    /// replacement value a key should take. Both maps are private and filled only in the
    /// constructor, so answers never change after construction.
    /// </summary>
    public class ParaModifier
    {
        /// <summary>
        /// Per protocol, the inner text of each exclude-list child. Duplicates are kept, which does
        /// not affect Contains.
        /// </summary>
        Dictionary<GlobalEnumerations.EConfigurationProtocols, List<String>> excludeDictionary = new Dictionary<GlobalEnumerations.EConfigurationProtocols, List<String>>();
        /// <summary>
        /// Nested as protocol, then parameter id, then key, giving the replacement value. Every
        /// defined protocol gets an entry even when no XML matches, so the outer lookup never
        /// misses for a defined protocol.
        /// </summary>
        Dictionary<GlobalEnumerations.EConfigurationProtocols, Dictionary<String, Dictionary<String, String>>> modificationDictionary = new Dictionary<GlobalEnumerations.EConfigurationProtocols, Dictionary<String, Dictionary<String, String>>>();

        /// <summary>
        /// ParameterModListNode is the context for the relative XPath queries below, so it must be
        /// the direct parent of the cable elements.
        /// </summary>
        public ParaModifier(XmlNode ParameterModListNode)
        {
            // Every enum value gets both map entries. The protocol's name, as produced by string
            // concatenation, must equal the cable element's name attribute for its data to be
            // read.
            foreach (GlobalEnumerations.EConfigurationProtocols protocol in Enum.GetValues(typeof(GlobalEnumerations.EConfigurationProtocols)))
            {
                excludeDictionary.Add(protocol, new List<string>());
                modificationDictionary.Add(protocol, new Dictionary<string, Dictionary<string, string>>());

                // Selects the children of exclude-list under the cable whose name matches the
                // protocol. The children's element names are not checked; only their text is kept.
                foreach (XmlNode excludePara in ParameterModListNode.SelectNodes("cable[@name=\"" + protocol + "\"]/exclude-list/*"))
                {
                    excludeDictionary[protocol].Add(excludePara.InnerText);
                }

                foreach (XmlNode paraNode in ParameterModListNode.SelectNodes("cable[@name=\"" + protocol + "\"]/mod-list/*"))
                {
                    // If a mod-list child has no id attribute, the attribute indexer returns null,
                    // reading Value throws, and construction fails.
                    String paraNumber = paraNode.Attributes["id"].Value;
                    // When the same id appears twice for one protocol, only the first element's
                    // pairs are kept. The later element is skipped whole, not merged.
                    if (!modificationDictionary[protocol].ContainsKey(paraNumber))
                    {
                        modificationDictionary[protocol].Add(paraNumber, new Dictionary<string, string>());
                        // Each child element of the id node is read as one key/value pair,
                        // whatever its element name.
                        foreach (XmlNode modPara in paraNode.SelectNodes("*"))
                        {
                            // Within one id, the first pair for a key wins. A child that lacks key
                            // or value throws in the same way as a missing id.
                            if (!modificationDictionary[protocol][paraNumber].ContainsKey(modPara.Attributes["key"].Value))
                                modificationDictionary[protocol][paraNumber].Add(modPara.Attributes["key"].Value, modPara.Attributes["value"].Value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Exact, case-sensitive match on the stored text. A protocol value outside the defined
        /// enum members has no entry and throws KeyNotFoundException.
        /// </summary>
        public Boolean IsExcluded(String ParameterID, GlobalEnumerations.EConfigurationProtocols Protocol)
        {
            return excludeDictionary[Protocol].Contains(ParameterID);
        }

        /// <summary>
        /// Returns the caller's value unchanged unless both the parameter id and the key are
        /// mapped. Example: if id "140" maps key "3" to "7", then ModValue("140", "3", "1", p)
        /// returns "7", while key "4" or id "141" returns "1".
        /// </summary>
        public String ModValue(String ParameterID, String key, String value, GlobalEnumerations.EConfigurationProtocols Protocol)
        {
            if (!modificationDictionary[Protocol].ContainsKey(ParameterID))
                return value;
            else if (!modificationDictionary[Protocol][ParameterID].ContainsKey(key))
                return value;
            else
                return modificationDictionary[Protocol][ParameterID][key];
        }
    }
    /// <summary>
    /// Static facade over one instance. Its constructor runs before the type is first used; every
    /// folder is chosen then and, where needed, created. Afterward the getters only return those
    /// stored strings.
    /// </summary>
    public class Paths
    {
        private String _ScannerPluginListPath = "";
        private String _ApplicationUpdates = "";
        private String _AppPath = "";
        private String _AppTempPath = "";
        private String _AppPluginTempPath = "";
        private String _SystemTempPath = "";
        private String _ResourceFilePath = "";
        private String _ReportPath = "";
        private String _ActivityReportPath = "";
        private String _AppDataPath = "";
        private String _DataViewReportPath = "";
        private String _DataViewImagePath = "";
        private String _StagingPath = "";
        private String _StatisticsPath = "";
        /// <summary>
        /// Set during the type's static initialization, so the constructor below runs once and its
        /// results never refresh.
        /// </summary>
        private static Paths singleton = new Paths();

        public static String ApplicationUpdates
        {
            get { return singleton._ApplicationUpdates; }
        }
        public static String ScannerPluginListPath
        {
            get { return singleton._ScannerPluginListPath; }
        }
        public static String ApplicationData
        {
            get { return singleton._AppDataPath; }
        }
        public static String Temp
        {
            get { return singleton._AppTempPath; }
        }
        public static String PluginTemp
        {
            get { return singleton._AppPluginTempPath; }
        }
        public static String App
        {
            get { return singleton._AppPath; }
        }
        /// <summary>
        /// Returns the application startup folder, the same value as App. The Images folder created
        /// below is exposed through DataViewImagePath.
        /// </summary>
        public static String ImagePath
        {
            get { return singleton._AppPath; }
        }
        public static String ActivityReportPath
        {
            get { return singleton._ActivityReportPath; }
        }
        public static String ReportPath
        {
            get { return singleton._ReportPath; }
        }
        public static String SystemTemp
        {
            get { return singleton._SystemTempPath; }
        }
        public static String ResourceFilePath
        {
            get { return singleton._ResourceFilePath; }
        }
        public static String DataViewImagePath
        {
            get { return singleton._DataViewImagePath; }
        }
        public static String DataViewReportPath
        {
            get { return singleton._DataViewReportPath; }
        }
        public static String StagingPath
        {
            get { return singleton._StagingPath; }
        }
        public static String StatisticsPath
        {
            get { return singleton._StatisticsPath; }
        }

        //Private Constructor
        private Paths()
        {
            // Each folder is resolved in its own try block, so one failure switches only that
            // folder to its fallback.
            try
            {
                // The folder name is the VendorInfo text when IsOEM is set, otherwise "123Scan2";
                // every Documents subfolder below repeats the same choice. This data folder is not
                // created here, and any exception falls back to the executable's folder.
                _AppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\" + (VendorInfo.IsOEM ? VendorInfo.GetText("folder-name") : "123Scan2");
            }
            catch (Exception) { _AppDataPath = Application.StartupPath; }

            try
            {
                // Application temp folder under the user temp path. If it cannot be created, a
                // randomly named folder in the temp path is used instead. That fallback creation
                // is not guarded, so an error there propagates out of the constructor.
                if (!Directory.Exists(Path.GetTempPath() + @"123Scan2"))
                    Directory.CreateDirectory(Path.GetTempPath() + @"123Scan2");

                _AppTempPath = Path.GetTempPath() + @"123Scan2";
            }
            catch (Exception) 
            {
                 _AppTempPath = Path.GetTempPath() + Path.GetRandomFileName();
                 Directory.CreateDirectory(_AppTempPath);
            }

            // Windows major version 5 uses ALLUSERSPROFILE and later versions use PUBLIC. Each
            // shared user folder below is this root plus Documents, the vendor folder name and a
            // subfolder.
            String MyDocsFolder = Environment.OSVersion.Version.Major == 5 ? Environment.GetEnvironmentVariable("ALLUSERSPROFILE") : Environment.GetEnvironmentVariable("PUBLIC");

            try
            {
                // Report folder, which falls back to the current user's Personal folder. Four
                // later folders fall back to this value, so it must be assigned before them.
                if (!Directory.Exists(MyDocsFolder + @"\Documents\" + (VendorInfo.IsOEM ? VendorInfo.GetText("folder-name") : "123Scan2") + @"\Barcode Printouts and Parameter Reports"))
                    Directory.CreateDirectory(MyDocsFolder + @"\Documents\" + (VendorInfo.IsOEM ? VendorInfo.GetText("folder-name") : "123Scan2") + @"\Barcode Printouts and Parameter Reports");

                _ReportPath = MyDocsFolder + @"\Documents\" + (VendorInfo.IsOEM ? VendorInfo.GetText("folder-name") : "123Scan2") + @"\Barcode Printouts and Parameter Reports";
            }
            catch (Exception) { _ReportPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal); }

            try
            {
                // Staging and statistics folders fall back to the Personal folder, not to the
                // report path.
                if (!Directory.Exists(MyDocsFolder + @"\Documents\" + (VendorInfo.IsOEM ? VendorInfo.GetText("folder-name") : "123Scan2") + @"\Staging Flash Drive Files"))
                    Directory.CreateDirectory(MyDocsFolder + @"\Documents\" + (VendorInfo.IsOEM ? VendorInfo.GetText("folder-name") : "123Scan2") + @"\Staging Flash Drive Files");

                _StagingPath = MyDocsFolder + @"\Documents\" + (VendorInfo.IsOEM ? VendorInfo.GetText("folder-name") : "123Scan2") + @"\Staging Flash Drive Files";
            }
            catch (Exception) { _StagingPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal); }

            try
            {
                if (!Directory.Exists(MyDocsFolder + @"\Documents\" + (VendorInfo.IsOEM ? VendorInfo.GetText("folder-name") : "123Scan2") + @"\Statistics Files"))
                    Directory.CreateDirectory(MyDocsFolder + @"\Documents\" + (VendorInfo.IsOEM ? VendorInfo.GetText("folder-name") : "123Scan2") + @"\Statistics Files");

                _StatisticsPath = MyDocsFolder + @"\Documents\" + (VendorInfo.IsOEM ? VendorInfo.GetText("folder-name") : "123Scan2") + @"\Statistics Files";
            }
            catch (Exception) { _StatisticsPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal); }

            try
            {
                // Plug-in folder nested inside the application temp folder. Its fallback is a
                // random folder directly under the system temp path, created without a guard.
                if (!Directory.Exists(Path.GetTempPath() + @"\123Scan2\Plug-in"))
                    Directory.CreateDirectory(Path.GetTempPath() + @"\123Scan2\Plug-in");
                _AppPluginTempPath = Path.GetTempPath() + @"\123Scan2\Plug-in";
            }
            catch (Exception)
            {
                _AppPluginTempPath = Path.GetTempPath() + @"\" + Path.GetRandomFileName();
                Directory.CreateDirectory(_AppPluginTempPath);
            }

            // These three need no creation. The Updates path under the data folder is composed but
            // not created here.
            _SystemTempPath = Path.GetTempPath();
            _AppPath = System.Windows.Forms.Application.StartupPath;
            _ApplicationUpdates = _AppDataPath + @"\Updates";

            try
            {
                // Depends on _AppDataPath having been set first. On failure, specifications use
                // the system temp path.
                if (!Directory.Exists(_AppDataPath + @"\Specifications"))
                    Directory.CreateDirectory(_AppDataPath + @"\Specifications");

                _ResourceFilePath = _AppDataPath + @"\Specifications";
            }
            catch (Exception) { _ResourceFilePath = Path.GetTempPath(); }

            try
            {
                // The activity, supported-scanner list, image and data view report folders all
                // fall back to _ReportPath, which may itself already be the Personal folder.
                if (!Directory.Exists(MyDocsFolder + @"\Documents\" + (VendorInfo.IsOEM ? VendorInfo.GetText("folder-name") : "123Scan2") + @"\Activity Report Database"))
                    Directory.CreateDirectory(MyDocsFolder + @"\Documents\" + (VendorInfo.IsOEM ? VendorInfo.GetText("folder-name") : "123Scan2") + @"\Activity Report Database");

                _ActivityReportPath = MyDocsFolder + @"\Documents\" + (VendorInfo.IsOEM ? VendorInfo.GetText("folder-name") : "123Scan2") + @"\Activity Report Database";
            }
            catch (Exception) { _ActivityReportPath = _ReportPath; }

            try
            {
                if (!Directory.Exists(MyDocsFolder + @"\Documents\" + (VendorInfo.IsOEM ? VendorInfo.GetText("folder-name") : "123Scan2") + @"\Supported Scanners and Plug-ins"))
                    Directory.CreateDirectory(MyDocsFolder + @"\Documents\" + (VendorInfo.IsOEM ? VendorInfo.GetText("folder-name") : "123Scan2") + @"\Supported Scanners and Plug-ins");

                _ScannerPluginListPath = MyDocsFolder + @"\Documents\" + (VendorInfo.IsOEM ? VendorInfo.GetText("folder-name") : "123Scan2") + @"\Supported Scanners and Plug-ins";
            }
            catch (Exception) { _ScannerPluginListPath = _ReportPath; }

            try
            {
                if (!Directory.Exists(MyDocsFolder + @"\Documents\" + (VendorInfo.IsOEM ? VendorInfo.GetText("folder-name") : "123Scan2") + @"\Images"))
                    Directory.CreateDirectory(MyDocsFolder + @"\Documents\" + (VendorInfo.IsOEM ? VendorInfo.GetText("folder-name") : "123Scan2") + @"\Images");
                _DataViewImagePath = MyDocsFolder + @"\Documents\" + (VendorInfo.IsOEM ? VendorInfo.GetText("folder-name") : "123Scan2") + @"\Images";
            }
            catch (Exception) { _DataViewImagePath = _ReportPath; }

            try
            {
                if (!Directory.Exists(MyDocsFolder + @"\Documents\" + (VendorInfo.IsOEM ? VendorInfo.GetText("folder-name") : "123Scan2") + @"\Data View Reports"))
                    Directory.CreateDirectory(MyDocsFolder + @"\Documents\" + (VendorInfo.IsOEM ? VendorInfo.GetText("folder-name") : "123Scan2") + @"\Data View Reports");
                _DataViewReportPath = MyDocsFolder + @"\Documents\" + (VendorInfo.IsOEM ? VendorInfo.GetText("folder-name") : "123Scan2") + @"\Data View Reports";
            }
            catch (Exception) { _DataViewReportPath = _ReportPath; }
        }

        /// <summary>
        /// Empties the application temp folder by deleting each file and subfolder separately. A
        /// failure on one item is ignored so the rest are still removed. The GetFiles and
        /// GetDirectories calls are outside the try, so a missing temp folder throws. When
        /// _AppTempPath is the 123Scan2 folder, the Plug-in folder inside it is deleted too, and
        /// nothing here recreates it.
        /// </summary>
        public static void CleanTempDirectory()
        {
            foreach (String file in Directory.GetFiles(singleton._AppTempPath))
            {
                try { File.Delete(file); }
                catch { }
            }

            foreach (String folder in Directory.GetDirectories(singleton._AppTempPath))
            {
                try { Directory.Delete(folder, true); }
                catch { }
            }
        }
    }
    /// <summary>
    /// Carries a file name, its file type and an IO result. The field defaults are overwritten by
    /// the one constructor.
    /// </summary>
    public class FileClickedEventArgs : EventArgs
    {
        private GlobalEnumerations.IOReturnCodes _IOCode = GlobalEnumerations.IOReturnCodes.FileNotFound;
        private String _Filename = "";
        private GlobalEnumerations.FileTypes _Type = GlobalEnumerations.FileTypes.Plugin;

        public FileClickedEventArgs(String Filename, GlobalEnumerations.FileTypes Type, GlobalEnumerations.IOReturnCodes IOCode)
        {
            _IOCode = IOCode;
            _Filename = Filename;
            _Type = Type;
        }

        public GlobalEnumerations.IOReturnCodes IOCode
        {
            get { return _IOCode; }
        }
        public String Filename
        {
            get { return _Filename; }
        }
        public GlobalEnumerations.FileTypes Type
        {
            get { return _Type; }
        }
    }
    /// <summary>
    /// Carries one download state value, fixed at construction.
    /// </summary>
    public class WebDownloadStatusEventArgs : EventArgs
    {
        private GlobalEnumerations.WebDownloadStates _State;

        public WebDownloadStatusEventArgs(GlobalEnumerations.WebDownloadStates State)
        {
            _State = State;
        }

        public GlobalEnumerations.WebDownloadStates State
        {
            get{ return _State;}
        }
    }
    /// <summary>
    /// Reports an install state together with the kind of update it concerns and whether a restart
    /// is needed. All values are set once in the constructor.
    /// </summary>
    public class InstallUpdateEventArgs : EventArgs
    {
        private GlobalEnumerations.InstallStates _State;

        public InstallUpdateEventArgs(GlobalEnumerations.InstallStates State, GlobalEnumerations.WebUpdateFileTypes InstallType, bool RestartRequired)
        {
            _State = State;
            this.InstallType = InstallType;
            this.RestartRequired = RestartRequired;
        }
        public GlobalEnumerations.WebUpdateFileTypes InstallType { get; private set; }
        public bool RestartRequired { get; private set; }

        public GlobalEnumerations.InstallStates State
        {
            get { return _State; }
        }
    }
    /// <summary>
    /// Progress for one item in an install list: the overall percent, the item's index, its name
    /// and its IO status. PercentComplete is stored without range checks.
    /// </summary>
    public class InstallUpdatesProgressEventArgs : EventArgs
    {
        public int PercentComplete { get; private set; }
        public int FileItemIndex { get; private set; }
        public String Name { get; private set; }
        public GlobalEnumerations.IOReturnCodes Status { get; private set; }
        public InstallUpdatesProgressEventArgs(int PercentComplete, int FileItemIndex, String Name, GlobalEnumerations.IOReturnCodes Status)
        {
            this.PercentComplete = PercentComplete;
            this.FileItemIndex = FileItemIndex;
            this.Name = Name;
            this.Status = Status;
        }
    }
    /// <summary>
    /// Download progress snapshot. Values are stored as given, so the percent is not recomputed
    /// from DownloadedSize and TotalSize.
    /// </summary>
    public class WebDownloadProgressEventArgs : EventArgs
    {
        public int PercentComplete { get; private set; }
        public int FileItemIndex { get; private set; }
        public double SecondsRemaining { get; private set; }
        public long TotalSize { get; private set; }
        public long DownloadedSize { get; private set; }

        public WebDownloadProgressEventArgs(int PercentComplete, int FileItemIndex, double SecondsRemaining, long DownloadedSize, long TotalSize)
        {
            this.PercentComplete = PercentComplete;
            this.FileItemIndex = FileItemIndex;
            this.SecondsRemaining = SecondsRemaining;
            this.DownloadedSize = DownloadedSize;
            this.TotalSize = TotalSize;
        }
    }
    public class WebUpdateCompleteEventArgs : EventArgs
    {
        private GlobalEnumerations.WebUpdateCompleteReturnCodes _Status;

        public WebUpdateCompleteEventArgs(GlobalEnumerations.WebUpdateCompleteReturnCodes Status)
        {
            _Status = Status;
        }
        public GlobalEnumerations.WebUpdateCompleteReturnCodes Status
        {
            get { return _Status; }
        }
    }
    /// <summary>
    /// Result of an update check. Lists are stored by reference, not copied. The status-only
    /// constructor leaves all four lists empty, and the constructor without language packs leaves
    /// LanguagePacks empty. Passing null replaces an empty default with null.
    /// </summary>
    public class CheckForUpdatesCompleteEventArgs : EventArgs
    {
        private GlobalEnumerations.CheckForUpdatesReturnCodes _Status;
        private List<ApplicationUpdate> _ApplicationUpdates = new List<ApplicationUpdate>();
        private List<ScannerPlugInVersion> _NewPlugins = new List<ScannerPlugInVersion>();
        private List<ScannerPlugInVersion> _PluginUpdates = new List<ScannerPlugInVersion>();
        private List<ApplicationUpdate> _LanguagePacks = new List<ApplicationUpdate>();

        public CheckForUpdatesCompleteEventArgs(List<ApplicationUpdate> ApplicationUpdates, List<ScannerPlugInVersion> NewPlugins, List<ScannerPlugInVersion> PluginUpdates, GlobalEnumerations.CheckForUpdatesReturnCodes Status)
        {
            _ApplicationUpdates = ApplicationUpdates;
            _NewPlugins = NewPlugins;
            _PluginUpdates = PluginUpdates;
            _Status = Status;
        }
        public CheckForUpdatesCompleteEventArgs(GlobalEnumerations.CheckForUpdatesReturnCodes Status)
        {
            _Status = Status;
        }
        public CheckForUpdatesCompleteEventArgs(List<ApplicationUpdate> ApplicationUpdates, List<ScannerPlugInVersion> NewPlugins, List<ScannerPlugInVersion> PluginUpdates, List<ApplicationUpdate> LanguagePacks, GlobalEnumerations.CheckForUpdatesReturnCodes Status)
        {

            _LanguagePacks = LanguagePacks;
            _ApplicationUpdates = ApplicationUpdates;
            _NewPlugins = NewPlugins;
            _PluginUpdates = PluginUpdates;
            _Status = Status;
        }
        public List<ApplicationUpdate> ApplicationUpdates
        {
            get { return _ApplicationUpdates; }
        }
        public List<ScannerPlugInVersion> NewPlugins
        {
            get { return _NewPlugins; }
        }
        public List<ScannerPlugInVersion> PluginUpdates
        {
            get { return _PluginUpdates; }
        }
        public List<ApplicationUpdate> LanguagePacks
        {
            get { return _LanguagePacks; }
        }
        /// <summary>
        /// True as soon as any application update has RebootRequired; plugins and language packs
        /// are not checked. A null application list makes the foreach throw.
        /// </summary>
        public bool RestartRequired 
        {
            get 
            {
                foreach (ApplicationUpdate eAppUpdate in _ApplicationUpdates)
                { 
                    if (eAppUpdate.RebootRequired)return true;
                }
                return false; 
            }
        }

        public GlobalEnumerations.CheckForUpdatesReturnCodes Status
        {
                get { return _Status; }
        }
    }
    /// <summary>
    /// Mutable progress state for one web update run: a stage, a clamped stage percent and
    /// downloaded file names per type. The same instance is raised repeatedly, so a handler that
    /// keeps it sees later changes.
    /// </summary>
    public class WebUpdateEventArgs : EventArgs
    {
        private GlobalEnumerations.WebUpdateStages _Stage;
        private int _TotalProgress;
        private int _StageProgress;
        /// <summary>
        /// The constructor seeds an empty list for each of the four file types, so indexing by
        /// those keys never throws.
        /// </summary>
        private Dictionary<GlobalEnumerations.WebUpdateFileTypes, List<String>> _DownloadedFiles = new Dictionary<GlobalEnumerations.WebUpdateFileTypes, List<string>>();

        public WebUpdateEventArgs() 
        {
            _Stage = GlobalEnumerations.WebUpdateStages.NotStarted;
            _DownloadedFiles.Add(GlobalEnumerations.WebUpdateFileTypes.Application, new List<string>());
            _DownloadedFiles.Add(GlobalEnumerations.WebUpdateFileTypes.LanguagePack, new List<string>());
            _DownloadedFiles.Add(GlobalEnumerations.WebUpdateFileTypes.NewPlugin, new List<string>());
            _DownloadedFiles.Add(GlobalEnumerations.WebUpdateFileTypes.UpdatedPlugin, new List<string>());
            _TotalProgress = 0;
            _StageProgress = 0;
        }


        /// <summary>
        /// Sets the stage and clamps the stage percent into 0..100; for example, 150 becomes 100
        /// and -5 becomes 0. Nothing checks that stages move forward.
        /// </summary>
        public void UpdateProgress(GlobalEnumerations.WebUpdateStages Stage, int StageProgress)
        {
            _Stage = Stage;

            if (StageProgress < 0)
                _StageProgress = 0;
            else if (StageProgress > 100)
                _StageProgress = 100;
            else
                _StageProgress = StageProgress;
        }


        #region Properties

               public GlobalEnumerations.WebUpdateStages Stage 
        {
            get { return _Stage; }
        }

        public int StageProgress
        {
            get {  return _StageProgress; }
        }

        /// <summary>
        /// Maps the stage percent onto that stage's slice of a 0..100 overall scale, and caches the
        /// result in _TotalProgress on each read.
        /// </summary>
        public int TotalProgress
        {
            get
            {
                switch (_Stage)
                {
                    case GlobalEnumerations.WebUpdateStages.NotStarted:
                        _TotalProgress = 0;
                        break;
                    case GlobalEnumerations.WebUpdateStages.Connecting:
                        // Connecting spans 0..5. Integer division by 20 means 0..19 give 0 and 100
                        // gives 5.
                        _TotalProgress = _StageProgress / 20;
                        break;
                    case GlobalEnumerations.WebUpdateStages.PreCheck:
                        _TotalProgress =  5 + (_StageProgress / 20);
                        break;
                    case GlobalEnumerations.WebUpdateStages.Determining:
                        // Determining and PreTransfer each span ten points; for example,
                        // Determining at 45 gives 10 + 4 = 14.
                        _TotalProgress = 10 +( _StageProgress / 10);
                        break;
                    case GlobalEnumerations.WebUpdateStages.PreTransfer:
                        _TotalProgress = 20 + (_StageProgress / 10);
                        break;
                    case GlobalEnumerations.WebUpdateStages.DonwloadingApp:
                        _TotalProgress = 30 + (_StageProgress / 20);
                        break;
                    case GlobalEnumerations.WebUpdateStages.DonwloadingPlugins:
                        // Plugins span the 40 points from 35 to 75. The stage percent is divided
                        // by 2.5 and truncated, so 50 gives 35 + 20 = 55 and 99 gives 35 + 39 =
                        // 74.
                        _TotalProgress = 35 + (int) ((double)_StageProgress / (100.0 / 40.0));
                        break;
                    case GlobalEnumerations.WebUpdateStages.DonwloadingLP:
                        // Language packs span 75..95; for example, 60 gives 75 + 12 = 87.
                        _TotalProgress = 75 + (_StageProgress / 5);
                        break;
                    case GlobalEnumerations.WebUpdateStages.Applying:
                        _TotalProgress = 95 + (_StageProgress / 20);
                        break;
                    // Finished leaves the cached value untouched. It returns whatever the last
                    // read produced, or 0 if TotalProgress was never read.
                    case GlobalEnumerations.WebUpdateStages.Finished:
                        break;
                    default:
                        _TotalProgress = 0;
                        break;
                }
                return _TotalProgress;
            }
        }
        
        /// <summary>
        /// Returns the live dictionary, so callers add names directly to its lists.
        /// </summary>
        public Dictionary<GlobalEnumerations.WebUpdateFileTypes, List<String>> DonwloadedFiles
        {
            get { return _DownloadedFiles; }
        }
        #endregion
    }

    /// <summary>
    /// Shared driver for a web update run. StartWebDownload reports through NGEvents, and
    /// StopWebDownload sets the flag it checks.
    /// </summary>
    internal class WebDownloadInterface
    {
        static WebDownloadInterface _instance;

        /// <summary>
        /// Creates the instance on first call with a plain null check.
        /// </summary>
        public static WebDownloadInterface GetManager()
        {
            if (_instance == null)
                _instance = new WebDownloadInterface();
            return _instance;
        }

        /// <summary>
        /// Starts true, so the flag reads as cancelled until a run begins.
        /// </summary>
        private Boolean _IsCanceled = true;

        /// <summary>
        /// Private constructor
        /// </summary>
        private WebDownloadInterface()
        {

        }

        /// <summary>
        /// triggers a Web update sequence
        /// </summary>
        public void StartWebDownload()
        {
            // Clearing the flag marks a run as active. The new args object starts at NotStarted
            // with empty file lists.
            _IsCanceled = false;
            WebUpdateEventArgs Args = new WebUpdateEventArgs();
            NGEvents EventMonitor = NGEvents.GetManager();

            // Reported as Connecting at 0, so handlers see TotalProgress 0 in the first event.
            Args.UpdateProgress(GlobalEnumerations.WebUpdateStages.Connecting, 0);

            EventMonitor.WebUpdateEventRaiser(Args);

            // These three stage changes are not raised as events; only the completion below
            // follows. Handlers received this same Args object, so one that kept it now reads
            // stage Finished.
            Args.UpdateProgress(GlobalEnumerations.WebUpdateStages.Connecting, 100);
            Args.UpdateProgress(GlobalEnumerations.WebUpdateStages.PreCheck, 0);
            Args.UpdateProgress(GlobalEnumerations.WebUpdateStages.Finished, 0);

            // Completion is reported with the NetworkUnreachable code.
            NGEvents.GetManager().WebUpdateCompleteEventRaiser(new WebUpdateCompleteEventArgs(GlobalEnumerations.WebUpdateCompleteReturnCodes.NetworkUnreachable));

            // Setting the flag here leaves the run marked as cancelled, and the next
            // StartWebDownload begins by clearing it again.
            _IsCanceled = true;

            // A cancelled sequence goes no further, so no second completion follows the one above.
            if (_IsCanceled)
                return;

            Args.UpdateProgress(GlobalEnumerations.WebUpdateStages.PreCheck, 100);
            Args.UpdateProgress(GlobalEnumerations.WebUpdateStages.Determining, 0);

            Thread.Sleep(1000);
            EventMonitor.WebUpdateEventRaiser(Args);
            Thread.Sleep(1000);
            EventMonitor.WebUpdateEventRaiser(Args);
            Thread.Sleep(1000);
            EventMonitor.WebUpdateEventRaiser(Args);
            Thread.Sleep(1000);
            EventMonitor.WebUpdateEventRaiser(Args);
            Thread.Sleep(1000);
            EventMonitor.WebUpdateEventRaiser(Args);
            Thread.Sleep(1000);
            EventMonitor.WebUpdateEventRaiser(Args);
            Thread.Sleep(1000);

            for (int i = 0; i < 100; i++)
            {
                EventMonitor.WebUpdateEventRaiser(Args);
                Thread.Sleep(100);
            }

            EventMonitor.WebUpdateEventRaiser(Args);
            Thread.Sleep(1000);


            Args.DonwloadedFiles[GlobalEnumerations.WebUpdateFileTypes.UpdatedPlugin].Add("Up Plugin 1");
            Args.DonwloadedFiles[GlobalEnumerations.WebUpdateFileTypes.UpdatedPlugin].Add("Up Plugin 2");
            Args.DonwloadedFiles[GlobalEnumerations.WebUpdateFileTypes.UpdatedPlugin].Add("Up Plugin 3");
            Args.DonwloadedFiles[GlobalEnumerations.WebUpdateFileTypes.UpdatedPlugin].Add("Up Plugin 4");

            Args.DonwloadedFiles[GlobalEnumerations.WebUpdateFileTypes.NewPlugin].Add("New Plugin 1");
            Args.DonwloadedFiles[GlobalEnumerations.WebUpdateFileTypes.NewPlugin].Add("New Plugin 2");
            Args.DonwloadedFiles[GlobalEnumerations.WebUpdateFileTypes.NewPlugin].Add("New Plugin 3");
            Args.DonwloadedFiles[GlobalEnumerations.WebUpdateFileTypes.NewPlugin].Add("New Plugin 4");

            Args.DonwloadedFiles[GlobalEnumerations.WebUpdateFileTypes.LanguagePack].Add("Language Pack For English Version 1");
            Args.DonwloadedFiles[GlobalEnumerations.WebUpdateFileTypes.LanguagePack].Add("Language Pack For English Version 2");
            Args.DonwloadedFiles[GlobalEnumerations.WebUpdateFileTypes.LanguagePack].Add("Language Pack For English Version 3");
            Args.DonwloadedFiles[GlobalEnumerations.WebUpdateFileTypes.LanguagePack].Add("Language Pack For English Version 4");

            Args.DonwloadedFiles[GlobalEnumerations.WebUpdateFileTypes.Application].Add("App Update 1");
            Args.DonwloadedFiles[GlobalEnumerations.WebUpdateFileTypes.Application].Add("App Update 2");
            Args.DonwloadedFiles[GlobalEnumerations.WebUpdateFileTypes.Application].Add("App Update 3");
            Args.DonwloadedFiles[GlobalEnumerations.WebUpdateFileTypes.Application].Add("App Update 4");
            
            EventMonitor.WebUpdateEventRaiser(Args);
            Thread.Sleep(1000);

            NGEvents.GetManager().WebUpdateCompleteEventRaiser(new WebUpdateCompleteEventArgs(GlobalEnumerations.WebUpdateCompleteReturnCodes.RestartRequested));
        }

        /// <summary>
        /// Stop a Web upate sequence
        /// </summary>
        public void StopWebDownload()
        {
            // StartWebDownload reads the flag and goes no further once it is set.
            _IsCanceled = true;
        }
    }
}
