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

namespace DorriLia.Resources
{
    public static class LocaleDictionary
    {
        public static void SetLocaleDictionary(Dictionary<int, string> dictionary, string languageName, string languageCode, float version) { throw new NotImplementedException(); }
    }

}