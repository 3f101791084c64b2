/*
 * Exercises ADF rules and driver's-licence parsing through the shared ApplicationManager from
 * TestSetup. One test edits the rule library, so it first points the shared
 * ADFRuleMachine.Instance at a copy and restores the path in finally. Three tests import a
 * synthetic ADFTA plug-in built from DataFormatParameters and DataFormatCapabilities, open a
 * scanner from it, save a configuration and reopen it to check the settings survive. The other
 * three feed hand-written buffers straight to ADFRuleMachine or DLParsingCodec and check the
 * parsed objects, the buffers written back and the exceptions raised for malformed input.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DorriLia;
using NGADFMachine;
using NGDLParsingCodec;
using NGSolutionGlobals;
using Xunit;

namespace DorriLia.Tests
{
    /// <summary>
    /// ADF rules (the rule library, rule buffers) and driver's-licence parsing, through the started
    /// manager. Library rules are named "Rule &lt;guid&gt;" and removed again; the plug-in family is ADFTA.
    /// </summary>
    public class ADFTests
    {
        /// <summary>
        /// Joins the rule's ADFValues as decimals so a whole action list fits one assertion, e.g.
        /// actions 0x25, 0x21, 0x47 give "37,33,71".
        /// </summary>
        static string Actions(ADFRule rule)
        {
            return string.Join(",", rule.ADFActions.Select(a => a.ADFValue));
        }

        [Fact]
        public void RuleLibrarySavesExportsAndImportsRules()
        {
            ApplicationManager manager = TestSetup.Manager;
            Dictionary<int, ADFRule> library;
            // The real library must load before it is copied; library is reused as the out target
            // for every later load.
            Assert.Equal(GlobalEnumerations.IOReturnCodes.IOReturnCode_OK, manager.GetADFLibrary(out library));

            // The rest works on a copy of the library under the application data, which others share.
            string libraryPath = ADFRuleMachine.Instance.ADFLibraryPath;
            string folder = TestSetup.NewFolder();
            string copy = Path.Combine(folder, "ADF_RULE_LIBRARY.ADFLIB");
            // Turns backslashes into the platform separator so the copy also works where the
            // separator is '/'.
            File.Copy(libraryPath.Replace('\\', Path.DirectorySeparatorChar), copy);
            try
            {
                // Later library calls made without a path use ADFLibraryPath, so they now act on
                // the copy; the finally block puts the path back even when an assertion throws.
                ADFRuleMachine.Instance.ADFLibraryPath = copy;
                // A GUID suffix keeps the name unique among rules already in the library, so the
                // StartsWith filters below see only this test's rules.
                string name = "Rule " + Guid.NewGuid().ToString("N");
                ADFRule rule = manager.GetNewRule();
                rule.Name = name;
                ADFGlobalData globalData = ADFRuleMachine.Instance.InitialiseADF("1.1");
                rule.ADFActions.Add(globalData.ActionLibrary.GetActionByADFValue(0x25));
                rule.ADFActions.Add(globalData.ActionLibrary.GetActionByADFValue(0x21));
                ADFAction tab = globalData.ActionLibrary.GetActionByADFValue(0x47);
                // The chosen key is not checked below, as Actions compares ADFValues only.
                tab.SetCurrentValue(tab.KeyCodeList[9]);
                rule.ADFActions.Add(tab);

                Assert.Equal(GlobalEnumerations.ADFReturnCodes.ADFRC_OK, manager.SaveRuleToLibrary(rule));
                // A second save under the same name is refused, so Single below finds exactly one
                // rule.
                Assert.Equal(GlobalEnumerations.ADFReturnCodes.ADFRC_FailedSaveRuleNameAlreadyExits, manager.SaveRuleToLibrary(rule));
                Assert.Equal(GlobalEnumerations.IOReturnCodes.IOReturnCode_OK, manager.GetADFLibrary(out library));
                ADFRule saved = library.Values.Single(r => r.Name == name);
                // 0x25, 0x21 and 0x47 in decimal, in the order they were added.
                Assert.Equal("37,33,71", Actions(saved));
                Assert.True(saved.IsValid);

                string file = Path.Combine(folder, "rule.adf");
                Assert.Equal(GlobalEnumerations.IOReturnCodes.IOReturnCode_OK, manager.ExportADFRule(saved, file));
                Assert.Equal(GlobalEnumerations.IOReturnCodes.IOReturnCode_OK, manager.IsValidFile(file, GlobalEnumerations.FileTypes.ADF));
                // Across the two imports the library gains exactly one rule under this name, the
                // copy renamed with " (1)", as the next assertion shows.
                Assert.Equal(GlobalEnumerations.IOReturnCodes.IOReturnCode_OK, manager.ImportADFRule(file, false, out library));
                Assert.Equal(GlobalEnumerations.IOReturnCodes.IOReturnCode_OK, manager.ImportADFRule(file, true, out library));
                Assert.Equal(new[] { name, name + " (1)" }, library.Values.Select(r => r.Name).Where(n => n.StartsWith(name)).ToArray());
                // The next free suffix is chosen: with the name and "name (1)" taken, the answer
                // is "name (2)".
                Assert.Equal(name + " (2)", manager.GetNewADFRuleName(name, new ObservableCollection<ADFRule>(library.Values)));

                string exported = Path.Combine(folder, "rules.adflib");
                // Writes both of this test's rules to a separate library file, opened by path
                // further down.
                Assert.Equal(GlobalEnumerations.IOReturnCodes.IOReturnCode_OK,
                    manager.ExportADFLibrary(new ObservableCollection<ADFRule>(library.Values.Where(r => r.Name.StartsWith(name))), exported));
                // Saving the library without the original rule removes it from the copy, leaving
                // only the " (1)" rule.
                Assert.Equal(GlobalEnumerations.IOReturnCodes.IOReturnCode_OK,
                    manager.SaveADFLibrary(new ObservableCollection<ADFRule>(library.Values.Where(r => r.Name != name))));
                manager.GetADFLibrary(out library);
                Assert.Equal(new[] { name + " (1)" }, library.Values.Select(r => r.Name).Where(n => n.StartsWith(name)).ToArray());

                // A library file opened by its path gives its own rules, with the same error codes.
                Assert.Equal(GlobalEnumerations.IOReturnCodes.IOReturnCode_OK, manager.GetADFLibrary(out library, exported));
                // The exported file holds just the two rules written to it, in export order, each
                // with the same three actions.
                Assert.Equal(new[] { name, name + " (1)" }, library.Values.Select(r => r.Name).ToArray());
                Assert.Equal(new[] { "37,33,71", "37,33,71" }, library.Values.Select(Actions).ToArray());
                // A missing file gives InvalidPath whether it is passed as a path or set as
                // ADFLibraryPath.
                Assert.Equal(GlobalEnumerations.IOReturnCodes.IOReturnCode_File_InvalidPath, manager.GetADFLibrary(out library, file + ".missing"));
                ADFRuleMachine.Instance.ADFLibraryPath = file + ".missing";
                Assert.Equal(GlobalEnumerations.IOReturnCodes.IOReturnCode_File_InvalidPath, manager.GetADFLibrary(out library));
                // The file now exists but is not a library, so loading it fails with
                // LibraryLoadingFailed instead of InvalidPath.
                File.WriteAllText(file, "<scannerconfig />");
                Assert.Equal(GlobalEnumerations.IOReturnCodes.IOReturnCode_File_LibraryLoadingFailed, manager.GetADFLibrary(out library, file));
            }
            finally
            {
                // Restores the shared path so later tests read the real library.
                ADFRuleMachine.Instance.ADFLibraryPath = libraryPath;
            }
        }

        /// <summary>
        /// Parameter group of the synthetic plug-in: ADF rules (392), prefix/suffix choice (235),
        /// the suffix 1 and prefix group and key parameters, and the DL parsing switch (645) and
        /// rules (646), each with its default.
        /// </summary>
        const string DataFormatParameters =
            "<group name='FORMAT' title='Data formatting' ui-type='CATEGORY'>" +
            "<parameter id='392' title='ADF rules' ui-type='text' permission='R W P' value-type='A' data-type='A' default='0x00 ' />" +
            "<parameter id='235' title='Prefix/suffix' ui-type='text' permission='R W P' value-type='B' data-type='B' default='0' />" +
            "<parameter id='98' title='Suffix 1 group' ui-type='text' permission='R W P' value-type='A' data-type='B' default='0x07' />" +
            "<parameter id='104' title='Suffix 1 key' ui-type='text' permission='R W P' value-type='A' data-type='B' default='0x0D' />" +
            "<parameter id='99' title='Prefix group' ui-type='text' permission='R W P' value-type='A' data-type='B' default='0x01' />" +
            "<parameter id='105' title='Prefix key' ui-type='text' permission='R W P' value-type='A' data-type='B' default='0x24' />" +
            "<parameter id='645' title='DL parsing' ui-type='text' permission='R W P' value-type='B' data-type='B' default='1' />" +
            "<parameter id='646' title='DL parsing rules' ui-type='text' permission='R W P' value-type='A' data-type='A' " +
            "default='0xD0 0x00 0xD1 0x00 0x01 0x02 0x03 0x02 0x00 ' /></group>";

        /// <summary>
        /// Reports ADF version 1.1 with its buffer sizes and DLP version 1.8 with its buffer size;
        /// the DLP capability sits inside the outer ADF capability.
        /// </summary>
        const string DataFormatCapabilities =
            "<capabilities><capability id='ADF'>" +
            "<capability id='ADF'><attribute id='ADF-VERSION'>1.1</attribute><attribute id='BUFF-SIZE'>40</attribute>" +
            "<attribute id='ACTION-BUFF-SIZE-PER-RULE'>10</attribute><attribute id='CRITERIA-BUFF-SIZE-PER-RULE'>10</attribute></capability>" +
            "<capability id='DLP'><attribute id='DLP-VERSION'>1.8</attribute><attribute id='DLP-BUFF-SIZE'>30</attribute></capability>" +
            "</capability></capabilities>";

        [Fact]
        public void ConfigurationWithRulesReopensWithTheSameRules()
        {
            ApplicationManager manager = TestSetup.Manager;
            // The same five arguments are used by each plug-in test.
            ScannerPlugInVersion version = TestPlugins.Import("ADFTA", "ADFTA-M1", "01.00", "PADFAS00", DataFormatParameters, DataFormatCapabilities);
            Scanner scanner = manager.GetScanner(version);
            Assert.Equal(GlobalEnumerations.ScannerObjectStates.Valid, scanner.State);
            // Five rule sets, the same count GetADFRuleSets builds in the buffer test.
            Assert.Equal(5, scanner.ADFParameterCat.RuleSets.Count);
            Assert.Equal(7013, scanner.ADFParameterCat.Suffix1.KeyCodeASCII);
            Assert.Equal(1036, scanner.ADFParameterCat.Prefix.KeyCodeASCII);
            // Support, default state and date format are all read from the DL parsing parameter
            // defaults.
            Assert.True(scanner.DLParsingParameterCat.IsSupported);
            Assert.True(scanner.DLParsingParameterCat.IsDefault);
            Assert.Equal("MM/DD/YYYY", scanner.DLParsingParameterCat.DataFormatDisplay);

            ADFGlobalData globalData = scanner.ADFParameterCat.GlobalData;
            // Built on the scanner's own global data, so its actions come from the scanner's
            // action library.
            ADFRule rule = new ADFRule(ref globalData, false) { Name = "Data then key" };
            rule.ADFActions.Add(globalData.ActionLibrary.GetActionByADFValue(0x26));
            rule.ADFActions.Add(globalData.ActionLibrary.GetActionByADFValue(0x21));
            rule.ADFActions.Add(globalData.ActionLibrary.GetActionByADFValue(0x72));
            // The rule goes into set 1, which is where the reopened scanner is searched.
            scanner.ADFParameterCat.RuleSets[1].Rules.Add(rule);
            scanner.ADFParameterCat.ADFSetting = GlobalEnumerations.ADFSettings.Advanced;
            scanner.DLParsingParameterCat.Rules[0].RuleName = "Names";
            // The added rule gives the reopened list a second entry and makes the category differ
            // from its default.
            scanner.DLParsingParameterCat.Rules.Add(new DLParsingRule());

            string file = Path.Combine(TestSetup.NewFolder(), "rules.scncfg");
            Assert.Equal(GlobalEnumerations.IOReturnCodes.Success, manager.SaveScannerConfiguration(scanner, file));
            // Saving also writes the rule sets into parameter 392 of the scanner object, so the
            // buffer can be checked without reading the file.
            Assert.Equal("0x01 0x01 0x00 0x04 0x26 0x00 0x21 0x72 0x00 ", scanner.RawParameterDictionary["392"].CurrentValue.Value);

            Scanner reopened = manager.GetScanner(file, false);
            Assert.Equal(GlobalEnumerations.ScannerObjectStates.Valid, reopened.State);
            Assert.Equal(GlobalEnumerations.ADFSettings.Advanced, reopened.ADFParameterCat.ADFSetting);
            ADFRule again = reopened.ADFParameterCat.RuleSets[1].Rules.Single();
            Assert.Equal("Data then key", again.Name);
            // The prefix action is read back as the key the prefix parameters hold.
            Assert.Equal("38,33,65", Actions(again));
            // The rule added with no name comes back as "Untitled".
            Assert.Equal(new[] { "Names", "Untitled" }, reopened.DLParsingParameterCat.Rules.Select(r => r.RuleName).ToArray());
            Assert.False(reopened.DLParsingParameterCat.IsDefault);
        }

        [Fact]
        public void AppendAnEnterOrATabIsKeptWhenSavedAndReopened()
        {
            ApplicationManager manager = TestSetup.Manager;
            ScannerPlugInVersion version = TestPlugins.Import("ADFTA", "ADFTA-M1", "01.00", "PADFAS00", DataFormatParameters, DataFormatCapabilities);
            // Each setting gets its own scanner and folder, so the two round trips do not share
            // state.
            foreach (GlobalEnumerations.ADFSettings setting in new[] { GlobalEnumerations.ADFSettings.AppendAnEnter, GlobalEnumerations.ADFSettings.AppendTab })
            {
                Scanner scanner = manager.GetScanner(version);
                scanner.ADFParameterCat.ADFSetting = setting;
                string file = Path.Combine(TestSetup.NewFolder(), "append.scncfg");
                Assert.Equal(GlobalEnumerations.IOReturnCodes.Success, manager.SaveScannerConfiguration(scanner, file));
                // Read back as SuffixEnter / SuffixTab, the same settings.
                Assert.Equal(setting, manager.GetScanner(file, false).ADFParameterCat.ADFSetting);
            }
        }

        [Fact]
        public void PrefixSuffixChoiceIsKeptWhenReopenedAndSavedAgain()
        {
            ApplicationManager manager = TestSetup.Manager;
            ScannerPlugInVersion version = TestPlugins.Import("ADFTA", "ADFTA-M1", "01.00", "PADFAS00", DataFormatParameters, DataFormatCapabilities);
            string file = Path.Combine(TestSetup.NewFolder(), "prefix.scncfg");
            // The default configuration is saved only to get a valid file to edit.
            Assert.Equal(GlobalEnumerations.IOReturnCodes.Success, manager.SaveScannerConfiguration(manager.GetScanner(version), file));
            // A file with prefix and suffix 1 (235 = 5), as a scanner gives it.
            File.WriteAllText(file, Regex.Replace(File.ReadAllText(file), @"(<id>235</id>\s*<datatype>B</datatype>\s*<value>)0<", "${1}5<"));
            // Adds a self hash over the edited content before the file is reopened; AddSelfHash
            // must report success.
            Assert.True(NGValidator.Validator.AddSelfHash(file));
            Scanner scanner = manager.GetScanner(file, false);
            Assert.Equal(GlobalEnumerations.PrefixSuffixSettings.PrefixAndSuffix1, scanner.ADFParameterCat.PrefixSuffixSetting);

            // Saving the reopened scanner must write 235 back as "5" rather than its default "0".
            Assert.Equal(GlobalEnumerations.IOReturnCodes.Success, manager.SaveScannerConfiguration(scanner, file));
            Assert.Equal("5", manager.GetScanner(file, false).RawParameterDictionary["235"].CurrentValue.Value);
        }

        [Fact]
        public void RuleBuffersFollowTheDefinitionAndTheScannerSizes()
        {
            // Only the call's effect on the manager matters here; the new rule is discarded before
            // the machine is used directly.
            TestSetup.Manager.GetNewRule();
            ADFRuleMachine machine = ADFRuleMachine.Instance;
            // Version 1.0 with an empty list and the sizes 4, 2 and 11; the rule-length checks at
            // the end of this test run against this global data.
            ADFGlobalData globalData = machine.InitialiseADF("1.0", new List<string>(), 4, 2, 11);
            // The append-an-enter buffer parses into five sets, with a single rule in set 0.
            Dictionary<int, ADFRuleSet> ruleSets = machine.GetADFRuleSets(globalData.AppendAnEnterADFBuffer, ref globalData);
            Assert.Equal(5, ruleSets.Count);
            ADFRule enter = ruleSets[0].Rules.Single();
            Assert.Equal("33,71", Actions(enter));
            Assert.Equal(7013, enter.ADFActions[1].KeyCodeList[13].KeyCodeASCII);
            // Round trip: the sets written back as an NGenADFBondBuffer give the same string that
            // was parsed.
            Assert.Equal(globalData.AppendAnEnterADFBuffer, machine.GetADFBuffer(ruleSets, GlobalEnumerations.ADFBufferType.NGenADFBondBuffer));

            // Each of these four hand-written buffers breaks the definition or the sizes given to
            // InitialiseADF and is refused with FormatException.
            Assert.Throws<FormatException>(() => machine.GetADFRuleSets("0x01 0x00 0x00 0x02 0x47 0x0A 0x00 ", ref globalData));
            Assert.Throws<FormatException>(() => machine.GetADFRuleSets("0x01 0x00 0x00 0x01 0x26 0x05 0x00 ", ref globalData));
            Assert.Throws<FormatException>(() => machine.GetADFRuleSets("0x01 0x09 0x00 0x01 0x21 0x00 ", ref globalData));
            Assert.Throws<FormatException>(() => machine.GetADFRuleSets("0x01 0x00 0x00 0x03 0x21 ", ref globalData));

            // This buffer parses, but the rule it gives set 3 is not valid.
            ruleSets = machine.GetADFRuleSets("0x01 0x02 0x01 0x10 0x01 0x25 0x01 0x03 0x00 0x00 0x01 0x04 0x00 0x01 0x21 0x00 ", ref globalData);
            ADFRule empty = ruleSets[3].Rules.Single();
            Assert.False(empty.IsValid);
            // While a rule is invalid no bond buffer is written; the call throws instead.
            Assert.Throws<InvalidOperationException>(() => machine.GetADFBuffer(ruleSets, GlobalEnumerations.ADFBufferType.NGenADFBondBuffer));
            ADFParaCat category = new ADFParaCat(globalData) { RuleSets = ruleSets };
            // After MemoryRefresh, set 2's rule is valid, set 4's rule is not, and the bond buffer
            // below can be written, which failed before the refresh.
            category.MemoryRefresh();
            Assert.True(ruleSets[2].Rules[0].IsValid);
            Assert.False(ruleSets[4].Rules[0].IsValid);
            Assert.Equal("0x01 0x02 0x01 0x10 0x01 0x25 0x00 ", machine.GetADFBuffer(ruleSets, GlobalEnumerations.ADFBufferType.NGenADFBondBuffer));
            // The expanded form with attributes, parsed back, holds three rules across all sets.
            Assert.Equal(3, machine.GetADFRuleSets(machine.GetADFBuffer(ruleSets, GlobalEnumerations.ADFBufferType.ExpandedRulesWithAttributes), ref globalData).Values.Sum(set => set.Rules.Count));

            // Validity follows the rule's length: with two more actions the rule still passes, and
            // a third one fails it.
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
            // Built from an empty Parameter, DLP 1.8 global data and a size of 100.
            DLParsingParaCat category = new DLParsingParaCat(new Parameter(), DLParsingCodec.GetDLParsingGlobalData("1.8"), 100);
            // This buffer becomes the stored default that IsDefault and ResetToDefaults compare
            // against.
            DLParsingCodec.SetDefault(category, "0xD0 0x02 0x01 0x02 0x02 0x03 0x00");
            Assert.True(category.IsSupported);
            Assert.True(category.IsDefault);
            Assert.Equal("YYYY/MM/DD", category.DataFormatDisplay);
            Assert.Equal("M/F", category.GenderOption.Name);

            // Loading a different buffer changes the rule count, date format and gender option and
            // clears IsDefault.
            DLParsingCodec.DLPBufferToDLPDom(ref category, "0xD1 0x01 0x01 0x01 0x05 0x01 0x00 0x00 ");
            Assert.False(category.IsDefault);
            Assert.Equal(2, category.Rules.Count);
            Assert.Equal("MM/DD/YYYY", category.DataFormatDisplay);
            Assert.Equal("1/2", category.GenderOption.Name);

            // Restores the rules, date format and gender option stored by SetDefault.
            manager.ResetToDefaults(category);
            Assert.True(category.IsDefault);
            Assert.Single(category.Rules);
            Assert.Equal("YYYY/MM/DD", category.DataFormatDisplay);
            Assert.Equal("M/F", category.GenderOption.Name);
            string buffer;
            DLParsingCodec.DLPDomToDLPBuffer(category, out buffer);
            // The written buffer differs from the string given to SetDefault, even though the
            // category reports IsDefault.
            Assert.Equal("0xD0 0x02 0xD1 0x00 0x01 0x02 0x02 0x03 0x00 ", buffer);
        }

        [Fact]
        public void DLParsingBuffersThatBreakTheDefinitionOrTheSizeAreRefused()
        {
            // A size of 6 here, against 100 in the reset test.
            DLParsingParaCat category = new DLParsingParaCat(new Parameter(), DLParsingCodec.GetDLParsingGlobalData("1.0"), 6);
            DLParsingCodec.SetDefault(category, "0x01 0x02 0x02 0x03 0x00");
            // Each malformed buffer throws FormatException, and the category is still default
            // afterwards, so a refused buffer leaves it unchanged.
            Assert.Throws<FormatException>(() => DLParsingCodec.DLPBufferToDLPDom(ref category, "0xD0 0x01 0x00"));
            Assert.Throws<FormatException>(() => DLParsingCodec.DLPBufferToDLPDom(ref category, "0x01 0x01 0x33 0x00"));
            Assert.Throws<FormatException>(() => DLParsingCodec.DLPBufferToDLPDom(ref category, "0x01 0x03 0x02 0x03"));
            Assert.True(category.IsDefault);
            // A DLP version with no definition throws ArgumentException.
            Assert.Throws<ArgumentException>(() => DLParsingCodec.GetDLParsingGlobalData("9.9"));

            // This buffer parses without an exception, yet writing the category back gives an
            // empty string, which the test asserts.
            DLParsingCodec.DLPBufferToDLPDom(ref category, "0x01 0x02 0x02 0x03 0x01 0x01 0x05 0x00");
            string buffer;
            DLParsingCodec.DLPDomToDLPBuffer(category, out buffer);
            Assert.Equal("", buffer);
            // With no parameter and no global data the category reports IsSupported as false.
            Assert.False(new DLParsingParaCat(null, null, 100).IsSupported);
        }
    }
}
