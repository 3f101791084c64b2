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

namespace NGValidator
{
    public static class Validator
    {
        public static bool AddSelfHash(string filePath) { throw new NotImplementedException(); }
        public static bool CheckValidity(string filePath) { throw new NotImplementedException(); }
    }

}