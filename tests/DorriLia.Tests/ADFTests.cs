using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using DorriLia;
using NGADFMachine;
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
    }
}
