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

namespace NGSolutionGlobals
{
    public class ADFAction
    {
        public int ADFValue { get; set; }
        public Dictionary<int, ADFKeyCode> KeyCodeList { get; set; }
        public void SetCurrentValue(ADFKeyCode keyCode) { throw new NotImplementedException(); }
        public ADFAction Clone() { throw new NotImplementedException(); }
    }

    public class ADFActionLibrary
    {
        public ADFAction GetActionByADFValue(int adfValue) { throw new NotImplementedException(); }
    }

    public class ADFGlobalData
    {
        public string AppendATabADFBuffer { get; set; }
        public string AppendAnEnterADFBuffer { get; set; }
        public Dictionary<int, ADFKeyCodeGroup> KeyCodeGroups { get; set; }
        public ADFActionLibrary ActionLibrary { get; set; }
    }

    public class ADFKeyCode
    {
        public int KeyCodeASCII { get; set; }
    }

    public class ADFKeyCodeGroup
    {
        public Dictionary<int, ADFKeyCode> KeyCodes { get; set; }
    }

    public class ADFParaCat
    {
        public ADFParaCat(ADFGlobalData globalData) { }
        public ADFGlobalData GlobalData { get; set; }
        public Dictionary<int, ADFRuleSet> RuleSets { get; set; }
        public GlobalEnumerations.ADFSettings ADFSetting { get; set; }
        public GlobalEnumerations.PrefixSuffixSettings PrefixSuffixSetting { get; set; }
        public bool IsPrefixSuffixRequired { get; set; }
        public bool SupportSuffix2 { get; set; }
        public ADFKeyCode Prefix { get; set; }
        public ADFKeyCode PrefixDefault { get; set; }
        public ADFKeyCode Suffix1 { get; set; }
        public ADFKeyCode Suffix1Default { get; set; }
        public ADFKeyCode Suffix2 { get; set; }
        public ADFKeyCode Suffix2Default { get; set; }
        public void MemoryRefresh() { throw new NotImplementedException(); }
        public void SetADFSettingsWithoutReset(GlobalEnumerations.ADFSettings setting) { throw new NotImplementedException(); }
    }

    public class ADFRule : System.IComparable
    {
        public ADFRule(ref ADFGlobalData globalData, bool flag) { }
        public string Name { get; set; }
        public bool IsValid { get; set; }
        public bool IsSavedToLibrary { get; set; }
        public List<ADFAction> ADFActions { get; set; }
        public void EditAction(int index, ADFAction action) { throw new NotImplementedException(); }
        public ADFRule Clone() { throw new NotImplementedException(); }
        public int CompareTo(object obj) { throw new NotImplementedException(); }
    }

    public class ADFRuleSet
    {
        public ADFRuleSet(int id, string name, ref ADFGlobalData globalData) { }
        public string Name { get; set; }
        public List<ADFRule> Rules { get; set; }
    }
}
