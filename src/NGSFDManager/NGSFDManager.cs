using System.Xml;
using System.Net;
using System.Windows.Media.Imaging;
using System.Windows.Documents;
using NGSolutionGlobals;
using NGScannerCommunication;
using NGSMSPackage;
using NGReporter;
using NGWebServiceManager;
using NGPluginManager;
using System;
using System.Collections;
using System.Collections.Generic;

namespace NGSFDManager
{
    public class SFDManager
    {
        public static SFDManager GetManager() { throw new NotImplementedException(); }
        public GlobalEnumerations.IOReturnCodes IsSDFFolderExist(SMSPackage package, string folderPath) { throw new NotImplementedException(); }
        public GlobalEnumerations.IOReturnCodes SaveSFDPackage(SMSPackage package, string folderPath, Dictionary<int, string> scannerConfigTempLocations) { throw new NotImplementedException(); }
    }

}