/*
 * Drives the manager's web-update service against a local folder that each test fills with an
 * index, an application manifest and plug-in files, then points the web-service URL setting at
 * through a file: URL. The constructor queues every check, download and install event raised
 * through NGEvents, and WaitFor drains that queue until an event of the wanted type and condition
 * appears. Because of that shared queue, the asynchronous calls and their waits must stay in step.
 * Dispose unhooks the handlers and puts the shipped URL back so that the next test starts clean.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using DorriLia;
using NGSolutionGlobals;
using Xunit;

namespace DorriLia.Tests
{
    /// <summary>
    /// Web updates through the local update server: a folder the test makes, named by a file: URL.
    /// </summary>
    public class WebUpdateTests : IDisposable
    {
        const string UrlSetting = "preference/web-service/url";

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own server folder but
        /// shares the one manager.
        /// </summary>
        readonly ApplicationManager _Manager = TestSetup.Manager;
        readonly string _Server = TestSetup.NewFolder();
        readonly string _ShippedUrl;
        /// <summary>
        /// Filled by handlers on whatever thread raises the events; the blocking collection lets
        /// WaitFor block until an event arrives.
        /// </summary>
        readonly BlockingCollection<EventArgs> _Events = new BlockingCollection<EventArgs>();

        public WebUpdateTests()
        {
            // Read before any test rewrites the setting, so Dispose can restore it.
            _ShippedUrl = _Manager.Resources.GetSettingNode(UrlSetting);
            NGEvents events = NGEvents.GetManager();
            // All five events feed the same queue; WebUpdateCompleteEvent is not hooked here and
            // is collected separately by its own test.
            events.CheckForUpdateCompleteEvent += Collect;
            events.WebDownloadEvent += Collect;
            events.WebDownloadProgressEvent += Collect;
            events.InstallUpdateEvent += Collect;
            events.InstallUpdatesProgressEvent += Collect;
        }

        public void Dispose()
        {
            NGEvents events = NGEvents.GetManager();
            events.CheckForUpdateCompleteEvent -= Collect;
            events.WebDownloadEvent -= Collect;
            events.WebDownloadProgressEvent -= Collect;
            events.InstallUpdateEvent -= Collect;
            events.InstallUpdatesProgressEvent -= Collect;
            // Without this, the file: URL of a deleted work folder would stay in the settings for
            // later tests.
            _Manager.Resources.SetSettingNode(UrlSetting, _ShippedUrl);
        }

        void Collect(object sender, EventArgs args)
        {
            _Events.Add(args);
        }

        T WaitFor<T>(Func<T, bool> match) where T : EventArgs
        {
            EventArgs args;
            // Each take waits up to 20 seconds; only a 20-second silence times out, since a steady
            // flow of unmatched events keeps the loop going.
            while (_Events.TryTake(out args, 20000))
            {
                // Events that don't match are dropped for good, so a later WaitFor cannot see an
                // event consumed by an earlier one.
                if (args is T && match((T)args))
                {
                    return (T)args;
                }
            }
            throw new TimeoutException("no " + typeof(T).Name);
        }

        static string Md5(string file)
        {
            // Lowercase hex with the dashes removed, e.g. the bytes AB 01 give "ab01"; this is the
            // form written into the manifest's checksum attribute.
            return BitConverter.ToString(MD5.Create().ComputeHash(File.ReadAllBytes(file))).Replace("-", "").ToLower();
        }

        /// <summary>
        /// Writes the index and an application manifest of version 9.0.0.1 with one file into the
        /// server folder, and points the setting at it. Returns the file's install path.
        /// </summary>
        string Offer(string plugIns, bool goodChecksum)
        {
            string payload = Path.Combine(_Server, "Component.dll");
            // 30000 zero bytes, matching the manifest's size attribute and the sizes the download
            // tests assert.
            File.WriteAllBytes(payload, new byte[30000]);
            // The target lies in its own fresh folder; the download is written beside it as target
            // + ".123Update".
            string target = Path.Combine(TestSetup.NewFolder(), "Component.dll");
            // With goodChecksum false, the checksum "00" can never match, which drives the install
            // into CheckSumNotMatch.
            File.WriteAllText(Path.Combine(_Server, "app.NGManifest"),
                "<manifest version=\"9.0.0.1\"><file name=\"Component\" version=\"9.0.0.1\" source=\"" + new Uri(payload).AbsoluteUri +
                "\" target=\"" + target + "\" checksum=\"" + (goodChecksum ? Md5(payload) : "00") + "\" size=\"30000\" reboot=\"true\" /></manifest>");
            File.WriteAllText(Path.Combine(_Server, "index.xml"), "<updates><manifest>app.NGManifest</manifest>" + plugIns + "</updates>");
            // InitAppUpdateService reads the index through this setting, so it must be set after
            // the files are written.
            _Manager.Resources.SetSettingNode(UrlSetting, new Uri(_Server).AbsoluteUri);
            return target;
        }

        /// <summary>
        /// Builds a plug-in file of its own family into the server folder and returns its index entry.
        /// </summary>
        string PlugIn(string family, string model, string revision, string firmware)
        {
            string file = TestPlugins.Build(_Server, family, model, revision, firmware, TestPlugins.SampleParameters);
            // The file attribute is just the file name, resolved inside the server folder next to
            // index.xml.
            return "<plug-in family='" + family + "' name='" + model + "' revision='" + revision + "' build='1' firmware='" + firmware +
                "' file='" + Path.GetFileName(file) + "'><models><model>" + model + "</model></models></plug-in>";
        }

        static bool Exists(CheckForUpdatesCompleteEventArgs args)
        {
            return args.Status == GlobalEnumerations.CheckForUpdatesReturnCodes.UpdateExists;
        }

        static string NewFamily()
        {
            // Twelve characters with no '-', as the shared plug-in repository requires, e.g.
            // "WEBT" followed by eight uppercase hex digits.
            return "WEBT" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper();
        }

        [Fact]
        public void CheckFindsTheApplicationUpdateAndThePlugInsOnOffer()
        {
            string a = NewFamily(), b = NewFamily();
            Offer(PlugIn(a, a + "-M1", "01.00", "PAAAAS00") + PlugIn(b, b + "-M1", "01.00", "PBBBBS00"), true);
            Assert.True(_Manager.InitAppUpdateService());

            WebUpdates updates = _Manager.CheckForAllUpdates();
            Assert.True(updates.IsValid);
            Assert.Equal("9.0.0.1", Assert.Single(updates.ApplicationUpdates).Version);
            Assert.Equal(new[] { a, b }, updates.NewPlugins.Select(p => p.Family).ToArray());
            Assert.Empty(updates.PluginUpdates);
            // The size reported for a new plug-in is the byte length of its .scnplg file on the
            // server.
            Assert.Equal(new FileInfo(Path.Combine(_Server, a + "-" + a + "-M1-01.00.scnplg")).Length, updates.NewPlugins[0].Size);

            _Manager.CheckPlugInsUpdatesForScnFamilyAsync(a);
            Assert.Equal(a, Assert.Single(WaitFor<CheckForUpdatesCompleteEventArgs>(Exists).NewPlugins).Family);
            _Manager.CheckPlugInsUpdatesForScnModelAsync(b + "-M1");
            Assert.Equal(b, Assert.Single(WaitFor<CheckForUpdatesCompleteEventArgs>(Exists).NewPlugins).Family);
            // Model of family a with the firmware of family b matches neither entry, so the
            // completed check lists no plug-ins.
            _Manager.CheckPlugInsUpdatesForScnFirmwareAsync(a + "-M1", "PBBBBS00");
            Assert.Empty(WaitFor<CheckForUpdatesCompleteEventArgs>(Exists).NewPlugins);

            // A manifest of the running version offers nothing.
            string manifest = Path.Combine(_Server, "app.NGManifest");
            File.WriteAllText(manifest, File.ReadAllText(manifest).Replace("<manifest version=\"9.0.0.1\"", "<manifest version=\"3.0.10.23786\""));
            _Manager.CheckForAllUpdatesAsync();
            // Waiting on SUCCESS rather than UpdateExists; the two plug-ins are still listed
            // although no application update is offered.
            CheckForUpdatesCompleteEventArgs all = WaitFor<CheckForUpdatesCompleteEventArgs>(e => e.Status == GlobalEnumerations.CheckForUpdatesReturnCodes.SUCCESS);
            Assert.Empty(all.ApplicationUpdates);
            Assert.Equal(2, all.NewPlugins.Count);
        }

        [Fact]
        public void PlugInIsDownloadedAndInstalledAndItsNextRevisionIsAnUpdate()
        {
            string family = NewFamily(), model = family + "-M1";
            Offer(PlugIn(family, model, "01.00", "PAAAAS00"), true);
            Assert.True(_Manager.InitAppUpdateService());
            _Manager.CheckForNewAndUpdatedPlugInsAsync();
            // The first completion event is taken whatever its status.
            List<ScannerPlugInVersion> offered = WaitFor<CheckForUpdatesCompleteEventArgs>(e => true).NewPlugins;

            // A download file named twice is fetched once.
            _Manager.DownloadPlugInsAsync(offered.Concat(offered).ToList());
            WaitFor<WebDownloadStatusEventArgs>(e => e.State == GlobalEnumerations.WebDownloadStates.DOWNLOAD_COMPLETE);
            _Manager.InstallPlugInsAsync(offered);
            // The progress event's status is checked first, then the completion state.
            Assert.Equal(GlobalEnumerations.IOReturnCodes.Success, WaitFor<InstallUpdatesProgressEventArgs>(e => true).Status);
            WaitFor<InstallUpdateEventArgs>(e => e.State == GlobalEnumerations.InstallStates.InstallationComplete);
            // Same install-folder layout that TestPlugins.Import clears before importing.
            string installed = Path.Combine(Paths.ApplicationData.Replace('\\', Path.DirectorySeparatorChar), "Plug-ins", family + "-" + model + "-01.00");
            try
            {
                Assert.True(_Manager.GetScannerPluginVersion(model, "PAAAAS00").IsAvailable);
                // The downloaded plug-in file is gone from the temp folder after the install.
                Assert.False(File.Exists(Path.Combine(Paths.Temp, Path.GetFileName(offered[0].DownloadURL))));

                // Rewrites the index so it lists only revision 02.00 for the same model and
                // firmware.
                Offer(PlugIn(family, model, "02.00", "PAAAAS00"), true);
                _Manager.CheckForNewAndUpdatedPlugInsAsync();
                CheckForUpdatesCompleteEventArgs check = WaitFor<CheckForUpdatesCompleteEventArgs>(e => true);
                Assert.Empty(check.NewPlugins);
                Assert.Equal("02.00", Assert.Single(check.PluginUpdates).Revision);

                // Once installed beside 01.00, the newer revision is no longer offered.
                _Manager.DownloadPlugInsAsync(check.PluginUpdates);
                WaitFor<WebDownloadStatusEventArgs>(e => e.State == GlobalEnumerations.WebDownloadStates.DOWNLOAD_COMPLETE);
                _Manager.InstallPlugInsAsync(check.PluginUpdates);
                WaitFor<InstallUpdateEventArgs>(e => e.State == GlobalEnumerations.InstallStates.InstallationComplete);
                _Manager.CheckForNewAndUpdatedPlugInsAsync();
                check = WaitFor<CheckForUpdatesCompleteEventArgs>(e => true);
                Assert.Empty(check.NewPlugins);
                Assert.Empty(check.PluginUpdates);
            }
            finally
            {
                Directory.Delete(installed, true);
                Directory.Delete(installed.Replace("-01.00", "-02.00"), true);
                // Makes the manager drop the deleted folders from its list of installed plug-ins.
                _Manager.RefreshPluginList();
            }
        }

        [Fact]
        public void ApplicationUpdateIsDownloadedAndInstalled()
        {
            string target = Offer("", true);
            Assert.True(_Manager.InitAppUpdateService());
            WebUpdates updates = _Manager.CheckForAllUpdates();

            _Manager.DownloadAppUpdatesAsync(updates.ApplicationUpdates);
            // The 100% progress event reports the whole 30000 bytes of the payload.
            Assert.Equal(30000, WaitFor<WebDownloadProgressEventArgs>(e => e.PercentComplete == 100).DownloadedSize);
            WaitFor<WebDownloadStatusEventArgs>(e => e.State == GlobalEnumerations.WebDownloadStates.DOWNLOAD_COMPLETE);
            Assert.Equal(30000, new FileInfo(target + ".123Update").Length);

            _Manager.InstallAppUpdatesAsync(updates.ApplicationUpdates);
            // Waits for the first state past InstallationInProgress; reboot="true" in the manifest
            // makes a restart required.
            Assert.True(WaitFor<InstallUpdateEventArgs>(e => e.State != GlobalEnumerations.InstallStates.InstallationInProgress).RestartRequired);
            NGAppUpdateManifest saved = new NGAppUpdateManifest();
            // The pending file update is saved to AppUpdateManifest.NGManifest in the test output
            // folder, holding the target path from the manifest.
            Assert.True(saved.LoadManifest(Path.Combine(TestSetup.OutputFolder, "AppUpdateManifest.NGManifest")));
            Assert.Equal(target, Assert.Single(saved.FileUpdates).AbsoluteTargetPath);

            _Manager.RestartForAppComponentUpgrade();
            // RestartForAppComponentUpgrade only arms the restart flag here; the test process
            // keeps running.
            Assert.True(_Manager.RestartOnApplicationExit);
        }

        [Fact]
        public void BadChecksumRemovesTheDownloadedFile()
        {
            string target = Offer("", false);
            Assert.True(_Manager.InitAppUpdateService());
            WebUpdates updates = _Manager.CheckForAllUpdates();
            _Manager.DownloadAppUpdatesAsync(updates.ApplicationUpdates);
            WaitFor<WebDownloadStatusEventArgs>(e => e.State == GlobalEnumerations.WebDownloadStates.DOWNLOAD_COMPLETE);

            _Manager.InstallAppUpdatesAsync(updates.ApplicationUpdates);
            Assert.Equal(GlobalEnumerations.IOReturnCodes.CheckSumNotMatch, WaitFor<InstallUpdatesProgressEventArgs>(e => true).Status);
            WaitFor<InstallUpdateEventArgs>(e => e.State == GlobalEnumerations.InstallStates.InstallationError);
            // The restore runs after the error event; it is given as long as any event.
            for (int i = 0; i < 200 && File.Exists(target + ".123Update"); i++)
            {
                // Polls up to 200 × 100 ms, 20 seconds in all, the same limit one WaitFor take
                // allows.
                Thread.Sleep(100);
            }
            Assert.False(File.Exists(target + ".123Update"));
        }

        [Fact]
        public void CancelStopsTheDownloadAndLeavesNoPartialFile()
        {
            string target = Offer("", true);
            Assert.True(_Manager.InitAppUpdateService());
            WebUpdates updates = _Manager.CheckForAllUpdates();

            // Cancels on the first progress event, so the download stops before it completes.
            NGEvents.GetManager().WebDownloadProgressEvent += CancelOnProgress;
            try
            {
                _Manager.DownloadAppUpdatesAsync(updates.ApplicationUpdates);
                WaitFor<WebDownloadStatusEventArgs>(e => e.State == GlobalEnumerations.WebDownloadStates.DOWNLOAD_CANCELLED);
            }
            finally
            {
                NGEvents.GetManager().WebDownloadProgressEvent -= CancelOnProgress;
            }
            Assert.False(File.Exists(target + ".123Update"));
        }

        void CancelOnProgress(object sender, WebDownloadProgressEventArgs args)
        {
            _Manager.CancelUpdateProcess();
        }

        [Fact]
        public void MissingOrBadIndexIsAnError()
        {
            // No index.xml exists yet, so initialisation fails; a root other than updates fails as
            // well.
            _Manager.Resources.SetSettingNode(UrlSetting, new Uri(_Server).AbsoluteUri);
            Assert.False(_Manager.InitAppUpdateService());
            File.WriteAllText(Path.Combine(_Server, "index.xml"), "<html />");
            Assert.False(_Manager.InitAppUpdateService());

            File.WriteAllText(Path.Combine(_Server, "index.xml"), "<updates><manifest>missing.NGManifest</manifest></updates>");
            // The index is accepted, but the manifest it names is missing, so the check itself
            // fails with CONNECTION_ERROR.
            Assert.True(_Manager.InitAppUpdateService());
            Assert.False(_Manager.CheckForAllUpdates().IsValid);
            WaitFor<CheckForUpdatesCompleteEventArgs>(e => e.Status == GlobalEnumerations.CheckForUpdatesReturnCodes.CONNECTION_ERROR);
            // A failed check completes once.
            Assert.DoesNotContain(_Events, e => e is CheckForUpdatesCompleteEventArgs);

            // A plug-in entry whose build is not a number.
            File.WriteAllText(Path.Combine(_Server, "index.xml"), "<updates><plug-in family=\"F\" build=\"x\" /></updates>");
            _Manager.CheckForNewAndUpdatedPlugInsAsync();
            // The full plug-in check reports CONNECTION_ERROR for this index, while the family
            // query reports WebQueryFailed.
            WaitFor<CheckForUpdatesCompleteEventArgs>(e => e.Status == GlobalEnumerations.CheckForUpdatesReturnCodes.CONNECTION_ERROR);
            _Manager.CheckPlugInsUpdatesForScnFamilyAsync("F");
            WaitFor<CheckForUpdatesCompleteEventArgs>(e => e.Status == GlobalEnumerations.CheckForUpdatesReturnCodes.WebQueryFailed);
            EventArgs late;
            // Gives a second completion one second to show up.
            Assert.False(_Events.TryTake(out late, 1000) && late is CheckForUpdatesCompleteEventArgs);
        }

        [Fact]
        public void WebUpdateSequenceCompletesOnce()
        {
            // Collected in a list of its own, since the constructor does not queue this event.
            List<WebUpdateCompleteEventArgs> completions = new List<WebUpdateCompleteEventArgs>();
            EventHandler<WebUpdateCompleteEventArgs> collect = (sender, args) => completions.Add(args);
            NGEvents.GetManager().WebUpdateCompleteEvent += collect;
            try
            {
                // The assertion below, made after the handler is removed, counts on
                // StartWebDownload raising its completion before it returns.
                WebDownloadInterface.GetManager().StartWebDownload();
            }
            finally
            {
                NGEvents.GetManager().WebUpdateCompleteEvent -= collect;
            }
            Assert.Equal(GlobalEnumerations.WebUpdateCompleteReturnCodes.NetworkUnreachable, Assert.Single(completions).Status);
        }

        [Fact]
        public void ActivityReportAndDiskSpace()
        {
            WebUpdates updates = new WebUpdates();
            updates.ApplicationUpdates.Add(new ApplicationUpdate { Name = "Component", Version = "9.0.0.1", SizeInBytes = 1000 });
            // 1000 bytes fits on the disk.
            Assert.True(_Manager.IsDiskSpaceAvailableForUpdates(updates));
            try
            {
                // The report file is checked even when no viewer can be started, since that
                // Win32Exception is swallowed.
                _Manager.ShowCheckForUpdatesActivityReport(ref updates);
            }
            catch (Win32Exception)
            {
                // no notepad here
            }
            // The report starts with the section heading and then each update as an indented
            // "name: version" line.
            Assert.StartsWith("Application Updates" + Environment.NewLine + " Component: 9.0.0.1", File.ReadAllText(Path.Combine(Paths.Temp, "CheckForUpdateActivityReport.txt")));

            // About 461 petabytes, more than any disk holds, so the space check fails.
            updates.ApplicationUpdates[0].SizeInBytes = long.MaxValue / 20;
            Assert.False(_Manager.IsDiskSpaceAvailableForUpdates(updates));
        }
    }
}
