using System;
using System.Collections.Generic;
using System.IO;
using NGSolutionGlobals;
using NGSMSPackage;

namespace NGSFDManager
{
    /// <summary>
    /// Writes SMS packages to staging flash drives: the package goes into the drive's staging folder
    /// (Pritatro_Flash_Drive), where the staged scanners later leave their Staging_Files-* folders.
    /// </summary>
    public class SFDManager
    {
        private const string StagingFolderName = "Pritatro_Flash_Drive";
        private const string PackageXmlName = "package.xml";

        private static SFDManager _Manager;

        private SFDManager()
        {
        }

        /// <summary>
        /// The manager.
        /// </summary>
        public static SFDManager GetManager()
        {
            if (_Manager == null)
            {
                _Manager = new SFDManager();
            }
            return _Manager;
        }

        /// <summary>
        /// INVALID_PATH when the folder (a drive) does not exist, FILE_ALREADY_EXISTS when it already holds a
        /// staged package, else Success.
        /// </summary>
        public GlobalEnumerations.IOReturnCodes IsSDFFolderExist(SMSPackage package, string folderPath)
        {
            if (!Directory.Exists(folderPath))
            {
                return GlobalEnumerations.IOReturnCodes.INVALID_PATH;
            }
            if (File.Exists(Path.Combine(Path.Combine(folderPath, StagingFolderName), PackageXmlName)))
            {
                return GlobalEnumerations.IOReturnCodes.FILE_ALREADY_EXISTS;
            }
            return GlobalEnumerations.IOReturnCodes.Success;
        }

        /// <summary>
        /// Writes the package into the staging folder of the folder: its XML, the rules' plug-ins and
        /// configuration files; a rule without its own configuration gets the file scannerConfigTempLocations
        /// holds for its id.
        /// </summary>
        public GlobalEnumerations.IOReturnCodes SaveSFDPackage(SMSPackage package, string folderPath, Dictionary<int, string> scannerConfigTempLocations)
        {
            if (!Directory.Exists(folderPath))
            {
                return GlobalEnumerations.IOReturnCodes.INVALID_PATH;
            }
            try
            {
                SMSPackageManager.WritePackageFolder(package, Path.Combine(folderPath, StagingFolderName), scannerConfigTempLocations);
            }
            catch (Exception e)
            {
                return SMSPackageManager.GetIOReturnCode(e);
            }
            return GlobalEnumerations.IOReturnCodes.Success;
        }
    }
}
