using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using DorriLia;
using NGADFMachine;
using NGDLParsingCodec;
using NGSolutionGlobals;
using Xunit;

namespace DorriLia.Tests
{
    public class ADFTests
    {
        static ADFRule NewRule(ApplicationManager manager, string name, params int[] actionValues)
        {
            ADFRule rule = manager.GetNewRule();
            rule.Name = name;
            ADFGlobalData globalData = ADFRuleMachine.Instance.InitialiseADF("1.1");
            foreach (int value in actionValues)
            {
                rule.ADFActions.Add(globalData.ActionLibrary.GetActionByADFValue(value));
            }
            return rule;
        }

        static string Actions(ADFRule rule)
        {
            return string.Join(",", rule.ADFActions.Select(a => a.ADFValue));
        }

        [Fact]
        public void RuleLibrarySavesExportsAndImportsRules()
        {
            ApplicationManager manager = TestSetup.Manager;
            string name = "Rule " + Guid.NewGuid().ToString("N");
            ADFRule rule = NewRule(manager, name, 0x25, 0x21);
            ADFGlobalData globalData = ADFRuleMachine.Instance.InitialiseADF("1.1");
            ADFAction tab = globalData.ActionLibrary.GetActionByADFValue(0x47);
            tab.SetCurrentValue(tab.KeyCodeList[9]);
            rule.ADFActions.Add(tab);

            Assert.Equal(GlobalEnumerations.ADFReturnCodes.ADFRC_OK, manager.SaveRuleToLibrary(rule));
            Assert.Equal(GlobalEnumerations.ADFReturnCodes.ADFRC_FailedSaveRuleNameAlreadyExits, manager.SaveRuleToLibrary(rule));

            Dictionary<int, ADFRule> library;
            Assert.Equal(GlobalEnumerations.IOReturnCodes.IOReturnCode_OK, manager.GetADFLibrary(out library));
            ADFRule saved = library.Values.Single(r => r.Name == name);
            Assert.Equal("37,33,71", Actions(saved));
            Assert.True(saved.IsValid);

            string folder = TestSetup.NewFolder();
            string file = Path.Combine(folder, "rule.adf");
            Assert.Equal(GlobalEnumerations.IOReturnCodes.IOReturnCode_OK, manager.ExportADFRule(saved, file));
            Dictionary<int, ADFRule> unused;
            Assert.Equal(GlobalEnumerations.IOReturnCodes.IOReturnCode_OK, manager.ImportADFRule(file, false, out unused));
            Assert.Equal(GlobalEnumerations.IOReturnCodes.IOReturnCode_OK, manager.ImportADFRule(file, true, out unused));
            manager.GetADFLibrary(out library);
            Assert.Equal(new[] { name, name + " (1)" }, library.Values.Select(r => r.Name).Where(n => n.StartsWith(name)).ToArray());
            Assert.Equal(name + " (2)", manager.GetNewADFRuleName(name, new ObservableCollection<ADFRule>(library.Values)));

            ObservableCollection<ADFRule> mine = new ObservableCollection<ADFRule>(library.Values.Where(r => r.Name.StartsWith(name)));
            string libraryFile = Path.Combine(folder, "rules.adflib");
            Assert.Equal(GlobalEnumerations.IOReturnCodes.IOReturnCode_OK, manager.ExportADFLibrary(mine, libraryFile));
            Assert.Equal(GlobalEnumerations.IOReturnCodes.IOReturnCode_OK,
                manager.SaveADFLibrary(new ObservableCollection<ADFRule>(library.Values.Where(r => !r.Name.StartsWith(name)))));
            manager.GetADFLibrary(out library);
            Assert.DoesNotContain(library.Values, r => r.Name.StartsWith(name));

            string libraryPath = ADFRuleMachine.Instance.ADFLibraryPath;
            try
            {
                ADFRuleMachine.Instance.ADFLibraryPath = libraryFile;
                manager.GetADFLibrary(out library);
                Assert.Equal(new[] { "37,33,71", "37,33,71" }, library.Values.Select(Actions).ToArray());
                ADFRuleMachine.Instance.ADFLibraryPath = file + ".missing";
                Assert.Equal(GlobalEnumerations.IOReturnCodes.IOReturnCode_File_InvalidPath, manager.GetADFLibrary(out library));
                File.WriteAllText(file, "<scannerconfig />");
                ADFRuleMachine.Instance.ADFLibraryPath = file;
                Assert.Equal(GlobalEnumerations.IOReturnCodes.IOReturnCode_File_LibraryLoadingFailed, manager.GetADFLibrary(out library, file));
            }
            finally
            {
                ADFRuleMachine.Instance.ADFLibraryPath = libraryPath;
            }
        }

