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

namespace NGEmailClient
{
    public class EmailClient
    {
        public EmailClient() { }
        public void SendEmail(ArrayList recipients, string subject, ArrayList attachmentPaths, string body) { throw new NotImplementedException(); }
    }

}