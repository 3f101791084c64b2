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

namespace NGVendor
{
    public static class VendorInfo
    {
        public static bool IsOEM { get; set; }
        public static string GetText(string key) { throw new NotImplementedException(); }
        public static BitmapSource GetImage(string key) { throw new NotImplementedException(); }
    }

}