        [Fact]
        public void RuleBuffersFollowTheDefinitionAndTheScannerSizes()
        {
            TestSetup.Manager.GetNewRule();
            ADFRuleMachine machine = ADFRuleMachine.Instance;
            ADFGlobalData globalData = machine.InitialiseADF("1.0", new List<string>(), 4, 2, 11);
            Dictionary<int, ADFRuleSet> ruleSets = machine.GetADFRuleSets(globalData.AppendAnEnterADFBuffer, ref globalData);
            Assert.Equal(5, ruleSets.Count);
            ADFRule enter = ruleSets[0].Rules.Single();
            Assert.Equal("33,71", Actions(enter));
            Assert.Equal(7013, enter.ADFActions[1].KeyCodeList[13].KeyCodeASCII);
            Assert.Equal(globalData.AppendAnEnterADFBuffer, machine.GetADFBuffer(ruleSets, GlobalEnumerations.ADFBufferType.NGenADFBondBuffer));

            Assert.Throws<FormatException>(() => machine.GetADFRuleSets("0x01 0x00 0x00 0x02 0x47 0x0A 0x00 ", ref globalData));
            Assert.Throws<FormatException>(() => machine.GetADFRuleSets("0x01 0x00 0x00 0x01 0x26 0x05 0x00 ", ref globalData));
            Assert.Throws<FormatException>(() => machine.GetADFRuleSets("0x01 0x09 0x00 0x01 0x21 0x00 ", ref globalData));
            Assert.Throws<FormatException>(() => machine.GetADFRuleSets("0x01 0x00 0x00 0x03 0x21 ", ref globalData));

            ruleSets = machine.GetADFRuleSets("0x01 0x02 0x01 0x10 0x01 0x25 0x01 0x03 0x00 0x00 0x01 0x04 0x00 0x01 0x21 0x00 ", ref globalData);
            ADFRule empty = ruleSets[3].Rules.Single();
            Assert.False(empty.IsValid);
            Assert.Throws<InvalidOperationException>(() => machine.GetADFBuffer(ruleSets, GlobalEnumerations.ADFBufferType.NGenADFBondBuffer));
            ADFParaCat category = new ADFParaCat(globalData) { RuleSets = ruleSets };
            category.MemoryRefresh();
            Assert.True(ruleSets[2].Rules[0].IsValid);
            Assert.False(ruleSets[4].Rules[0].IsValid);
            Assert.Equal("0x01 0x02 0x01 0x10 0x01 0x25 0x00 ", machine.GetADFBuffer(ruleSets, GlobalEnumerations.ADFBufferType.NGenADFBondBuffer));
            Assert.Equal(3, machine.GetADFRuleSets(machine.GetADFBuffer(ruleSets, GlobalEnumerations.ADFBufferType.ExpandedRulesWithAttributes), ref globalData).Values.Sum(set => set.Rules.Count));

            ruleSets[2].Rules[0].ADFActions.Add(globalData.ActionLibrary.GetActionByADFValue(0x22));
            ruleSets[2].Rules[0].ADFActions.Add(globalData.ActionLibrary.GetActionByADFValue(0x21));
            Assert.True(ruleSets[2].Rules[0].IsValid);
            ruleSets[2].Rules[0].ADFActions.Add(globalData.ActionLibrary.GetActionByADFValue(0x21));
            Assert.False(ruleSets[2].Rules[0].IsValid);
        }

        [Fact]
        public void ResetToDefaultsPutsTheDLParsingCategoryBackToItsDefaults()
        {
            ApplicationManager manager = TestSetup.Manager;
            DLParsingParaCat category = new DLParsingParaCat(new Parameter(), DLParsingCodec.GetDLParsingGlobalData("1.8"), 100);
            DLParsingCodec.SetDefault(category, "0xD0 0x02 0x01 0x02 0x02 0x03 0x00");
            Assert.True(category.IsSupported);
            Assert.True(category.IsDefault);
            Assert.Equal("YYYY/MM/DD", category.DataFormatDisplay);
            Assert.Equal("M/F", category.GenderOption.Name);

            DLParsingCodec.DLPBufferToDLPDom(ref category, "0xD1 0x01 0x01 0x01 0x05 0x01 0x00 0x00 ");
            Assert.False(category.IsDefault);
            Assert.Equal(2, category.Rules.Count);
            Assert.Equal("MM/DD/YYYY", category.DataFormatDisplay);
            Assert.Equal("1/2", category.GenderOption.Name);

            manager.ResetToDefaults(category);
            Assert.True(category.IsDefault);
            Assert.Single(category.Rules);
            Assert.Equal("YYYY/MM/DD", category.DataFormatDisplay);
            Assert.Equal("M/F", category.GenderOption.Name);
            string buffer;
            DLParsingCodec.DLPDomToDLPBuffer(category, out buffer);
            Assert.Equal("0xD0 0x02 0xD1 0x00 0x01 0x02 0x02 0x03 0x00 ", buffer);
        }

        [Fact]
        public void DLParsingBuffersThatBreakTheDefinitionOrTheSizeAreRefused()
        {
            DLParsingParaCat category = new DLParsingParaCat(new Parameter(), DLParsingCodec.GetDLParsingGlobalData("1.0"), 6);
            DLParsingCodec.SetDefault(category, "0x01 0x02 0x02 0x03 0x00");
            Assert.Throws<FormatException>(() => DLParsingCodec.DLPBufferToDLPDom(ref category, "0xD0 0x01 0x00"));
            Assert.Throws<FormatException>(() => DLParsingCodec.DLPBufferToDLPDom(ref category, "0x01 0x01 0x33 0x00"));
            Assert.Throws<FormatException>(() => DLParsingCodec.DLPBufferToDLPDom(ref category, "0x01 0x03 0x02 0x03"));
            Assert.True(category.IsDefault);
            Assert.Throws<ArgumentException>(() => DLParsingCodec.GetDLParsingGlobalData("9.9"));

            DLParsingCodec.DLPBufferToDLPDom(ref category, "0x01 0x02 0x02 0x03 0x01 0x01 0x05 0x00");
            string buffer;
            DLParsingCodec.DLPDomToDLPBuffer(category, out buffer);
            Assert.Equal("", buffer);
            Assert.False(new DLParsingParaCat(null, null, 100).IsSupported);
        }
    }
}
