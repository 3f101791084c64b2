using System;
using System.Collections.Generic;

namespace NGSolutionGlobals
{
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
        public enum ADFBufferType
        {
            ExpandedRulesWithAttributes,
            NGenADFBondBuffer
        }
        public enum ADFReturnCodes
        {
            ADFRC_FailedSaveFailure,
            ADFRC_FailedSaveRuleNameAlreadyExits,
            ADFRC_OK
        }
        public enum ADFSettings
        {
            Advanced,
            AppendAnEnter,
            AppendTab,
            Contiguous3OutOf3Match,
            None,
            NoneButPrefixSuffix,
            Off,
            PrefixSuffix,
            RULES = Advanced,
            Rule = Advanced,
            SuffixEnter = AppendAnEnter,
            SuffixTab = AppendTab
        }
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
        public enum CompatiblePluginVersionStates
        {
            EQUAL,
            EQUAL_IF_RSM,
            NO_CONFIG_XML,
            NO_MATCH,
            NO_MATCH_IF_RSM
        }
        public enum ConfigurationCompatibilities
        {
            CFEqCFIsQuiteSufficice,
            CFNotEqCFIsInsuffice,
            CFNotEqCFIsNotSufficient,
            Compatible,
            Equal,
            Incompatible
        }
        public enum DriverStates
        {
            GOOD,
            NEWER,
            NOT_INSTALLED,
            OLDER
        }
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
        public enum ImageTypes
        {
            BMP,
            JPG,
            PNG,
            GIF
        }
        public enum InstallStates
        {
            InstallationCancel,
            InstallationComplete,
            InstallationError,
            InstallationInProgress
        }
        public enum NGImageType
        {
            NGImageType_CONFBC
        }
        public enum NGItemTypes
        {
            GROUP,
            PARAMETER
        }
        public enum NGScannerCapabilities
        {
            ADF,
            BARCODE,
            StatisticsOnline
        }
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
        public enum PrefixSuffixSettings
        {
            Disabled,
            IncludeTrigger,
            NoSymbology,
            None,
            Off,
            PNoSymbology,
            PPerSymbology,
            PSNoSymbology,
            PSPerSymbology,
            PSSameSymbology,
            Prefix,
            PrefixAndSuffix1,
            PrefixAndSuffix1AndSuffix2,
            PrefixAndSuffix2,
            SNoSymbology,
            SPerSymbology,
            Suffix1,
            Suffix1AndSuffix2,
            Suffix2
        }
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
        public enum SMSPackageStates
        {
            PATH_ERROR,
            Valid,
            OK = Valid
        }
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
        public enum ScannerPluginFileTypes
        {
            CONFIGXML,
            FirmwareDownload
        }
        public enum ScannerPluginStatuses
        {
            Fake
        }
        public enum WebDownloadStates
        {
            DOWNLOADING,
            DOWNLOAD_CANCELLED,
            DOWNLOAD_COMPLETE,
            DOWNLOAD_FAILED,
            WebDownloadComplete
        }
        public enum WebUpdateCompleteReturnCodes
        {
            NetworkUnreachable,
            RestartRequested
        }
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
