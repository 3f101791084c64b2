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

namespace NGSynapseCodec
{
    public class BufferDecodingFailedException : System.Exception
    {
    }

    public class SynapseCodec
    {
        public SynapseCodec(string metaFilePath) { }
        public object MetaObject { get; set; }
        public Dictionary<int, string> GetCableConfiguration(string buffer, string version) { throw new NotImplementedException(); }
        public string GetSynapseBuffer(Dictionary<int, string> values, string version) { throw new NotImplementedException(); }
    }

}