using System.Collections.Generic;

namespace NGSolutionGlobals
{
    /// <summary>
    /// The enumerations shared by the application and the libraries, and the host-type table.
    /// </summary>
    public static class GlobalEnumerations
    {
        /// <summary>
        /// The host types that parameter 383 selects, by host id, as the names of the cable groups
        /// in a plug-in's parameter tree.
        /// </summary>
        public static Dictionary<int, string> HostTypeMapping()
        {
            Dictionary<int, string> mapping = new Dictionary<int, string>();
            mapping.Add(1, "USB");
            mapping.Add(2, "RS232");
            mapping.Add(3, "IBM");
            mapping.Add(4, "KBW");
            return mapping;
        }
        /// <summary>
        /// The forms of an ADF rule buffer: the expanded rules kept in saved configurations and the buffer
        /// written to the scanner.
        /// </summary>
        public enum ADFBufferType
        {
            ExpandedRulesWithAttributes,
            NGenADFBondBuffer
        }
        /// <summary>Results of saving an ADF rule.</summary>
        public enum ADFReturnCodes
        {
            ADFRC_FailedSaveFailure,
            ADFRC_FailedSaveRuleNameAlreadyExits,
            ADFRC_OK
        }
        /// <summary>
        /// How the ADF of a scanner is set; Rule and RULES are Advanced, SuffixEnter and SuffixTab are
        /// AppendAnEnter and AppendTab, NoneButPrefixSuffix (read) is PrefixSuffix (written).
        /// </summary>
        public enum ADFSettings
        {
            Advanced,
            AppendAnEnter,
            AppendTab,
            Contiguous3OutOf3Match,
            None,
            Off,
            PrefixSuffix,
            NoneButPrefixSuffix = PrefixSuffix,
            RULES = Advanced,
            Rule = Advanced,
            SuffixEnter = AppendAnEnter,
            SuffixTab = AppendTab
        }
        /// <summary>Results of a check for updates.</summary>
        public enum CheckForUpdatesReturnCodes
        {
            CANCELED,
            CONNECTION_ERROR,
            CancelWebQueryState,
            NO_UPDATES,
            SUCCESS,
            Unclassified,
            UpdateExists,
            WebQueryFailed
        }
        /// <summary>How the compatible version of a plug-in compares with its latest version.</summary>
        public enum CompatiblePluginVersionStates
        {
            EQUAL,
            EQUAL_IF_RSM,
            NO_CONFIG_XML,
            NO_MATCH,
            NO_MATCH_IF_RSM
        }
        /// <summary>How a configuration or a plug-in fits a scanner.</summary>
        public enum ConfigurationCompatibilities
        {
            CFEqCFIsQuiteSufficice,
            CFNotEqCFIsInsuffice,
            CFNotEqCFIsNotSufficient,
            Compatible,
            Equal,
            Incompatible
        }
        /// <summary>The installed scanner driver against the versions the settings allow.</summary>
        public enum DriverStates
        {
            GOOD,
            NEWER,
            NOT_INSTALLED,
            OLDER
        }
        /// <summary>
        /// The ways a configuration reaches a scanner; the names are the cable names of the parameter mods.
        /// </summary>
        public enum EConfigurationProtocols
        {
            NG100,
            SFL_BY_NAME,
            SFL_BY_SERIAL,
            SPCI,
            ScannerConfigFile,
            Synapse,
            localstorage
        }
        /// <summary>
        /// The kinds of files the application opens and lists. StatisticsScanner is FileType_123Scan2EXP, SFC
        /// and STAGING_CONFIGFILE are FileType_123Scan2CONF, SMS_PACKAGE is FileType_SMS: the names that
        /// IsValidFile and Get123Scan2FileInfo test.
        /// </summary>
        public enum FileTypes
        {
            ADC,
            ADF,
            ADF_LIBRARY,
            DeviceConfigFile,
            FileType_123Scan2CONF,
            FileType_123Scan2EXP,
            FileType_ADF,
            FileType_SMS,
            PLUGIN,
            PackageFile,
            Plugin,
            SCANNER_CONFIG,
            SCANNER_STATS,
            SOFTWARE,
            ScannerPluginFile,
            UNKNOWN,
            StatisticsScanner = FileType_123Scan2EXP,
            SFC = FileType_123Scan2CONF,
            STAGING_CONFIGFILE = FileType_123Scan2CONF,
            SMS_PACKAGE = FileType_SMS
        }
        /// <summary>
        /// Results of comparing two firmware names; BASE and NORMAL_MODE are Equal, NO_MATCH is Incompatible.
        /// </summary>
        public enum FirmwareCompareReturnCodes
        {
            Equal,
            IgnitionCheckFailed,
            Incompatible,
            NewerImage,
            OlderImage,
            BASE = Equal,
            NORMAL_MODE = Equal,
            NO_MATCH = Incompatible
        }
        /// <summary>How firmware is loaded into the scanners of a plug-in.</summary>
        public enum FirmwareDownloadCapabilities
        {
            FirmwareDownloadAllowed,
            LegacyFirwmareDownloadAllowed,
            RSMUpgradeAllowed,
            RSMUpgradeAllowedExcludeUpgradeCmd,
            SPCI,
            Synapse,
            UPGRADEDOWNGRADE,
            UPGRADEONLY
        }
        /// <summary>
        /// Results of file operations; Success, SUCCESS, OK and IOReturnCode_OK are one value.
        /// </summary>
        public enum IOReturnCodes
        {
            Success = 0,
            ACCESS_DENIED,
            AccessToDeviceIsDeniedOrFileIsRestricted,
            CheckSumNotMatch,
            DISK_FULL,
            FILE_ALREADY_EXISTS,
            FILE_IN_USE,
            FILE_NOT_FOUND,
            FILE_OPEN_ERROR,
            FileInUse,
            FileNotFound,
            FileSystemRestricted,
            HASH_CHANGED,
            INVALID_PATH,
            IOReturnCode_ADFRuleLibrary_SaveFailed,
            IOReturnCode_File_AccessDenied,
            IOReturnCode_File_FileInUse,
            IOReturnCode_File_InvalidPath,
            IOReturnCode_File_LibraryLoadingFailed,
            IOReturnCode_File_MemoryFull,
            IOReturnCode_File_UnknownException,
            InsufficientDiskSpace,
            InvalidPath,
            LOW_SPACE,
            NO_ERROR,
            NotEnoughSpace,
            OtherError,
            PluginFileCorrupted,
            PluginNameStructFileConflict,
            SourceAndTargetPathValidityFail,
            UACRestricted,
            USED_BY_OTHER_PROGRAM,
            WRITE_PROTECTED,
            WRITE_SUCCESSFUL,
            WRONG_INPUT,
            IOReturnCode_OK = Success,
            OK = Success,
            SUCCESS = Success
        }
        /// <summary>The formats an image is saved in, named like their file extensions.</summary>
        public enum ImageTypes
        {
            BMP,
            JPG,
            PNG,
            GIF
        }
        /// <summary>Progress of installing downloaded updates.</summary>
        public enum InstallStates
        {
            InstallationCancel,
            InstallationComplete,
            InstallationError,
            InstallationInProgress
        }
        /// <summary>The kinds of images that plug-ins hold.</summary>
        public enum NGImageType
        {
            NGImageType_CONFBC
        }
        /// <summary>Whether a node of the parameter tree is a group or a parameter.</summary>
        public enum NGItemTypes
        {
            GROUP,
            PARAMETER
        }
        /// <summary>The capabilities a plug-in declares for its scanners.</summary>
        public enum NGScannerCapabilities
        {
            ADF,
            BARCODE,
            StatisticsOnline
        }
        /// <summary>
        /// States of a plug-in looked up by its full name. The states its callers switch on are the lookup
        /// results: Exist and LocallyAvailable are FOUND, NotInstalled is NOTFOUND, Old and SetPluginInConfig
        /// are NEWER (the looked-up revision is newer than the local one), UpdatedImported is OLDER.
        /// </summary>
        public enum PluginStates
        {
            BADNAME,
            CommittedToWeb,
            FOUND,
            InternalError,
            LOCAL,
            LOCAL_FOUND,
            NEWER,
            NOTFOUND,
            OLDER,
            ScannerPluginFileInvalid,
            Unknown,
            Exist = FOUND,
            LocallyAvailable = FOUND,
            NotInstalled = NOTFOUND,
            Old = NEWER,
            SetPluginInConfig = NEWER,
            UpdatedImported = OLDER
        }
        /// <summary>
        /// The prefix and suffix choices of a scanner. The names read from parameter 235 (0-7) and
        /// the names written to it are one value each by that number: Disabled is NoSymbology,
        /// Suffix1 PNoSymbology, Suffix2 PPerSymbology, Suffix1AndSuffix2 PSSameSymbology, Prefix
        /// PSNoSymbology, PrefixAndSuffix1 PSPerSymbology, PrefixAndSuffix2 SNoSymbology and
        /// PrefixAndSuffix1AndSuffix2 SPerSymbology.
        /// </summary>
        public enum PrefixSuffixSettings
        {
            Disabled,
            IncludeTrigger,
            None,
            Off,
            Prefix,
            PrefixAndSuffix1,
            PrefixAndSuffix1AndSuffix2,
            PrefixAndSuffix2,
            Suffix1,
            Suffix1AndSuffix2,
            Suffix2,
            NoSymbology = Disabled,
            PNoSymbology = Suffix1,
            PPerSymbology = Suffix2,
            PSSameSymbology = Suffix1AndSuffix2,
            PSNoSymbology = Prefix,
            PSPerSymbology = PrefixAndSuffix1,
            SNoSymbology = PrefixAndSuffix2,
            SPerSymbology = PrefixAndSuffix1AndSuffix2
        }
        /// <summary>States of an attached scanner.</summary>
        public enum RSMScannerStates
        {
            AppManagerConnected,
            BluetoothOnIdle,
            Connected,
            ConnectedToMultipoint,
            Connecting,
            ConnectingFailed,
            DirectReadDetected,
            Firmware,
            Idle,
            OpenSenseDetected,
            Testing,
            Unknown
        }
        /// <summary>The printed reports and barcode sheets.</summary>
        public enum ReportTypes
        {
            COMM_USB,
            CRADLE_PAIRING_BARCODE,
            ENTER_SERVICE_MODE_CODE,
            FlashDriveChecklist,
            HID_SLAVE_PAIRING_BARCODE,
            LGCY_BIOS_FLASH_DRIVE_CHECKLIST,
            NG_SAMPLE_BARCODE,
            PAIRING_BARCODE,
            PAIRING_CRADLE,
            PAIRING_HID_SLAVE,
            REBOOT_SCANNER_BARCODE,
            RESTORE_DEFAULTS_BARCODE,
            SERVICE_MODE_CODE,
            SMSLoadBarcodeLabels,
            SMS_LOADING_INSTRUCTIONS,
            SPCIPATTERN,
            SPP_MASTER,
            SPP_MASTER_PAIRING_BARCODE,
            SPP_SLAVE,
            SPP_SLAVE_PAIRING_BARCODE,
            SingleBarcodeReportRebootScanner,
            SingleBarcodeReportSetDefaults,
            USBCOMM_BARCODE,
            USER_MODE_CODE
        }
        /// <summary>States of an SMS or staging package; OK is Valid.</summary>
        public enum SMSPackageStates
        {
            PATH_ERROR,
            Valid,
            OK = Valid
        }
        /// <summary>States of a scanner configuration built from a file, a plug-in or a scanner.</summary>
        public enum ScannerObjectStates
        {
            ADFAndCableInvalid,
            ADFInvalid,
            CableInvalid,
            Cannot_Analyse_ADF_String,
            Connected,
            Error,
            FILE_NOT_FOUND,
            Failed,
            FileNotFoundInRSMFile,
            File_Error,
            File_Is_Not_Configuration,
            File_Not_Found,
            INVALID_SFC,
            InvalidConfigFile,
            NGPluginNotAvailable,
            Normal,
            NotResponding,
            NotValid,
            Not_Supported_Scanner,
            Other_Error,
            PLUGIN_ERROR,
            UnExpectedErrorOccurred,
            Valid
        }
        /// <summary>The files inside a plug-in, named like the files.</summary>
        public enum ScannerPluginFileTypes
        {
            CONFIGXML,
            FirmwareDownload
        }
        /// <summary>Statuses of a plug-in made up for a scanner.</summary>
        public enum ScannerPluginStatuses
        {
            Fake
        }
        /// <summary>States of a web download.</summary>
        public enum WebDownloadStates
        {
            DOWNLOADING,
            DOWNLOAD_CANCELLED,
            DOWNLOAD_COMPLETE,
            DOWNLOAD_FAILED,
            WebDownloadComplete
        }
        /// <summary>How a web update ended.</summary>
        public enum WebUpdateCompleteReturnCodes
        {
            NetworkUnreachable,
            RestartRequested
        }
        /// <summary>
        /// The kinds of web updates; NEW_PLUGIN is PluginsNew, APPLICATION is ApplicationUpdatesDownload and
        /// PLUGIN is PluginsCombined.
        /// </summary>
        public enum WebUpdateFileTypes
        {
            ALL,
            Application,
            ApplicationUpdates,
            ApplicationUpdatesDownload,
            LanguagePack,
            NewPlugin,
            PluginsCombined,
            PluginsNew,
            PluginsUpgrade,
            UpdatedPlugin,
            APPLICATION = ApplicationUpdatesDownload,
            NEW_PLUGIN = PluginsNew,
            PLUGIN = PluginsCombined
        }
        /// <summary>Stages of a web update.</summary>
        public enum WebUpdateStages
        {
            Applying,
            Connecting,
            Determining,
            DonwloadingApp,
            DonwloadingLP,
            DonwloadingPlugins,
            Finished,
            NotStarted,
            PreCheck,
            PreTransfer
        }
    }

    /// <summary>
    /// Constants shared by the application and the libraries.
    /// </summary>
    public static class GlobalConstants
    {
        /// <summary>The id of the parameter that holds a scanner's configuration name.</summary>
        public const string USB_CONFIG_NAME_PARAMETER = "616";
        /// <summary>
        /// Ids of the string and array parameters that may be read from a scanner in one request;
        /// none is known, so each is read on its own.
        /// </summary>
        public static readonly List<string> SAFE_ARRRAY_PARAMETER_LIST = new List<string>();
    }
}
