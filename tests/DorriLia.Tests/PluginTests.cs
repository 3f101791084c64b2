using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
        private ApplicationManager Manager
        {
            get { return TestSetup.Manager; }
        }

        [Fact]
        public void ImportedPluginIsListedAndFound()
        {
            ScannerPlugInVersion version = TestPlugins.Import("PLGTA", "PLGTA-M1", "01.00", "PAAAAS00",
                TestPlugins.SampleParameters, "<firmware-components><component model='PLGTA-S1'>PBBBBS00</component></firmware-components>", "UPGRADEDOWNGRADE");
            Assert.Equal("PLGTA-PLGTA-M1-01.00", version.FullNameEx);

            Manager.RefreshPluginList();
            Assert.Contains("PLGTA", Manager.GetOfflineScannerList().Keys);
            Assert.Contains("PLGTA", Manager.GetOfflineSMSScannerList().Keys);
            Assert.Equal("PLGTA", Manager.GetScannerModel("PLGTA-M1").BaseModel);
            Assert.Equal(version.FullNameEx, Manager.GetScannerPluginVersion("PLGTA-M1", "PAAAAS00").FullNameEx);
            Assert.Equal(version.FullNameEx, Manager.GetScannerPluginVersion("PLGTA-M1", "PAAAAS00", "").FullNameEx);
            Assert.False(Manager.GetScannerPluginVersion("PLGTA-M1", "PZZZZS00").IsAvailable);
            Assert.Equal(version.FullNameEx, Manager.GetCombinedScannerPluginVersion("PLGTA-M1", "PAAAAS00", "", "PLGTA-M1", "PBBBBS00", 0).FullNameEx);
            Assert.Equal(version.FullNameEx, Manager.GetLatestScannerPluginVersion("PLGTA-M1").FullNameEx);
            Assert.False(Manager.GetLatestCombinedScannerPluginVersion("PLGTA-M1", "PLGTA-M1").IsAvailable);
            Assert.Equal("PLGTA-PLGTA-M1", Manager.GetPlugin("PLGTA-M1").FullName);
            Assert.Equal("PLGTA-PLGTA-M1", Manager.GetPlugin("PLGTA-M1", "PAAAAS00").FullName);
            Assert.Single(Manager.GetPluginList("PLGTA-M1"));

            // The report is written, then opened in an editor, which may fail here.
            string folder = Paths.ScannerPluginListPath.Replace('\\', Path.DirectorySeparatorChar);
            string[] before = Directory.GetFiles(folder);
            Manager.ShowPluginList();
            string report = Directory.GetFiles(folder).Except(before).Single();
            Assert.Contains("PLGTA-PLGTA-M1-01.00  (Firmware: PAAAAS00)", File.ReadAllText(report));
        }

        [Fact]
        public void CorruptPluginFileIsRefused()
        {
            string file = Path.Combine(TestSetup.NewFolder(), "broken.scnplg");
            File.WriteAllText(file, "not a zip");
            Assert.True(Validator.AddSelfHash(file));
            string name;
            Assert.Equal(GlobalEnumerations.IOReturnCodes.PluginFileCorrupted, Manager.ImportPlugin(file, out name));
            Assert.Equal("broken.scnplg", name);
        }

        [Fact]
        public void SecondImportOfSameVersionClashes()
        {
            ScannerPlugInVersion version = TestPlugins.Import("PLGTB", "PLGTB-M1", "01.00", "PCCCCS00");
            string file = TestPlugins.Build(TestSetup.NewFolder(), "PLGTB", "PLGTB-M1", "01.00", "PCCCCS00", TestPlugins.SampleParameters);
            string name, firmware;
            Assert.Equal(GlobalEnumerations.IOReturnCodes.PluginNameStructFileConflict, Manager.ImportPlugin(file, out name, out firmware));
            Assert.Equal(version.FullNameEx, name);
            Assert.Equal("PCCCCS00", firmware);
        }
    }
}
