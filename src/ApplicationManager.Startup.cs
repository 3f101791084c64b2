/*
 * Provides the startup and general services of the application-manager singleton. Init points the
 * codecs and the rule library at their data files, then checks the installed scanner driver
 * against the configured version window, using either file versions or a registry value. Based on
 * the result it may show a dialog and raise ForceExitEvent; after that it creates the scanner
 * communication, statistics and SMS managers, fills the beeper/LED code tables, subscribes to
 * scanner discovery and starts a background memory-manager thread. The web service manager
 * callbacks turn download stages into application-wide events, and the manifest callback wakes a
 * thread waiting on appUpdateManifest. The image helpers choose an encoder by file extension and
 * turn exceptions into IOReturnCodes, and command-line files are routed by extension into
 * FileClicked events.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media.Imaging;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.ComponentModel;
using System.Threading;
using System.ServiceProcess;
using System.Collections.ObjectModel;

using NGVendor;
using NGWebServiceManager;
using NGSolutionGlobals;
using NGPluginManager;
using NGReporter;
using System.Net;
using System.Xml;
using System.Security.Principal;
using NGScannerCommunication;
using Microsoft.Win32;
using NGSynapseCodec;
using NGSFDManager;
using NGADFMachine;
using NGSMSPackage;
using NGDLParsingCodec;
using NGStatistics;
using NGEmailClient;
using System.Diagnostics;


namespace DorriLia
{
    public partial class ApplicationManager : IScannerDataProvider
    {
        /// <summary>
        /// Raised only by forceExit, after CleanUp, when Init decides the application cannot go on;
        /// the exit itself is left to the subscribers, and Init keeps running its remaining steps
        /// after raising it.
        /// </summary>
        public event EventHandler ForceExitEvent;

        /// <summary>
        /// Field initializers run before the constructor body, so _AppResource and pluginManager
        /// already exist when the constructor calls Resources.InitializePreferences.
        /// </summary>
        ApplicationResource _AppResource = ApplicationResource.GetManager();
        /// <summary>
        /// The plug-in manager is given the installed plug-in folder, a temporary folder under the
        /// application path and the log folder; the constructor hands it to the preference loading.
        /// </summary>
        NGPluginManager.PluginManager pluginManager = NGPluginManager.PluginManager.GetPluginManager(Paths.ApplicationData + "\\Plug-ins",
                                                            Paths.App + "\\Temp\\Plug-in", Paths.ApplicationData + "\\Logs");

        private ObservableCollection<ScannerEx> statsViewScanner = new ObservableCollection<ScannerEx>();

        NGClipBoard ngClipBoard = new NGClipBoard();

        public BarcodeReport BarcodeReportObj = new BarcodeReport();
        SummaryReport SummaryReportObj = new SummaryReport();
        SMSReport SMSReportObj = new SMSReport();
        StagingReport StagingReportObj = new StagingReport();
        StagingScannerListReport StagingScannerListReportObj = new StagingScannerListReport();
        /// <summary>
        /// The constructor flag selects the list kind: true for the online scanner list, false for
        /// the offline one.
        /// </summary>
        private StagingOnlineScannerListReport StagingOnlineScannerListReportObj = new StagingOnlineScannerListReport(true);
        private StagingOnlineScannerListReport StagingOfflineScannerListReportObj = new StagingOnlineScannerListReport(false);
        DataViewReport DataViewReportObj = new DataViewReport();
        SingleBarcodeReport SingleBarcodeReportObj = new SingleBarcodeReport();
        /// <summary>
        /// Each pairing, communication, defaults and reboot barcode has its own SingleBarcodeReport
        /// instance rather than sharing SingleBarcodeReportObj, so the state of each report is kept
        /// apart.
        /// </summary>
        SingleBarcodeReport PairingHostBarcodeReportObj = new SingleBarcodeReport();
        SingleBarcodeReport PairingCradleBarcodeReportObj = new SingleBarcodeReport();
        SingleBarcodeReport PairingSPPMasterBarcodeReportObj = new SingleBarcodeReport();
        SingleBarcodeReport PairingSPPSlaveBarcodeReportObj = new SingleBarcodeReport();
        SingleBarcodeReport PairingHIDPSlaveBarcodeReportObj = new SingleBarcodeReport();
        SingleBarcodeReport USBCommBarcodeReportObj = new SingleBarcodeReport();
        SingleBarcodeReport SPCIBarcodeReportObj = new SingleBarcodeReport();
        SingleBarcodeReport DefaultsBarcodeReportObj = new SingleBarcodeReport();
        SingleBarcodeReport RebootScannerBarcodeReportObj = new SingleBarcodeReport();

        DLParsingReport DLParsingReportObj = new DLParsingReport();
        BiOpticReport BiOpticReportObj = new BiOpticReport();
        StatisticsReport StatisticsReportObj = new StatisticsReport();

        /// <summary>
        /// The codec reads its buffer layout from the metadata XML under the resource path when the
        /// manager is constructed.
        /// </summary>
        SynapseCodec synapseCodec = new SynapseCodec(Paths.ResourceFilePath + "\\Synapse\\SynapseBufferMeta.xml");

        //Singleton
        private ApplicationManager()
        {
            // The constructor is private, so instances come only through GetManager; loading
            // preferences here means they are ready before Init runs.
            Resources.InitializePreferences(pluginManager);
        }

        /// <summary>
        /// Creates the instance on the first call and returns that same instance on every later
        /// call; there is no lock around the null check.
        /// </summary>
        public static ApplicationManager GetManager()
        {
            if (_AppManager == null)
            {
                _AppManager = new ApplicationManager();
            }
            return _AppManager;
        }

        public ApplicationResource Resources
        {
            get
            {
                return _AppResource;
            }
        }

        object lockObject = new object();
        object lockObject2 = new object();

        public bool RestartOnApplicationExit
        {
            get
            {
                return _RestartOnApplicationExit;
            }
            set
            {
                _RestartOnApplicationExit = value;
            }
        }

        StagingReportInfo sInfo = new StagingReportInfo();
        BarcodeTypes SingleBarcodeReportType = BarcodeTypes.LABEL_TYPE_UNKNOWN;

        int SavedMilSizeIndex = -1;
        int plugInMaxBarcodesPerPage = 6;

        object syncObj = new object();

        WebUpdates webUpdates = new WebUpdates();
        WebUpdates allPlugins = new WebUpdates();

           //-----------------------------Application Updates Expt---------

          string appUpdateManifestDownloadURL ="";
          /// <summary>
          /// The manifest object is also the monitor for the update download: the manifest callback
          /// locks it and calls PulseAll on it to wake whatever thread is waiting for the download
          /// result.
          /// </summary>
          NGAppUpdateManifest appUpdateManifest =new NGAppUpdateManifest();

        /// <summary>
        /// Holds the error and cancel flags that the manifest callback sets before it pulses, so
        /// the woken thread can tell how the download ended.
        /// </summary>
        AppUpdateStateMachine state = new AppUpdateStateMachine();

        private void webServiceManager_PluginListByModelandFirmwareVersionAvailableEvent(object sender, PluginsListAvailableEventArgs a)
        {


        }

        /// <summary>
        /// Turns each download stage into a WebDownloadStates event for the UI. The three end
        /// stages (fail, completed, cancelled) also call resetFileDownLoadState after the event is
        /// raised, and STAGE_START only reports DOWNLOADING. Any other stage value matches no case
        /// and is ignored.
        /// </summary>
        private void webServiceManager_DownLoadListEvent(object sender, DownLoadListEventArgs a)
        {
            switch ((NGWebServiceManager.DownloadStage)a.downloadListStatus)
            {
                case NGWebServiceManager.DownloadStage.STAGE_START:
                    {
                        NGEvents.GetManager().WebDownloadEventRaiser(new WebDownloadStatusEventArgs(GlobalEnumerations.WebDownloadStates.DOWNLOADING));
                    }
                    break;
                case NGWebServiceManager.DownloadStage.STAGE_FAIL:
                    {
                      NGEvents.GetManager().WebDownloadEventRaiser(new WebDownloadStatusEventArgs(GlobalEnumerations.WebDownloadStates.DOWNLOAD_FAILED));
                      resetFileDownLoadState();
                      break;
                    }
                case NGWebServiceManager.DownloadStage.STAGE_COMPLETED:
                    {
                        NGEvents.GetManager().WebDownloadEventRaiser(new WebDownloadStatusEventArgs(GlobalEnumerations.WebDownloadStates.DOWNLOAD_COMPLETE));
                        resetFileDownLoadState();
                        break;
                    }
                case NGWebServiceManager.DownloadStage.STAGE_CANCELLED:
                    {
                        NGEvents.GetManager().WebDownloadEventRaiser(new WebDownloadStatusEventArgs(GlobalEnumerations.WebDownloadStates.DOWNLOAD_CANCELLED));
                        resetFileDownLoadState();
                        break;
                    }
            }
        }

        /// <summary>
        /// Runs on the web service manager's side. The lock is required because Monitor.PulseAll
        /// throws SynchronizationLockException unless the caller owns the monitor. A successful
        /// completion sets no flag, so success is signalled by neither WebDownloadError nor
        /// WebDownloadCancelled being set. STAGE_START and other stages do not pulse at all.
        /// </summary>
        private void webServiceManager_AppUpdateManifestDownLoadEvent(object sender, DownLoadListEventArgs a)
        {
            //BkGnd thread waits acc to the Download status from the WSM. End of operation: COMPLETE/FAIL/CANCEL. else it keeps waiting.
            lock (appUpdateManifest)
            {
                switch ((NGWebServiceManager.DownloadStage)a.downloadListStatus)
                {
                    case NGWebServiceManager.DownloadStage.STAGE_FAIL:
                        {
                            // The flag is written before PulseAll and inside the same lock, so the
                            // woken thread sees it once it takes the lock back.
                            state.WebDownloadError = true;
                            Monitor.PulseAll(appUpdateManifest);
                            break;
                        }
                    case NGWebServiceManager.DownloadStage.STAGE_COMPLETED:
                        {
                            Monitor.PulseAll(appUpdateManifest);
                            break;
                        }
                    case NGWebServiceManager.DownloadStage.STAGE_CANCELLED:
                        {
                            state.WebDownloadCancelled = true;
                            Monitor.PulseAll(appUpdateManifest);
                            break;
                        }
                }
            }
        }
        private void webServiceManager_DownloadListProgressEvent(object sender, DownloadListProgressEventArgs a)
        {
            
                // Progress figures are passed through to the UI event unchanged; nothing is
                // computed here.
                NGEvents.GetManager().WebDownloadProgessEventRaiser(new WebDownloadProgressEventArgs(a.downloadListProgressprogressCount,a.downloadListProgressWebItemNumber,
                    a.EstimatedTimeLeft,a.DownloadCompleted,a.PackageSize));
            
        }
        private void webServiceManager_LanguageListAvailableEvent(object sender, LanguageListAvailableEventArgs a)
        {
        }

        private void webServiceManager_ErrorEvent(object sender, NGWebServiceManager.ErrorEventArgs a)
        {
                 // Any web service error is shown to the UI as DOWNLOAD_FAILED; unlike STAGE_FAIL,
                 // the download state is not reset here.
                 NGEvents.GetManager().WebDownloadEventRaiser(new WebDownloadStatusEventArgs(GlobalEnumerations.WebDownloadStates.DOWNLOAD_FAILED));
              }

        /// <summary>
        /// Hashes the whole file with MD5 and builds lowercase hex; "x2" pads each byte to two
        /// digits (byte 0x0A becomes "0a"), so the result is always 32 characters, even for an
        /// empty file.
        /// </summary>
        private string GetFileMD5HashHEX(FileInfo file)
        {
            string hashHex = string.Empty;
            using (FileStream fs = file.OpenRead())
            {
                byte[] hash = MD5.Create().ComputeHash(fs);
                for (int i = 0; i < hash.Length; i++)
                {
                    hashHex += hash[i].ToString("x2");
                }
            }
            return hashHex;
        }

        /// <summary>
        /// Adds up the declared Size of each plug-in rather than measuring files; an empty list
        /// gives 0.
        /// </summary>
        private long GetTotalPlugInsSize(List<ScannerPlugInVersion> plugInList)
        {
            long totalSize = 0;
            foreach (ScannerPlugInVersion plugIn in plugInList)
            {
                totalSize += plugIn.Size;
            }
            return totalSize;
        }

        /// <summary>
        /// Adds up SizeInBytes over the updates; an empty list gives 0.
        /// </summary>
        private long GetTotalAppUpdatesSize(List<ApplicationUpdate> appUpdatesList)
        {
            long totalSize = 0;
            foreach (ApplicationUpdate appUpdate in appUpdatesList)
            {
                totalSize += appUpdate.SizeInBytes;
            }
            return totalSize;
        }



        /// <summary>
        /// The order here matters: the specification paths are set before any codec or rule use,
        /// the driver check comes before any scanner manager is created, and rsmControl is created
        /// before the statistics manager that is given it.
        /// </summary>
        public void Init()
        {
            bool IsOEM = VendorInfo.IsOEM;

            SetLocaleDictionary();

            // The barcode parameter data, the ADF rule library, the ADF codec definition and the
            // DLP codec definition are all read from the application data folder.
            ParamBarcodes.DataFilePath = Paths.ApplicationData + "\\Specifications\\Barcodes";
            ADFRuleMachine.Instance.ADFLibraryPath = Paths.ApplicationData + "\\ADF Library\\ADF_RULE_LIBRARY.ADFLIB";
            ADFRuleMachine.Instance.ADFCodecDefPath = Paths.ApplicationData + "\\Specifications\\ADF\\ADF_CODEC_DEF_1_0.xml";
            DLParsingCodec.Init(Paths.ApplicationData + "\\Specifications\\DLP\\DLP_CODEC_DEF_1_0.xml");

            DialogResult dr;
            // GOOD matches no case, so a compatible driver continues with no dialog.
            switch(checkDriverVersions())
            {
                case GlobalEnumerations.DriverStates.OLDER:
                    // With an outdated driver, Cancel exits, No continues with the outdated
                    // driver, and Yes tries to open the download page and then exits.
                    dr=MessageBox.Show("The CoreScanner drivers detected on your PC is outdated and is not recommended for use with this version of 123Scan2.\nThough some functionality within 123Scan2 may operate, it is recommended that the latest drivers be installed to enable full 123Scan2 functionality.\nClick Yes to open the CoreScanner driver download page to download the latest driver and install. Click No to continue or Cancel to Exit.",
                                    "Drivers Outdated", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);
                    if (dr == DialogResult.Cancel)
                    {
                        CleanUp(); forceExit();
                    }
                    else if (dr == DialogResult.Yes)
                    {
                        try
                        {                            
                            // The download address comes from the driver settings; the built-in
                            // address is used only when that setting is empty.
                            string url = Resources.GetSettingNode("/appconfig/driver/URL");

                            if
                         (!string.IsNullOrEmpty(url))
                            {
                                System.Diagnostics.Process.Start(url);
                            }
                            else
                            {
                                System.Diagnostics.Process.Start("www.scanner-drivers.example/windowssdk");
                            }
                        }
                        catch (System.ComponentModel.Win32Exception we)
                        {
                            // Only a Win32Exception with this exact error code is shown to the
                            // user; other Win32Exception cases end silently and fall through to
                            // the exit below.
                            if (we.ErrorCode == -2147467259) { MessageBox.Show(we.Message); }
                        }
                        catch (System.Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                        // Reached whether or not the page opened, so choosing Yes always ends the
                        // session.
                        CleanUp(); forceExit();
                    }
                    break;
                case GlobalEnumerations.DriverStates.NEWER:
                    // With a newer driver, OK continues and Cancel exits.
                    if (MessageBox.Show("The CoreScanner drivers detected on your PC is updated and is not recommended for use with this version of 123Scan2.\nThough some functionality within 123Scan2 may operate, it is recommended that the latest 123Scan2 be installed to enable full 123Scan2 functionality.\nClick OK to continue or Cancel to Exit.",
                                    "Drivers Outdated", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.Cancel)
                    {
                        CleanUp(); forceExit();
                    }
                    break;
                case GlobalEnumerations.DriverStates.NOT_INSTALLED:
                    // A missing driver always leads to CleanUp and forceExit after the message;
                    // the user is given no choice.
                    MessageBox.Show("Unable to find Scanner Drivers, 123Scan2 cannot be launched. Please reinstall 123Scan2 to fix the issue",
                                "Driver Not Found", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    CleanUp();forceExit();
                    break;
            }

            smsPackageManager = SMSPackageManager.GetManager(Paths.ApplicationData + "\\Specifications\\SMS\\SMSDataDef.xml");

            // The scanner control is given the singleton itself, which implements
            // IScannerDataProvider; it must exist before the statistics manager below, which takes
            // it as an argument.
            rsmControl = RSMControl.Instance(_AppManager);

            statisticsManager = StatisticsManager.GetManager(Paths.ApplicationData + "\\Specifications\\STAT\\STATDataDef.xml", rsmControl);
            sfdManager = SFDManager.GetManager();
            spciControl = NGScannerCommunication.SPCIControl.Instance();

            // Each enum member is stored as name to numeric value; the foreach casts every value
            // to int, which depends on the enum's underlying type being int.
            foreach (int value in Enum.GetValues(typeof(BeeperLEDCodeLS3578)))
            {
                BeeperLEDCodesLS3578.Add(Enum.GetName(typeof(BeeperLEDCodeLS3578), value), value);
            }

            foreach (int value in Enum.GetValues(typeof(BeeperLEDCodeLS4278)))
            {
                BeeperLEDCodesLS4278.Add(Enum.GetName(typeof(BeeperLEDCodeLS4278), value), value);
            }

            // Each scanner already attached starts in the Unknown state before the discovery
            // handler is attached; scanners found later arrive through rsmControl_ScannersFound.
            foreach (RSMScanner s in rsmControl.GetLocalScanners())
            {
                SetRSMScannerStateAsync(s, GlobalEnumerations.RSMScannerStates.Unknown);
            }

            rsmControl.SetCoreScannerAutoSwitching(true);

            // This is a fixed value set here, not the version found by checkDriverVersions.
            RSMDriverVersion = new Version("2.0.0.1");

            rsmControl.ScannersFound += new RSMScannerDiscoveryEventHandler(rsmControl_ScannersFound);

            // As a background thread it does not keep the process alive when the application's
            // foreground threads end.
            memoryManagerThread = new Thread(memoryManager);
            memoryManagerThread.IsBackground = true;
            memoryManagerThread.Start();
        }

        private void forceExit()
        {
            // With no subscriber nothing happens, and the caller simply carries on.
            if (ForceExitEvent != null)
            {
                ForceExitEvent(this, new EventArgs());
            }
        }

        /// <summary>
        /// Uses two modes. If the driver settings node is empty, the result is NOT_INSTALLED at
        /// once. If either the registry location or the value name setting is empty, the driver
        /// files' own version resources are compared against XML lists; otherwise a single registry
        /// string is compared against minimum and maximum versions. In both modes OLDER is checked
        /// before NEWER.
        /// </summary>
        GlobalEnumerations.DriverStates checkDriverVersions()
        {
            if(Resources.GetSettingXML("/appconfig/driver") == "")
            {
                return GlobalEnumerations.DriverStates.NOT_INSTALLED;
            }
            string registryKeyPath = "", registryValueName = "";

            // The first variable holds the registry key path and the second
            // the value name. Both go straight to Registry.GetValue and are not versions.
            registryKeyPath=Resources.GetSettingNode("/appconfig/driver/registry-location");
            registryValueName = Resources.GetSettingNode("/appconfig/driver/registry-key");

            if(registryKeyPath=="" || registryValueName=="")
            {
                try
                {
                    string fileLoc,minVersionNeeded,maxVersionNeeded;
                    FileVersionInfo currentDriverFileVersion;
                    XmlDocument xd = new XmlDocument();
                    
                    // %PROGRAMFILES% in the configured folder is replaced with the local Program
                    // Files path before file names are joined onto it.
                    fileLoc = Resources.GetSettingNode("/appconfig/driver/driver-folder");
                    fileLoc = fileLoc.Replace("%PROGRAMFILES%",Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles));
                    xd.LoadXml(Resources.GetSettingXML("/appconfig/driver"));

                    foreach(XmlNode xn in xd.SelectNodes("/driver/minimum-compatibility/file-versions/file"))
                    {
                        if(xn.Name=="file")
                        {
                            if(File.Exists(fileLoc + "\\" + xn.Attributes["name"].Value))
                            {
                                currentDriverFileVersion = FileVersionInfo.GetVersionInfo(fileLoc + "\\" + xn.Attributes["name"].Value);
                                minVersionNeeded = xn.InnerText;

                                // The installed version is rebuilt from the four numeric parts of
                                // the file's version resource, then compared with a Version parsed
                                // from the node text.
                                if (new Version(currentDriverFileVersion.FileMajorPart, currentDriverFileVersion.FileMinorPart, currentDriverFileVersion.FileBuildPart, currentDriverFileVersion.FilePrivatePart)
                                    < new Version(minVersionNeeded))
                                {
                                    return GlobalEnumerations.DriverStates.OLDER;
                                }
                            }
                            else
                            {
                                    return GlobalEnumerations.DriverStates.NOT_INSTALLED;
                            }
                        }
                    }

                    // Unlike the minimum list, a file missing here is skipped; only a file that
                    // exists and is above its maximum returns NEWER.
                    foreach(XmlNode xn in xd.SelectNodes("/driver/maximum-compatibility/file-versions/file"))
                    {
                        if(xn.Name == "file")
                        {
                            if(File.Exists(fileLoc + "\\" + xn.Attributes["name"].Value))
                            {
                                currentDriverFileVersion = FileVersionInfo.GetVersionInfo(fileLoc + "\\" + xn.Attributes["name"].Value);
                                maxVersionNeeded = xn.InnerText;

                                if (new Version(currentDriverFileVersion.FileMajorPart, currentDriverFileVersion.FileMinorPart, currentDriverFileVersion.FileBuildPart, currentDriverFileVersion.FilePrivatePart)
                                    > new Version(maxVersionNeeded))
                                {
                                    return GlobalEnumerations.DriverStates.NEWER;
                                }
                            }
                        }
                    }
                    // Reached only when every minimum file exists and is new enough and no maximum
                    // file is exceeded.
                    return GlobalEnumerations.DriverStates.GOOD;

                }
                catch(Exception)
                {
                    // Any failure in file mode counts as NOT_INSTALLED, for example node text that
                    // Version cannot parse or a file node without a name attribute.
                    return GlobalEnumerations.DriverStates.NOT_INSTALLED;
                }
            }
            else
            {
                Version currentDriverRegVersion, minVersionNeeded, maxVersionNeeded;
                if (Registry.GetValue(registryKeyPath, registryValueName, "0.0.0.0") == null)
                    return GlobalEnumerations.DriverStates.NOT_INSTALLED;
                
                // The value is cast to string, so it must be a string registry value in a form
                // Version can parse; this branch has no catch, so a failure here leaves
                // checkDriverVersions by exception.
                currentDriverRegVersion = new Version((string)Registry.GetValue(registryKeyPath,registryValueName,"0.0.0.0"));
                if (currentDriverRegVersion == new Version("0.0.0.0"))
                {
                    return GlobalEnumerations.DriverStates.NOT_INSTALLED;
                }
                // The minimum registry version setting must hold a parseable version, since an
                // empty or malformed string makes the Version constructor throw.
                minVersionNeeded = new Version(Resources.GetSettingNode("/appconfig/driver/minimum-compatibility/registry-version"));

                if(currentDriverRegVersion<minVersionNeeded)
                {
                    return GlobalEnumerations.DriverStates.OLDER;
                }

                string maxRegString = Resources.GetSettingNode("/appconfig/driver/maximum-compatibility/registry-version");
                if(maxRegString!="")
                {
                    maxVersionNeeded = new Version(maxRegString);
                    if(maxVersionNeeded>new Version("0.0.0.0"))
                    {
                        if(currentDriverRegVersion>maxVersionNeeded)
                        {
                            return GlobalEnumerations.DriverStates.NEWER;
                        }
                    }
                }
                return GlobalEnumerations.DriverStates.GOOD;
            }


            

        }

        /// <summary>
        /// Returns WRITE_SUCCESSFUL after a delete and INVALID_PATH when the file is not there.
        /// Exceptions become codes: access problems give ACCESS_DENIED, an IOException whose
        /// lowercase message mentions "used by another process" gives USED_BY_OTHER_PROGRAM, and
        /// anything else gives INVALID_PATH.
        /// </summary>
        public GlobalEnumerations.IOReturnCodes DeleteImageFile(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                else
                {
                    return GlobalEnumerations.IOReturnCodes.INVALID_PATH;
                }
            }
            catch (Exception ex)
            {
                if (ex is UnauthorizedAccessException)
                {
                    return GlobalEnumerations.IOReturnCodes.ACCESS_DENIED;
                }
                else if (ex is DirectoryNotFoundException || ex is NotSupportedException || ex is PathTooLongException)
                {
                    return GlobalEnumerations.IOReturnCodes.INVALID_PATH;
                }
                else if (ex is IOException)
                {
                    if (ex.Message.ToLower().Contains("used by another process"))
                    {
                        return GlobalEnumerations.IOReturnCodes.USED_BY_OTHER_PROGRAM;
                    }
                }
                return GlobalEnumerations.IOReturnCodes.INVALID_PATH;
            }
            return GlobalEnumerations.IOReturnCodes.WRITE_SUCCESSFUL;
        }

        /// <summary>
        /// The encoder is chosen by the upper-cased extension, so ".png" and ".PNG" behave the
        /// same. Any extension outside PNG, JPG and GIF, including ".jpeg", ".tif" or none, falls
        /// to the BMP encoder while the given file name is kept; "scan.jpeg" therefore receives BMP
        /// data.
        /// </summary>
        public GlobalEnumerations.IOReturnCodes SaveImageToPC(string filename, BitmapSource image, bool overWrite)
        {
            FileStream FStream = null;
            try
            {
                //Do not overwrite and the file exists (if overwrite, just over write the damn thing no questions asked)
                if ((File.Exists(filename)) & (!overWrite))
                {
                    return GlobalEnumerations.IOReturnCodes.FILE_ALREADY_EXISTS;
                }

                //if the file exists and overwrite is true, the file must be deleted first
                if (File.Exists(filename))
                {
                    File.Delete(filename);
                }

                // FileMode.Create is used on a path that, when it existed, was deleted just above.
                FStream = new FileStream(filename, FileMode.Create);

                switch (Path.GetExtension(filename).ToUpper())
                {
                    case ".PNG":
                        {
                            PngBitmapEncoder enc = new PngBitmapEncoder();
                            enc.Frames.Add(BitmapFrame.Create(image));
                            enc.Save(FStream);
                            break;
                        }
                    case ".JPG":
                        {
                            JpegBitmapEncoder enc = new JpegBitmapEncoder();
                            enc.Frames.Add(BitmapFrame.Create(image));
                            enc.Save(FStream);
                            break;
                        }
                    case ".GIF":
                        {
                            GifBitmapEncoder enc = new GifBitmapEncoder();
                            enc.Frames.Add(BitmapFrame.Create(image));
                            enc.Save(FStream);
                            break;
                        }
                    case ".BMP":
                    default:
                        {
                            BmpBitmapEncoder enc = new BmpBitmapEncoder();
                            enc.Frames.Add(BitmapFrame.Create(image));
                            enc.Save(FStream);
                            break;
                        }
                }
                // Closing here flushes the encoded bytes to disk before success is reported.
                FStream.Close();
                return GlobalEnumerations.IOReturnCodes.WRITE_SUCCESSFUL;
            }
            catch (Exception ex)
            {
                // The file is closed first, so that a partly written file can be deleted below.
                if (FStream != null)
                {
                    try
                    {
                        FStream.Close();
                    }
                    catch (Exception) { }
                }
                if (ex is UnauthorizedAccessException)
                {
                    return GlobalEnumerations.IOReturnCodes.ACCESS_DENIED;
                }
                else if (ex is DirectoryNotFoundException || ex is NotSupportedException || ex is PathTooLongException)
                {
                    return GlobalEnumerations.IOReturnCodes.INVALID_PATH;
                }
                else if (ex is IOException)
                {
                    if (ex.Message.ToLower().Contains("used by another process"))
                    {
                        return GlobalEnumerations.IOReturnCodes.USED_BY_OTHER_PROGRAM;
                    }
                    else if (ex.Message.ToLower().Contains("not enough space"))
                    {
                        // Only the disk-full case removes the partial file; the other error cases
                        // leave whatever was written in place.
                        if (File.Exists(filename))
                        {
                            try
                            {
                                File.Delete(filename);
                            }
                            catch (Exception) {};
                        }
                        return GlobalEnumerations.IOReturnCodes.DISK_FULL;                        
                    }
                }
                return GlobalEnumerations.IOReturnCodes.INVALID_PATH;
            }
        }

        /// <summary>
        /// rawImage must be a MemoryStream, or WRONG_INPUT is returned before any file is touched.
        /// Position is reset to 0 because BitmapFrame.Create decodes from the current position,
        /// while WriteTo writes the whole buffer no matter where the position is.
        /// </summary>
        public GlobalEnumerations.IOReturnCodes SaveImageToPC(string filename, Object rawImage, bool overWrite,GlobalEnumerations.ImageTypes originalImageType)
        {
            FileStream FStream = null;
            try
            {
                if (!(rawImage is MemoryStream))
                {
                    return GlobalEnumerations.IOReturnCodes.WRONG_INPUT;
                }
                MemoryStream image = (MemoryStream)rawImage;
                image.Position = 0;
                //Do not overwrite and the file exists (if overwrite, just over write the damn thing no questions asked)
                if ((File.Exists(filename)) & (!overWrite))
                {
                    return GlobalEnumerations.IOReturnCodes.FILE_ALREADY_EXISTS;
                }

                //if the file exists and overwrite is true, the file must be deleted first
                if (File.Exists(filename))
                {
                    File.Delete(filename);
                }

                FStream = new FileStream(filename, FileMode.Create);

                // The bytes are copied unchanged when the file extension equals "." plus the enum
                // member name; the extension is upper-cased but the name is not. For example, a
                // member named JPG matches "photo.jpg", while "photo.jpeg" does not match and is
                // re-encoded as BMP below.
                if (Path.GetExtension(filename).ToUpper() == ("." + originalImageType.ToString()))
                {
                    image.WriteTo(FStream);
                }
                else
                {
                    // Otherwise the stored bytes are decoded from the memory stream and re-encoded
                    // with the encoder the extension selects.
                    switch (Path.GetExtension(filename).ToUpper())
                    {
                        case ".PNG":
                            {
                                PngBitmapEncoder enc = new PngBitmapEncoder();
                                enc.Frames.Add(BitmapFrame.Create(image));
                                enc.Save(FStream);
                                break;
                            }
                        case ".JPG":
                            {
                                JpegBitmapEncoder enc = new JpegBitmapEncoder();
                                enc.Frames.Add(BitmapFrame.Create(image));
                                enc.Save(FStream);
                                break;
                            }
                        case ".GIF":
                            {
                                GifBitmapEncoder enc = new GifBitmapEncoder();
                                enc.Frames.Add(BitmapFrame.Create(image));
                                enc.Save(FStream);
                                break;
                            }
                        case ".BMP":
                        default:
                            {
                                BmpBitmapEncoder enc = new BmpBitmapEncoder();
                                enc.Frames.Add(BitmapFrame.Create(image));
                                enc.Save(FStream);
                                break;
                            }
                    }
                }
                FStream.Close();
                return GlobalEnumerations.IOReturnCodes.WRITE_SUCCESSFUL;
            }
            catch (Exception ex)
            {
                // The file is closed first, so that a partly written file can be deleted below.
                if (FStream != null)
                {
                    try
                    {
                        FStream.Close();
                    }
                    catch (Exception) { }
                }
                if (ex is UnauthorizedAccessException)
                {
                    return GlobalEnumerations.IOReturnCodes.ACCESS_DENIED;
                }
                else if (ex is DirectoryNotFoundException || ex is NotSupportedException || ex is PathTooLongException)
                {
                    return GlobalEnumerations.IOReturnCodes.INVALID_PATH;
                }
                else if (ex is IOException)
                {
                    if (ex.Message.ToLower().Contains("used by another process"))
                    {
                        return GlobalEnumerations.IOReturnCodes.USED_BY_OTHER_PROGRAM;
                    }
                    else if (ex.Message.ToLower().Contains("not enough space"))
                    {
                        if (File.Exists(filename))
                        {
                            try
                            {
                                File.Delete(filename);
                            }
                            catch (Exception) { };
                        }
                        return GlobalEnumerations.IOReturnCodes.DISK_FULL;    
                    }
                }
                return GlobalEnumerations.IOReturnCodes.INVALID_PATH;
            }
        }

        /// <summary>
        /// Raises one FileClicked event for the argument, with a type taken from the lowercase
        /// extension. Most types are checked with IsValidFile, but .scnplg plug-ins are always
        /// reported as WRITE_SUCCESSFUL without a check. Both .scnstc and .stgstc map to
        /// SCANNER_STATS, and an unknown extension or a path that does not exist is reported as
        /// UNKNOWN.
        /// </summary>
        public void CommandLineParameterRecieved(string Filename)
        {
            FileInfo fi;
            if (File.Exists(Filename))
            {
                fi = new FileInfo(Filename);
                switch (fi.Extension.ToLower())
                {
                    case ".scncfg":
                        {
                            NGEvents.GetManager().FileClickedEventRaiser(new FileClickedEventArgs(Filename, GlobalEnumerations.FileTypes.SCANNER_CONFIG, IsValidFile(Filename, GlobalEnumerations.FileTypes.SCANNER_CONFIG)));
                            break;
                        }
                    case ".adf":
                        {
                            NGEvents.GetManager().FileClickedEventRaiser(new FileClickedEventArgs(Filename, GlobalEnumerations.FileTypes.ADF, IsValidFile(Filename, GlobalEnumerations.FileTypes.ADF)));
                            break;
                        }
                    case ".adflib":
                        {
                            NGEvents.GetManager().FileClickedEventRaiser(new FileClickedEventArgs(Filename, GlobalEnumerations.FileTypes.ADF_LIBRARY, IsValidFile(Filename, GlobalEnumerations.FileTypes.ADF_LIBRARY)));
                            break;
                        }
                    case ".scnplg":
                        {
                            NGEvents.GetManager().FileClickedEventRaiser(new FileClickedEventArgs(Filename, GlobalEnumerations.FileTypes.PLUGIN, GlobalEnumerations.IOReturnCodes.WRITE_SUCCESSFUL));
                            break;
                        }
                    case ".smspkg":
                        {
                            NGEvents.GetManager().FileClickedEventRaiser(new FileClickedEventArgs(Filename, GlobalEnumerations.FileTypes.SMS_PACKAGE, IsValidFile(Filename, GlobalEnumerations.FileTypes.SMS_PACKAGE)));
                            break;
                        }
                    case ".scnstc":
                        {
                            NGEvents.GetManager().FileClickedEventRaiser(new FileClickedEventArgs(Filename, GlobalEnumerations.FileTypes.SCANNER_STATS, IsValidFile(Filename, GlobalEnumerations.FileTypes.SCANNER_STATS)));
                            break;
                        }
                    case ".stgstc":
                        {
                            NGEvents.GetManager().FileClickedEventRaiser(new FileClickedEventArgs(Filename, GlobalEnumerations.FileTypes.SCANNER_STATS, IsValidFile(Filename, GlobalEnumerations.FileTypes.SCANNER_STATS)));
                            break;
                        }

                    case ".stgcfg":
                        {
                            NGEvents.GetManager().FileClickedEventRaiser(new FileClickedEventArgs(Filename, GlobalEnumerations.FileTypes.STAGING_CONFIGFILE, IsValidFile(Filename, GlobalEnumerations.FileTypes.STAGING_CONFIGFILE)));
                            break;
                        }
                    default:
                        {
                            NGEvents.GetManager().FileClickedEventRaiser(new FileClickedEventArgs(Filename, GlobalEnumerations.FileTypes.UNKNOWN, IsValidFile(Filename, GlobalEnumerations.FileTypes.UNKNOWN)));
                            break;
                        }
                }
            }
            else
            {
                NGEvents.GetManager().FileClickedEventRaiser(new FileClickedEventArgs(Filename, GlobalEnumerations.FileTypes.UNKNOWN, IsValidFile(Filename, GlobalEnumerations.FileTypes.UNKNOWN)));
            }
        }

        public System.Collections.Generic.Dictionary<int, FileItem> GetRecentFileList()
        {
            return _AppResource.GetRecentFileList();
        }

        public void DeleteFromRecentFileList(FileItem fileItem)
        {
            _AppResource.DeleteFromRecentFileList(fileItem);
        }

        /// <summary>
        /// This is a fixed CSV file name inside the Logs folder of the application data path.
        /// </summary>
        public string GetScannerLoggingPath()
        {
            return (Paths.ApplicationData + "\\Logs\\Log of attached scanners.csv");
        }

        /// <summary>
        /// Encodes the vendor image to PNG in memory and loads those bytes into a new BitmapImage,
        /// so the caller gets an image decoded from the PNG data. The Seek is needed because Save
        /// leaves the stream at its end. The stream stays open because it becomes the image's
        /// StreamSource, and any failure, such as an unknown key, returns null.
        /// </summary>
        public BitmapSource GetVendorImage(string Key)
        {
            try
            {
                BitmapSource bsSource = VendorInfo.GetImage(Key);
                MemoryStream ms = new MemoryStream();
                PngBitmapEncoder pEncoder = new PngBitmapEncoder();
                pEncoder.Frames.Add(BitmapFrame.Create(bsSource));
                pEncoder.Save(ms);
                ms.Seek(0, SeekOrigin.Begin);
                BitmapImage bImg = new BitmapImage();
                bImg.BeginInit();
                bImg.StreamSource = ms;
                bImg.EndInit();
                return bImg;
            }
            catch
            {
                return null;
            }
        }

        public string GetVendorText(string Key)
        {
            return VendorInfo.GetText(Key);
        }

        public bool IsOEM
        {
            get
            {
                return VendorInfo.IsOEM;
            }
        }

        public string GetApplicationVersionNumber()
        {
            try
            {
                string fullVersion = _AppResource.GetSettingNode("/appconfig/application/version");
                Version ver = new Version(fullVersion);
                return ver.Major + "." + ver.Minor;
            }
            catch (Exception ex)
            {
                return "1.0";
            }
        }

        /// <summary>
        /// The network preferences stored under /appconfig/settings/preference/network (a loopback
        /// range as shipped).
        /// </summary>
        public void GetNetworkPreferences(out bool IsIPRange, out string IPAddress1, out string IPAddress2)
        {
            // The range flag is true only when the stored text is exactly "true" (so "True" gives
            // false); the two addresses are returned as stored, without checks.
            IsIPRange = _AppResource.GetSettingNode("/appconfig/settings/preference/network/ip-range") == "true";
            IPAddress1 = _AppResource.GetSettingNode("/appconfig/settings/preference/network/ip-address1");
            IPAddress2 = _AppResource.GetSettingNode("/appconfig/settings/preference/network/ip-address2");
        }
    }
}
