/*
 * Tests the plug-in repository through the shared started manager. Plug-in files built by
 * TestPlugins are imported and their versions looked up by model, firmware, secondary model and
 * revision. The tests check that a refresh drops a plug-in whose folder was moved away, rebuild
 * the image table, and save and reopen scanner configurations. They also cover plug-in and
 * firmware comparisons and encoding and decoding Synapse cable buffers. Each test imports its own
 * family, so lookups by model see only that test's versions. Files are written to folders from
 * TestSetup.NewFolder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using NGSolutionGlobals;
using NGValidator;
using Xunit;

namespace DorriLia.Tests
{
    /// <summary>
    /// The plug-in repository, scanner configurations and Synapse cable buffers, through the
    /// started manager. Plug-ins are of the families PLGT* (own to these tests).
    /// </summary>
    public class PluginTests
    {
        /// <summary>
        /// Each access returns the one TestSetup.Manager, so imports from every test stay in the
        /// same repository.
        /// </summary>
        private ApplicationManager Manager
        {
            get { return TestSetup.Manager; }
        }

        [Fact]
        public void ImportedPluginIsListedAndFound()
        {
            // Declares secondary model PLGTA-S1 with firmware PBBBBS00, which the combined lookups
            // below match against.
            string secondary = "<models><model>PLGTA-S1</model></models><firmware-components><component model='PLGTA-S1'>PBBBBS00</component></firmware-components>";
            ScannerPlugInVersion version = TestPlugins.Import("PLGTA", "PLGTA-M1", "01.00", "PAAAAS00", TestPlugins.SampleParameters, secondary, "UPGRADEDOWNGRADE");
            // M2 differs from M1 in model, firmware and last argument; the latest combined lookup
            // for M2 with PLGTA-S1 must return it.
            ScannerPlugInVersion rsm = TestPlugins.Import("PLGTA", "PLGTA-M2", "01.00", "PAAABS00", TestPlugins.SampleParameters, secondary, "RSMUpgradeAllowed");
            // FullNameEx joins family, model and revision with dashes.
            Assert.Equal("PLGTA-PLGTA-M1-01.00", version.FullNameEx);

            Assert.Contains("PLGTA", Manager.GetOfflineScannerList().Keys);
            Assert.Contains("PLGTA", Manager.GetOfflineSMSScannerList().Keys);
            Assert.Equal("PLGTA", Manager.GetScannerModel("PLGTA-M1").BaseModel);
            Assert.Equal(version.FullNameEx, Manager.GetScannerPluginVersion("PLGTA-M1", "PAAAAS00").FullNameEx);
            // Passing "" as the third argument gives the same version as the two-argument
            // overload.
            Assert.Equal(version.FullNameEx, Manager.GetScannerPluginVersion("PLGTA-M1", "PAAAAS00", "").FullNameEx);
            // An unknown firmware yields a version object with IsAvailable false, which this reads
            // without a null check.
            Assert.False(Manager.GetScannerPluginVersion("PLGTA-M1", "PZZZZS00").IsAvailable);
            Assert.Equal(version.FullNameEx, Manager.GetCombinedScannerPluginVersion("PLGTA-M1", "PAAAAS00", "", "PLGTA-S1", "PBBBBS00", 0).FullNameEx);
            Assert.Equal(version.FullNameEx, Manager.GetLatestScannerPluginVersion("PLGTA-M1").FullNameEx);
            Assert.Equal(rsm.FullNameEx, Manager.GetLatestCombinedScannerPluginVersion("PLGTA-M2", "PLGTA-S1").FullNameEx);
            // FullName is FullNameEx without the revision.
            Assert.Equal("PLGTA-PLGTA-M1", Manager.GetPlugin("PLGTA-M1").FullName);
            Assert.Equal("PLGTA-PLGTA-M1", Manager.GetPlugin("PLGTA-M1", "PAAAAS00").FullName);
            Assert.Single(Manager.GetPluginList("PLGTA-M1"));

            // The report is written, then opened in an editor, which may fail here.
            string folder = Paths.ScannerPluginListPath.Replace('\\', Path.DirectorySeparatorChar);
            // Comparing the folder's files before and after finds the one new report whatever its
            // name; Single fails if none or several appear. Backslashes are swapped for the
            // platform's separator.
            string[] before = Directory.GetFiles(folder);
            Manager.ShowPluginList();
            string report = Directory.GetFiles(folder).Except(before).Single();
            Assert.Contains("PLGTA-PLGTA-M1-01.00  (Firmware: PAAAAS00)", File.ReadAllText(report));

            // A plug-in taken out of the plug-in folder leaves the lists on a refresh, and comes back with the next.
            string installed = Path.GetDirectoryName(rsm.FilePaths[GlobalEnumerations.ScannerPluginFileTypes.CONFIGXML].Replace('\\', Path.DirectorySeparatorChar));
            // aside is a new folder under the install folder's grandparent, so the move takes the
            // plug-in out of the folder the refresh reads.
            string aside = Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(installed)), Guid.NewGuid().ToString("N"));
            Directory.Move(installed, aside);
            Manager.RefreshPluginList();
            Assert.False(Manager.GetScannerPluginVersion(rsm.FullNameEx).IsAvailable);
            // Moving it back before the next refresh leaves the plug-in available to later tests
            // on the shared manager.
            Directory.Move(aside, installed);
            Manager.RefreshPluginList();
            Assert.True(Manager.GetScannerPluginVersion(rsm.FullNameEx).IsAvailable);
        }

        [Fact]
        public void LatestVersionIsTheNewestRevision()
        {
            string secondary = "<models><model>PLGTH-S1</model></models>";
            // Each pass imports M1 at the given revision and M2 at "02" plus its tail, so "01.00"
            // gives "02.00" and "01.10" gives "02.10".
            foreach (string revision in new[] { "01.00", "01.10" })
            {
                TestPlugins.Import("PLGTH", "PLGTH-M1", revision, "PHHHHS00", TestPlugins.SampleParameters, "", "UPGRADEDOWNGRADE");
                TestPlugins.Import("PLGTH", "PLGTH-M2", "02" + revision.Substring(2), "PHHHIS00", TestPlugins.SampleParameters, secondary, "RSMUpgradeAllowed");
            }
            Assert.Equal("01.10", Manager.GetLatestScannerPluginVersion("PLGTH-M1").Revision);
            Assert.Equal("02.10", Manager.GetLatestCombinedScannerPluginVersion("PLGTH-M2", "PLGTH-S1").Revision);
        }

        [Fact]
        public void PluginImagesAreReadFromTheRepository()
        {
            // The image's type and key become the table key type + "/" + key.
            TestPlugins.Import("PLGTI", "PLGTI-M1", "01.00", "PIIIIS00", TestPlugins.SampleParameters,
                "<images><image type='NGImageType_CONFBC' key='PLGTI'>AAAA</image></images>");
            // A new start has no image table until the plug-ins are read.
            FieldInfo table = typeof(Images).GetField("_ImageDictionary", BindingFlags.NonPublic | BindingFlags.Static);
            // Reflection clears the private static table, so only the refresh below can refill it.
            table.SetValue(null, null);
            Manager.RefreshPluginList();
            Assert.Equal("AAAA", ((Dictionary<string, string>)table.GetValue(null))["NGImageType_CONFBC/PLGTI"]);
        }

        [Fact]
        public void TextValueIsSavedPaddedToItsPatternAndReopensAsItWas()
        {
            // Parameter 700 carries a pattern, under key 999, allowing up to ten upper-case
            // letters, digits and spaces.
            string text = "<group name='HOST' title='Host' ui-type='CATEGORY'>" +
                "<parameter id='700' title='Host name' ui-type='text' permission='R W P' value-type='S' data-type='S' default=''>" +
                "<value key='999'>^[A-Z0-9 ]{0,10}$</value></parameter></group>";
            ScannerPlugInVersion version = TestPlugins.Import("PLGTJ", "PLGTJ-M1", "01.00", "PJJJJS00", TestPlugins.SampleParameters + text);
            Scanner scanner = Manager.GetScanner(version);
            scanner.RawParameterDictionary["700"].SetCurrentValue("HOST A");
            string file = Path.Combine(TestSetup.NewFolder(), "host.scncfg");
            // The second round saves the reopened scanner, so the value must survive save, reopen
            // and save again.
            for (int round = 0; round < 2; round++)
            {
                Assert.Equal(GlobalEnumerations.IOReturnCodes.Success, Manager.SaveScannerConfiguration(scanner, file));
                // "HOST A" is six characters; four spaces pad it to ten, the pattern's upper
                // bound, followed by a quote.
                Assert.Contains("<value>HOST A    '</value>", File.ReadAllText(file));
                scanner = Manager.GetScanner(file, false);
                // Reopening gives back the unpadded "HOST A".
                Assert.Equal("HOST A", scanner.RawParameterDictionary["700"].CurrentValue.Value);
            }
        }

        [Fact]
        public void CorruptPluginFileIsRefused()
        {
            string file = Path.Combine(TestSetup.NewFolder(), "broken.scnplg");
            // Plain text content, so the file cannot be read as a plug-in archive.
            File.WriteAllText(file, "not a zip");
            Assert.True(Validator.AddSelfHash(file));
            string name;
            // With its self-hash added, the import still returns PluginFileCorrupted, and name is
            // the file's name.
            Assert.Equal(GlobalEnumerations.IOReturnCodes.PluginFileCorrupted, Manager.ImportPlugin(file, out name));
            Assert.Equal("broken.scnplg", name);
        }

        [Fact]
        public void SecondImportOfSameVersionClashes()
        {
            ScannerPlugInVersion version = TestPlugins.Import("PLGTB", "PLGTB-M1", "01.00", "PCCCCS00");
            // Build writes the same family, model, revision and firmware to a file without
            // importing it.
            string file = TestPlugins.Build(TestSetup.NewFolder(), "PLGTB", "PLGTB-M1", "01.00", "PCCCCS00", TestPlugins.SampleParameters);
            string name, firmware;
            // Importing that file clashes, and the out values name the version already in the
            // repository.
            Assert.Equal(GlobalEnumerations.IOReturnCodes.PluginNameStructFileConflict, Manager.ImportPlugin(file, out name, out firmware));
            Assert.Equal(version.FullNameEx, name);
            Assert.Equal("PCCCCS00", firmware);
        }

        /// <summary>
        /// Appended to the plug-in configuration: two programming barcode kinds with their per-page
        /// and character-length limits.
        /// </summary>
        private const string Barcodes = "<programming-barcodes>" +
            "<programming-barcode id='PBC-CODE128' max-barcodes-per-page='4' max-char-length='20' />" +
            "<programming-barcode id='PBC-PDF417' max-barcodes-per-page='2' max-char-length='1000' /></programming-barcodes>";

        [Fact]
        public void SavedConfigurationReopensWithItsValues()
        {
            ScannerPlugInVersion version = TestPlugins.Import("PLGTC", "PLGTC-M1", "01.00", "PDDDDS00", TestPlugins.SampleParameters, Barcodes);
            Scanner scanner = Manager.GetScanner(version);
            Assert.Equal(GlobalEnumerations.ScannerObjectStates.Valid, scanner.State);
            // A new scanner from this plug-in has configuration options 100302 and 100300 both at
            // "2".
            Assert.Equal("2", scanner.ConfigOptionsDictionary["100302"].CurrentValue.Value);
            Assert.Equal("2", scanner.ConfigOptionsDictionary["100300"].CurrentValue.Value);
            scanner.RawParameterDictionary["1"].SetCurrentValue("2");
            scanner.RawParameterDictionary["2"].SetCurrentValue("0");
            scanner.RawParameterDictionary["300"].SetCurrentValue("250");
            scanner.ConfigName = "Counter";
            scanner.ConfigFileVersion = "3";
            scanner.Notes = "till 2";

            string file = Path.Combine(TestSetup.NewFolder(), "counter.scncfg");
            Assert.Equal(GlobalEnumerations.IOReturnCodes.Success, Manager.SaveScannerConfiguration(scanner, file));
            // The saved file must pass the validator before it is reopened.
            Assert.True(Validator.CheckValidity(file));
            Scanner reopened = Manager.GetScanner(file, true);
            Assert.Equal(GlobalEnumerations.PluginStates.Exist, reopened.PluginState);
            Assert.Equal(version.FullNameEx, reopened.Plugin.FullNameEx);
            Assert.Equal(new[] { "Counter", "3", "till 2" }, new[] { reopened.ConfigName, reopened.ConfigFileVersion, reopened.Notes });
            Assert.Equal(new[] { "2", "0", "250" }, new[] { "1", "2", "300" }.Select(id => reopened.RawParameterDictionary[id].CurrentValue.Value));
            // The one-argument GetScanner overload also reads option 100302 back as "2".
            Assert.Equal("2", Manager.GetScanner(file).ConfigOptionsDictionary["100302"].CurrentValue.Value);

            // This overload saves without a path argument and returns the path it wrote.
            Assert.True(File.Exists(Manager.SaveScannerConfiguration(reopened)));
            Scanner clone;
            Assert.True(Manager.CloneScanner(reopened, out clone));
            Assert.Equal("250", clone.RawParameterDictionary["300"].CurrentValue.Value);
            // GetImageSettingsOnly leaves the clone with only the IMAGING group.
            Manager.GetImageSettingsOnly(clone);
            Assert.Equal(new[] { "IMAGING" }, clone.RawParameterGroups.Keys);
            Assert.True(File.Exists(Manager.SaveScannerConfigurationImageSettings(reopened)));
            // Saving only the image settings also cuts the saved scanner itself down to IMAGING.
            Assert.Equal(new[] { "IMAGING" }, reopened.RawParameterGroups.Keys);
        }

        [Fact]
        public void ConfigurationOfAnotherRevisionOpensWithTheLocalPlugin()
        {
            ScannerPlugInVersion version = TestPlugins.Import("PLGTD", "PLGTD-M1", "01.00", "PEEEES00");
            // Reopen rewrites the plug-in name in a saved file: a lower revision gives
            // UpdatedImported, a higher one SetPluginInConfig, and an unknown family
            // NGPluginNotAvailable.
            Assert.Equal(GlobalEnumerations.PluginStates.UpdatedImported, Reopen(version, "PLGTD-PLGTD-M1-00.90").PluginState);
            Assert.Equal(GlobalEnumerations.PluginStates.SetPluginInConfig, Reopen(version, "PLGTD-PLGTD-M1-01.10").PluginState);
            Assert.Equal(GlobalEnumerations.ScannerObjectStates.NGPluginNotAvailable, Reopen(version, "PLGTZ-PLGTZ-M1-01.00").State);
            // A path with no file gives state FileNotFoundInRSMFile.
            Assert.Equal(GlobalEnumerations.ScannerObjectStates.FileNotFoundInRSMFile, Manager.GetScanner(Path.Combine(TestSetup.NewFolder(), "none.scncfg")).State);
        }

        private Scanner Reopen(ScannerPlugInVersion version, string pluginName)
        {
            string file = Path.Combine(TestSetup.NewFolder(), "other.scncfg");
            Assert.Equal(GlobalEnumerations.IOReturnCodes.Success, Manager.SaveScannerConfiguration(Manager.GetScanner(version), file));
            // The edit changes the file's content, so its self-hash is added anew before
            // reopening.
            File.WriteAllText(file, File.ReadAllText(file).Replace(version.FullNameEx, pluginName));
            Assert.True(Validator.AddSelfHash(file));
            return Manager.GetScanner(file);
        }

        [Fact]
        public void PluginVersionsCompareByRevisionThenBuild()
        {
            ScannerPlugInVersion version = TestPlugins.Import("PLGTE", "PLGTE-M1", "01.00", "PFFFFS00");
            Scanner scanner = Manager.GetScanner(version);
            // Same family, model and revision as the import, but build 2.
            ScannerPlugInVersion newer = new ScannerPlugInVersion() { Family = "PLGTE", Name = "PLGTE-M1", Revision = "01.00", Build = 2, IsAvailable = true };
            Assert.Equal(GlobalEnumerations.ConfigurationCompatibilities.CFEqCFIsQuiteSufficice, Manager.PluginScannerCompatibility(version, scanner));
            // The same revision with a higher build is rated CFNotEqCFIsInsuffice.
            Assert.Equal(GlobalEnumerations.ConfigurationCompatibilities.CFNotEqCFIsInsuffice, Manager.PluginScannerCompatibility(newer, scanner));
            newer.Revision = "00.99";
            // A lower revision is rated CFEqCFIsQuiteSufficice even with build 2.
            Assert.Equal(GlobalEnumerations.ConfigurationCompatibilities.CFEqCFIsQuiteSufficice, Manager.PluginScannerCompatibility(newer, scanner));
            Assert.Equal(GlobalEnumerations.FirmwareCompareReturnCodes.NewerImage, Manager.CompareFirmware("PFFFFS02", "PFFFFS01"));
            // Firmware ending S20 compares as newer than S11, as S02 does against S01.
            Assert.Equal(GlobalEnumerations.FirmwareCompareReturnCodes.NewerImage, Manager.CompareFirmware("PFFFFS20", "PFFFFS11"));
        }

        [Fact]
        public void HexBuffersFollowTheCablesAndTheAppendSetting()
        {
            // Four text parameters of value type A, one per buffer id.
            string hexParameters = string.Concat(new[] { "135", "98", "104", "235" }.Select(id =>
                "<parameter id='" + id + "' title='Buffer " + id + "' ui-type='text' permission='R W P' value-type='A' data-type='A' default='0x00' />"));
            ScannerPlugInVersion version = TestPlugins.Import("PLGTG", "PLGTG-M1", "01.00", "PHHHHS00",
                TestPlugins.SampleParameters.Replace("</group><group name='IMAGING'", hexParameters + "</group><group name='IMAGING'"));
            Scanner scanner = Manager.GetScanner(version);
            scanner.RawParameterDictionary["45002"].SetCurrentValue("10");
            scanner.ConfiguredCables[1] = "RS232";
            // A tab appended through suffix 1 where the scanner takes prefix/suffix codes.
            scanner.ADFParameterCat.ADFSetting = GlobalEnumerations.ADFSettings.AppendTab;
            scanner.ADFParameterCat.IsPrefixSuffixRequired = true;

            // The refresh fills the four buffer parameters from parameter 45002, the cable in slot
            // 1 and the append-tab settings.
            Manager.RefreshScannerHexBuffers(scanner);
            // Parameter 135 gets six bytes, 98 and 104 one byte each, and 235 "1".
            Assert.Equal(new[] { "0xAF 0xCA 0x0A 0xAF 0xCF 0x0D", "0x07", "0x09", "1" }, new[] { "135", "98", "104", "235" }.Select(id => scanner.RawParameterDictionary[id].CurrentValue.Value));
        }

        [Fact]
        public void CableBufferDecodesToTheEncodedValues()
        {
            ScannerPlugInVersion version = TestPlugins.Import("PLGTF", "PLGTF-M1", "01.00", "PGGGGS00");
            Scanner scanner = Manager.GetScanner(version);
            scanner.RawParameterDictionary["45001"].SetCurrentValue("1");
            scanner.RawParameterDictionary["45005"].SetCurrentValue("300");
            scanner.RawParameterDictionary["45007"].SetCurrentValue("0x0A");
            scanner.ConfiguredCables[1] = "RS232";
            scanner.ConfiguredCables[2] = "USB";
            // A non-empty result shows the parameters and cables were encoded.
            string buffer = Manager.EncodeSynapseBuffer(scanner);
            Assert.NotEqual("", buffer);

            // A fresh scanner, so every value checked below comes from the buffer alone.
            Scanner decoded = Manager.GetScanner(version);
            Assert.True(Manager.DecodeSynapseBuffer(decoded, buffer));
            // 45002 was never set here, yet it decodes as "6".
            Assert.Equal(new[] { "1", "300", "6", "0x0A" }, new[] { "45001", "45005", "45002", "45007" }.Select(id => decoded.RawParameterDictionary[id].CurrentValue.Value));
            // The cables come back in the order USB, RS232.
            Assert.Equal(new[] { "USB", "RS232" }, decoded.ConfiguredCables.Values);
            // A short buffer that does not decode makes DecodeSynapseBuffer return false.
            Assert.False(Manager.DecodeSynapseBuffer(Manager.GetScanner(version), "0xAF 0xFF 0x01"));
        }
    }
}
