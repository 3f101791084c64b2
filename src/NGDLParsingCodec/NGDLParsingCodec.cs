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

namespace NGDLParsingCodec
{
    public static class DLParsingCodec
    {
        public static void Init(string codecDefinitionPath) { throw new NotImplementedException(); }
        public static DLParsingGlobalData GetDLParsingGlobalData(string version) { throw new NotImplementedException(); }
        public static void SetDefault(DLParsingParaCat category, string defaultBuffer) { throw new NotImplementedException(); }
        public static void SetToDefault(DLParsingParaCat category) { throw new NotImplementedException(); }
        public static void DLPBufferToDLPDom(ref DLParsingParaCat category, string buffer) { throw new NotImplementedException(); }
        public static void DLPDomToDLPBuffer(DLParsingParaCat category, out string buffer) { throw new NotImplementedException(); }
    }

}