/*
 * Exercises the shared settings object and the globals around it against AppConfig.xml in the test
 * output folder. The tests cover XPath reads and writes of settings, preferences that start from
 * master defaults and are saved back to that file, the ten-entry recent-file list, and paths,
 * parameter modifiers and the file-clicked event. Every test works on the one TestSetup.Resources
 * instance and the singleton managers. The first two tests therefore put back the values they
 * change, and the recent-file test first clears entries that other tests left.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using DorriLia;
using NGSolutionGlobals;
using Xunit;

namespace DorriLia.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void SettingsReadInternalFirstAndWriteBackToTheFile()
        {
            ApplicationResource resources = TestSetup.Resources;

            // GetSettingNode returns the node's inner text, and for a path that matches no node
            // the test expects an empty string rather than null or an exception.
            Assert.Equal(".", resources.GetSettingNode("/appconfig/driver/driver-folder"));
            Assert.Equal("release", resources.GetSettingNode("/appconfig/application/type"));
            Assert.Equal("", resources.GetSettingNode("/appconfig/application/no-such-node"));
            // GetSettingXML returns the node's outer XML, so the result starts with the element's
            // own tag and not with its children.
            Assert.StartsWith("<driver>", resources.GetSettingXML("/appconfig/driver"));
            Assert.Equal(3, resources.GetSettingXMLNodeList("/child::appconfig/child::settings/child::config-preferences/child::*").Count);

            // SetSettingNode reports each write: the locale is accepted, but the test expects the
            // write to driver-folder to be refused with false.
            Assert.True(resources.SetSettingNode("/appconfig/application/locale", "deu"));
            Assert.False(resources.SetSettingNode("/appconfig/driver/driver-folder", "x"));
            // Save writes the in-memory document to disk, and a separate XmlDocument loaded from
            // the file proves that the change reached the file.
            Assert.True(resources.Save());
            XmlDocument saved = new XmlDocument();
            saved.Load(Path.Combine(TestSetup.OutputFolder, "AppConfig.xml"));
            Assert.Equal("deu", saved.SelectSingleNode("/appconfig/application/locale").InnerText);
            // Puts the locale back to eng and saves, so later tests see the file as it started;
            // neither return value is checked here.
            resources.SetSettingNode("/appconfig/application/locale", "eng");
            resources.Save();
        }

        [Fact]
        public void PreferencesComeFromTheMasterWithSavedValuesOverThem()
        {
            ApplicationResource resources = TestSetup.Resources;

            // Resetting to the master defaults first makes the expected 50 independent of any
            // value an earlier test saved.
            resources.PreferencesSetDefaults();
            Assert.Equal("50", resources.PreferenceGet("100101"));
            Assert.Equal("", resources.PreferenceGet("no-such-id"));

            // Current values are changed on the dictionary entries. PreferencesSave then writes
            // them as parameter elements keyed by id under app-preferences, which the XPath below
            // reads back.
            resources.PreferencesDictionary["100101"].SetCurrentValue("75");
            // With the value 2, the reload below expects the caption A4, while after the defaults
            // are restored the caption is Letter.
            resources.PreferencesDictionary["100100"].SetCurrentValue("2");
            Assert.True(resources.PreferencesSave());
            
            XmlDocument saved = new XmlDocument();
            saved.Load(Path.Combine(TestSetup.OutputFolder, "AppConfig.xml"));
            Assert.Equal("75", saved.SelectSingleNode("/appconfig/settings/app-preferences/parameter[@id='100101']").InnerText);

            // A reload reads the saved values over the defaults.
            ApplicationResource reloaded = (ApplicationResource)Activator.CreateInstance(typeof(ApplicationResource), true);
            // CreateInstance with nonPublic true reaches the non-public constructor and gives a
            // second object that reads from the file. The check on DefaultValue shows that a saved
            // 75 does not replace the master default of 50.
            reloaded.InitializePreferences(NGPluginManager.PluginManager.GetPluginManager());
            Assert.Equal("75", reloaded.PreferenceGet("100101"));
            Assert.Equal("A4", reloaded.PreferencesDictionary["100100"].CurrentValue.Caption);
            Assert.Equal("50", reloaded.PreferencesDictionary["100101"].DefaultValue.Value);

            resources.PreferencesSetDefaults();
            // The padded id " 100101 " is expected to find the same entry, so PreferenceGet trims
            // its argument.
            Assert.Equal("50", resources.PreferenceGet(" 100101 "));
            Assert.Equal("Letter", resources.PreferencesDictionary["100100"].CurrentValue.Caption);
            // Saving after the reset leaves the defaults in the file for later tests.
            resources.PreferencesSave();
        }

        [Fact]
        public void RecentFilesKeepTenAndSkipTempFolders()
        {
            ApplicationResource resources = TestSetup.Resources;
            // A GUID folder per run keeps these twelve files apart from earlier runs.
            string folder = Path.Combine(TestSetup.OutputFolder, "recent-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);

            // Entries that other tests left go first, so that only this test's files count.
            foreach (FileItem left in ApplicationManager.GetManager().GetRecentFileList().Values)
            {
                ApplicationManager.GetManager().DeleteFromRecentFileList(left);
            }
            Assert.Empty(ApplicationManager.GetManager().GetRecentFileList());

            // The files get timestamps one minute apart, counting from a day back, so config11 is
            // the newest. With the list capped at ten, config0 and config1, the two oldest, are
            // expected to drop out.
            for (int i = 0; i < 12; i++)
            {
                string file = Path.Combine(folder, "config" + i + ".scncfg");
                File.WriteAllText(file, "<scannerconfig />");
                resources.UpdateRecentFileList(new FileItem(GlobalEnumerations.FileTypes.SCANNER_CONFIG, "config" + i, "1", file, "MODEL", DateTime.Now.AddDays(-1).AddMinutes(i)));
            }
            // The same file is written both to the application temp path (with forward slashes)
            // and to the system temp path. Neither entry may enter the list, even though each has
            // the newest timestamp.
            foreach (string tempFolder in new string[] { Paths.Temp.Replace('\\', '/'), Path.GetTempPath() })
            {
                string tempFile = Path.Combine(tempFolder, "recent-temp.scncfg");
                File.WriteAllText(tempFile, "<scannerconfig />");
                resources.UpdateRecentFileList(new FileItem(GlobalEnumerations.FileTypes.SCANNER_CONFIG, "temp", "1", tempFile, "MODEL", DateTime.Now));
            }

            // Key 0 holds the newest entry, as the config11 check shows.
            var list = ApplicationManager.GetManager().GetRecentFileList();
            Assert.Equal(10, list.Count);
            Assert.Equal("config11", list[0].Name);
            Assert.Equal(GlobalEnumerations.FileTypes.SCANNER_CONFIG, list[0].FileTypeCode);
            Assert.DoesNotContain(list.Values, f => f.Name == "temp" || f.Name == "config0" || f.Name == "config1");

            // Deleting entry 0 moves the rest up: config10 becomes key 0 and the count falls from
            // 10 to 9.
            ApplicationManager.GetManager().DeleteFromRecentFileList(list[0]);
            Assert.Equal(9, ApplicationManager.GetManager().GetRecentFileList().Count);
            Assert.Equal("config10", ApplicationManager.GetManager().GetRecentFileList()[0].Name);
        }

        [Fact]
        public void PathsParameterModsAndEvents()
        {
            // Slashes are turned into backslashes on both sides, so the prefix check holds
            // whichever separator each path uses.
            string documents = Path.Combine(Environment.GetEnvironmentVariable("PUBLIC"), "Documents");
            Assert.StartsWith(documents.Replace('/', '\\'), Paths.ReportPath.Replace('/', '\\'));
            Assert.True(Directory.Exists(Paths.StatisticsPath.Replace('\\', '/')));
            Assert.True(Directory.Exists(Paths.ResourceFilePath.Replace('\\', '/')));

            XmlDocument mods = new XmlDocument();
            // For the cable named Synapse, the mods exclude id 616 and give parameter 45001 two
            // datatype mods with the same key.
            mods.LoadXml("<parameter-mods><cable name=\"Synapse\"><exclude-list><id>616</id></exclude-list>"
                + "<mod-list><parameter id=\"45001\"><mod key=\"datatype\" value=\"B\" /><mod key=\"datatype\" value=\"W\" /></parameter></mod-list></cable></parameter-mods>");
            ParaModifier modifier = new ParaModifier(mods.DocumentElement);
            // Exclusion depends on the protocol: 616 is excluded under Synapse but not under SPCI.
            Assert.True(modifier.IsExcluded("616", GlobalEnumerations.EConfigurationProtocols.Synapse));
            Assert.False(modifier.IsExcluded("616", GlobalEnumerations.EConfigurationProtocols.SPCI));
            // Of the two datatype mods, the first (B) is returned. Parameter 45002 has no mod, so
            // the passed default A comes back.
            Assert.Equal("B", modifier.ModValue("45001", "datatype", "A", GlobalEnumerations.EConfigurationProtocols.Synapse));
            Assert.Equal("A", modifier.ModValue("45002", "datatype", "A", GlobalEnumerations.EConfigurationProtocols.Synapse));

            FileClickedEventArgs received = null;
            EventHandler<FileClickedEventArgs> handler = (s, e) => received = e;
            NGEvents.GetManager().FileClickedEvent += handler;
            NGEvents.GetManager().FileClickedEventRaiser(new FileClickedEventArgs("a.scncfg", GlobalEnumerations.FileTypes.SCANNER_CONFIG, GlobalEnumerations.IOReturnCodes.Success));
            // The handler is removed before the assert so a failure cannot leave it on the
            // singleton. Reading received right after the raise relies on handlers being called
            // synchronously.
            NGEvents.GetManager().FileClickedEvent -= handler;
            Assert.Equal("a.scncfg", received.Filename);
        }
    }
}
