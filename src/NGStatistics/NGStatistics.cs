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

namespace NGStatistics
{
    public class StatisticsManager
    {
        public static StatisticsManager GetManager(string statDataDefinitionPath, RSMControl rsmControl) { throw new NotImplementedException(); }
        public static StatisticsManager GetManager() { throw new NotImplementedException(); }
        public GlobalEnumerations.ScannerObjectStates GetStatisticDataFromFile(ref StatScanner scanner) { throw new NotImplementedException(); }
        public void GetStatisticDataFromConnectedScanner(ref StatScanner scanner) { throw new NotImplementedException(); }
        public RSMStatus RefreshScannerStatistics(ref StatScanner scanner) { throw new NotImplementedException(); }
        public void UpdateStats(StatScanner scanner, bool flag) { throw new NotImplementedException(); }
        public bool ResetStatistics(ref StatScanner scanner, string groupId) { throw new NotImplementedException(); }
        public bool ResetAllStatistics(ref StatScanner scanner) { throw new NotImplementedException(); }
    }

}