/*
 * Tests the report classes that run without WPF. BarcodeReport chooses which parameters become
 * programming barcodes and saves RTF; summary and DL parsing reports are saved as RTF.
 * ParamBarcodes splits and packs barcode text, paper and orientation limit barcodes per page,
 * staging and data-view reports are written as CSV, and reporter resources and the error log are
 * read and written. NewScanner builds a two-group scanner in which parameters 1, 4 and 5 differ
 * from their defaults while 2 and 3 do not. ParamBarcodes is static: SetBarcodeInfo or Add fills
 * it and GetBarcodes reads it, so tests reset it first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DorriLia;
using NGReporter;
using NGSolutionGlobals;
using Xunit;

namespace DorriLia.Tests
{
    /// <summary>
    /// Reports and printing: the parts that run without WPF (report objects, barcode data, layout
    /// limits, RTF and CSV files, reporter resources, error log).
    /// </summary>
    public class ReportTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this runs before every test.
        /// </summary>
        public ReportTests()
        {
            // Init points ParamBarcodes.DataFilePath at the reporter's resources.
            Assert.NotNull(TestSetup.Manager);
        }

        /// <summary>
        /// The default value and its caption are both set to defaultValue.
        /// </summary>
        static Parameter NewParameter(string id, string title, string value, string defaultValue)
        {
            Parameter parameter = new Parameter();
            parameter.ID = id;
            parameter.Title = title;
            parameter.SetCurrentValue(value);
            parameter.DefaultValue = new ParameterValue(defaultValue, defaultValue);
            return parameter;
        }

        /// <summary>
        /// Exposure's value ends with a space, and reports that keep it show it without that space.
        /// </summary>
        static Scanner NewScanner()
        {
            Scanner scanner = new Scanner();
            RawParameterGroup general = new RawParameterGroup("GENERAL", "General");
            general.Parameters.Add(NewParameter("1", "Volume", "5", "0"));
            general.Parameters.Add(NewParameter("2", "Tone", "1", "1"));
            general.Parameters.Add(NewParameter("3", "Host", "0", "0"));
            general.Parameters.Add(NewParameter("4", "Reboot", "9", "0"));
            RawParameterGroup imaging = new RawParameterGroup("IMAGING", "Imaging");
            imaging.Parameters.Add(NewParameter("5", "Exposure", "0x01 0x02 ", "0x00"));
            scanner.RawParameterGroups.Add("GENERAL", general);
            scanner.RawParameterGroups.Add("IMAGING", imaging);
            return scanner;
        }

        /// <summary>
        /// Keeps only each barcode's data text; index 1 is its caption.
        /// </summary>
        static List<string> Data(List<string[]> barcodes)
        {
            return barcodes.ConvertAll(delegate (string[] b) { return b[0]; });
        }

        [Fact]
        public void BarcodeReportSavesChangedSettingsAsBarcodesInOrder()
        {
            BarcodeReport report = TestSetup.Manager.BarcodeReportObj;
            // The manager's report is reset before its options are set, since other tests share
            // that object.
            report.InitBarcodeReport();
            report.OnlyChangedParams = true;
            report.StartsWithSetDefaults = true;
            report.BarcodeType = 1;
            report.Max1DConcatChars = 20;
            report.AppendLastParamBarcodes.Add("4");
            // Parameters 3 and 7 are mandatory; 3 is unchanged but still printed, and 7 is not in
            // the scanner.
            ParamBarcodes.LoadMandatoryParamList("<reporter><mandatory-params><cable-type>3, 7</cable-type></mandatory-params></reporter>",
                "/reporter/mandatory-params/cable-type");
            report.SetBarcodeInfo(NewScanner());

            // Changed values and the mandatory one, the append-last one at the end, packed to 20 characters.
            Assert.Equal(new List<string> { "1=5;3=0;5=0x01 0x02", "4=9" }, Data(ParamBarcodes.GetBarcodes(20, true)));

            string file = Path.Combine(TestSetup.NewFolder(), "barcodes.rtf");
            TestSetup.Manager.SaveBarcodeReport(file);
            string rtf = File.ReadAllText(file);
            Assert.StartsWith("{\\rtf1", rtf);
            // Splitting on the picture tag and subtracting one counts three embedded pictures, one
            // more than the two data barcodes.
            Assert.Equal(3, rtf.Split(new string[] { "\\pict\\dibitmap0" }, StringSplitOptions.None).Length - 1);
            // "Set all defaults" comes before the settings, and the append-last Reboot after
            // Exposure.
            Assert.True(rtf.IndexOf("Set all defaults") < rtf.IndexOf("Volume: 5"));
            Assert.True(rtf.IndexOf("Exposure") < rtf.IndexOf("Reboot: 9"));
            Assert.Contains("Configuration Programming Barcodes", rtf);
        }

        [Fact]
        public void CableAndImageReportsKeepOnlyTheirParameters()
        {
            // A new report, so its options start from InitBarcodeReport and not from the manager's
            // report.
            BarcodeReport report = new BarcodeReport();
            report.InitBarcodeReport();
            ParamBarcodes.LoadMandatoryParamList("<reporter><mandatory-params><cable-type>3</cable-type></mandatory-params></reporter>",
                "/reporter/mandatory-params/cable-type");
            // The cable report keeps only mandatory parameter 3, though 1, 4 and 5 changed.
            report.CableConnectionReport = true;
            report.SetBarcodeInfo(NewScanner());
            Assert.Equal(new List<string> { "3=0" }, Data(ParamBarcodes.GetBarcodes(20, false)));

            report.CableConnectionReport = false;
            // The image report keeps only IMAGING's parameter 5, printed without its trailing
            // space.
            report.ImageSettingsReport = true;
            report.SetBarcodeInfo(NewScanner());
            Assert.Equal(new List<string> { "5=0x01 0x02" }, Data(ParamBarcodes.GetBarcodes(20, false)));
        }

        [Fact]
        public void SummaryRtfListsOnlyChangedParametersWhenAsked()
        {
            SummaryReport report = new SummaryReport();
            report.InitSummaryReport();
            SummaryReportInfo info = new SummaryReportInfo();
            // RTF escapes the braces, as asserted below.
            info.ScannerName = "Family {X}";
            report.SetSummaryInfo(info);
            report.SetParamInfo(NewScanner());
            report.OnlyChangedParams = true;
            string file = Path.Combine(TestSetup.NewFolder(), "summary.rtf");
            report.SaveRTFReport(file);
            string rtf = File.ReadAllText(file);
            Assert.Contains("Family \\{X\\}", rtf);
            // A row is group title, parameter title, current value and default, separated by tabs.
            Assert.Contains("General\\tab Volume\\tab 5\\tab 0", rtf);
            // Tone equals its default, so it is left out while only changed values are listed.
            Assert.DoesNotContain("Tone", rtf);

            report.OnlyChangedParams = false;
            report.SaveRTFReport(file);
            Assert.Contains("Tone", File.ReadAllText(file));
        }

        [Fact]
        public void DLParsingRtfListsTheRulesAndOnlySupportedFormats()
        {
            DLParsingReport report = new DLParsingReport();
            report.InitDLParsingReport();
            DLParsingReportInfo info = new DLParsingReportInfo();
            info.DLParsingRuleName = "Rule A";
            // Only the date format is marked supported; the gender format set beside it must not
            // appear.
            info.DLParsingDateFormatSupported = true;
            info.DLParsingDateFormat = "MM/DD/YYYY";
            info.DLParsingGenderFormat = "M/F";
            report.SetDLParsingInfo(info);
            // A bare rule holder with null arguments and 0, used only to carry the two rules.
            DLParsingParaCat category = new DLParsingParaCat(null, null, 0);
            category.Rules.Add(new DLParsingRule { RuleName = "Rule A" });
            category.Rules.Add(new DLParsingRule { RuleName = "Rule B" });
            Scanner scanner = new Scanner();
            scanner.AddDLParsingRules(category);
            report.SetParamInfo(scanner);
            string file = Path.Combine(TestSetup.NewFolder(), "dlp.rtf");
            report.SaveRTFReport(file);
            string rtf = File.ReadAllText(file);
            Assert.Contains("{\\b Date format:} MM/DD/YYYY", rtf);
            Assert.DoesNotContain("M/F", rtf);
            // Rules are listed in the order added, each followed by \par and a newline.
            Assert.Contains("{\\b Rules}\\par\nRule A\\par\nRule B\\par", rtf);
        }

        [Fact]
        public void LongSettingIsSplitAndSingleSettingsAreNotPacked()
        {
            // Clear empties the static list, which earlier tests may have filled.
            ParamBarcodes.Clear();
            ParamBarcodes.Add(NewParameter("10", "Prefix", "ABCDEFGHIJ", ""));
            ParamBarcodes.Add(NewParameter("11", "Suffix", "1", ""));
            // With a limit of 8, "10=ABCDEFGHIJ" (13 characters) splits into "10=ABCDE" and
            // "FGHIJ"; without packing, "11=1" stays on its own.
            List<string[]> barcodes = ParamBarcodes.GetBarcodes(8, false);
            Assert.Equal(new List<string> { "10=ABCDE", "FGHIJ", "11=1" }, Data(barcodes));
            // The second piece's caption shows the full value and "(2/2)".
            Assert.Equal("Prefix: ABCDEFGHIJ (2/2)", barcodes[1][1]);

            // A waiting setting goes first, and a split falls after a whole byte token.
            ParamBarcodes.Clear();
            ParamBarcodes.Add(NewParameter("1", "Volume", "5", ""));
            ParamBarcodes.Add(NewParameter("3", "Rules", "0x41 0x42 0x43 0x44 0x45", ""));
            ParamBarcodes.Add(NewParameter("4", "Tone", "9", ""));
            // With a limit of 12, "3=0x41 0x42 " is exactly 12 characters; "0x45" and "4=9" are
            // not joined although together they would fit.
            Assert.Equal(new List<string> { "1=5", "3=0x41 0x42 ", "0x43 0x44 ", "0x45", "4=9" }, Data(ParamBarcodes.GetBarcodes(12, true)));
        }

        [Fact]
        public void ANewConfigurationCarriesThePageSetupAndSizesThatNameWhatTheySelect()
        {
            // The report dialogs themselves need WPF; this checks what they read.
            ApplicationManager manager = TestSetup.Manager;
            ScannerPlugInVersion version = TestPlugins.Import("RPTPS", "RPTPS-M1", "01.00", "PRPTPS00");
            Scanner scanner = manager.GetScanner(version);
            // A new configuration carries the six page-setup options 100100 to 100105.
            foreach (string id in new[] { "100100", "100101", "100102", "100103", "100104", "100105" })
            {
                Assert.True(scanner.ConfigOptionsDictionary.ContainsKey(id), id);
            }
            foreach (ParameterValue paper in scanner.ConfigOptionsDictionary["100100"].ParaValues.Values)
            {
                // Each paper option's value keys the paper size list, and that size's name begins
                // with the option's caption and a space.
                Assert.StartsWith(paper.Caption + " ", manager.BarcodeReportObj.GetPaperSizeList()[paper.Value].PaperName);
            }
            foreach (ParameterValue mil in scanner.ConfigOptionsDictionary["100301"].ParaValues.Values)
            {
                // Each mil option's caption equals the desc of the barcode format under the same
                // key.
                Assert.Equal(mil.Caption, ((milSizeInfo)manager.BarcodeReportObj.GetBarcodeFormats()[mil.Value]).desc);
            }
            Assert.Equal("10 mil", scanner.ConfigOptionsDictionary["100301"].CurrentValue.Caption);

            // The height and mil limits start at the values the dialog's code starts them at.
            Assert.Equal("500", manager.Resources.GetSettingNode("/appconfig/settings/reporter/max-1-barcode-height"));
            Assert.Equal("280", manager.Resources.GetSettingNode("/appconfig/settings/reporter/max-16-barcode-height"));
            Assert.Equal("500", manager.Resources.GetSettingNode("/appconfig/settings/reporter/max-6-barcode-height-landscape"));
            Assert.Equal("11", manager.Resources.GetSettingNode("/appconfig/settings/reporter/max-1-barcode-mil-landscape"));

            // The restore-defaults label prints the setting's data, which the preview's barcode holds.
            Assert.Equal(new SingleBarcodeReport().GetReportResource("set-defaults-barcodes/barcode"),
                manager.Resources.GetSettingNode("/appconfig/settings/reporter/single-barcode-report-set-defaults/barcode-data"));
        }

        [Fact]
        public void BarcodesPerPageAreLimitedByPaperAndOrientation()
        {
            BarcodeReport report = new BarcodeReport();
            int portrait = 20, landscape = 20, a5 = 20, few = 2;
            // As the variable names use them, the first argument is the paper and the second the
            // orientation; each call lowers the count to that page's limit.
            report.GetMaxBarcodesPerPage(0, 0, ref portrait);
            report.GetMaxBarcodesPerPage(0, 1, ref landscape);
            report.GetMaxBarcodesPerPage(3, 0, ref a5);
            report.GetMaxBarcodesPerPage(0, 0, ref few);
            // 20 becomes 15 in portrait, 6 in landscape and 10 on paper 3, while a request for 2
            // stays 2.
            Assert.Equal(new int[] { 15, 6, 10, 2 }, new int[] { portrait, landscape, a5, few });

            Dictionary<string, string> perPage = report.GetBarcodesPerPageList();
            // The list is keyed "0", "1", …, and each entry must be larger than the one before.
            for (int i = 1; i < perPage.Count; i++)
            {
                Assert.True(int.Parse(perPage[i.ToString()]) > int.Parse(perPage[(i - 1).ToString()]));
            }
            Assert.Equal(4, report.GetBarcodeTypes().Count);
            // Format key "2" is the "10 mil" caption the new configuration starts with.
            Assert.Equal("10 mil", ((milSizeInfo)report.GetBarcodeFormats()["2"]).desc);
        }

        [Fact]
        public void StagingCsvHasTitleRowQuotingAndOfflineColumns()
        {
            StagingOnlineScannerListReport report = new StagingOnlineScannerListReport(false);
            ScannerStagingInfo scanner = new ScannerStagingInfo();
            scanner.scannerFamily = "Family A";
            scanner.serialNumber = "S1";
            // A comma and quotes in the value force CSV quoting: the field is wrapped in quotes
            // and inner quotes doubled.
            scanner.ConfigFileName = "cfg, \"main\"";
            scanner.Status = "Done";
            report.GetStagingReportInfo().StagingScannerList.Add(scanner);
            string folder = TestSetup.NewFolder();

            report.SaveOfflineCSVReport(Path.Combine(folder, "offline.csv"));
            string[] offline = File.ReadAllLines(Path.Combine(folder, "offline.csv"));
            Assert.Equal("Family,Serial number,Model,Manufactured,E-programmed,Firmware,Configuration,Config version", offline[0]);
            // Model, manufacture date, programming date and firmware are empty, and the config
            // version column ends the row empty.
            Assert.Equal("Family A,S1,,,,,\"cfg, \"\"main\"\"\",", offline[1]);

            report.IsOnlineList = true;
            // With the title row off, the file holds only the scanner's line.
            report.CSVTitleRowVisable = false;
            report.SaveCSVReport(Path.Combine(folder, "online.csv"));
            string[] online = File.ReadAllLines(Path.Combine(folder, "online.csv"));
            Assert.Single(online);
            // The online layout ends with the Status value.
            Assert.EndsWith(",,Done", online[0]);
        }

        [Fact]
        public void DataViewCsvShowsOrDropsControlCharacters()
        {
            DataViewReport report = new DataViewReport();
            DataViewInfo item = new DataViewInfo();
            item.ItemTime = "10:00";
            item.ItemLength = 4;
            // Two letters followed by a carriage return and a 0x1D control character.
            item.SanDataOutput = "AB\r\x1D";
            report.GetDataReportViewInfo().DataVieItemList.Add(item);
            string file = Path.Combine(TestSetup.NewFolder(), "data.csv");

            report.DisplaySpecialChars = true;
            report.SaveCSVReport(file);
            // Row 0 is the title row; with DisplaySpecialChars the control characters are written
            // as <CR> and <0x1D>.
            Assert.Equal("10:00,,,4,,AB<CR><0x1D>,", File.ReadAllLines(file)[1]);

            report.DisplaySpecialChars = false;
            report.SaveCSVReport(file);
            // Without it the control characters are dropped, leaving "AB".
            Assert.Equal("10:00,,,4,,AB,", File.ReadAllLines(file)[1]);
        }

        [Fact]
        public void SingleBarcodeResourcesComeFromTheReporterFile()
        {
            SingleBarcodeReport report = new SingleBarcodeReport();
            report.InitSingleBarcodeReport();
            ResourceInfo resource = null;
            report.LoadReportResources(GlobalEnumerations.ReportTypes.SPP_MASTER, ref resource);
            // Title slot 1 holds the report title, and slot 2 is empty for this report.
            Assert.Equal("Serial Port Profile (Master) Pairing Barcode", resource.title[1]);
            Assert.Equal("", resource.title[2]);
            Assert.StartsWith("Bluetooth profile", report.GetReportResource("pairing-barcode-report-spp-master/pairing-barcode-profile-caption"));
            // A resource path that does not exist yields "".
            Assert.Equal("", report.GetReportResource("no-such-report/caption"));
        }

        [Fact]
        public void LogErrorWritesOnlyWhenLoggingIsEnabled()
        {
            // The reporter log lives under ApplicationData in Logs/Reporter.log.
            string log = Path.Combine(Paths.ApplicationData.Replace('\\', Path.DirectorySeparatorChar), "Logs", "Reporter.log");
            // Guid suffixes keep the texts unique in a log that other runs also write to.
            string quiet = "quiet " + Guid.NewGuid(), loud = "loud " + Guid.NewGuid();
            ReporterUtil.LoggingEnabled = false;
            ReporterUtil.LogError(quiet, null);
            ReporterUtil.LoggingEnabled = true;
            ReporterUtil.LogError(loud, new InvalidOperationException("cause"));
            // Logging is switched off again so later tests do not write to the log.
            ReporterUtil.LoggingEnabled = false;
            string text = File.ReadAllText(log);
            Assert.Contains(loud, text);
            // The exception's message is logged along with the text.
            Assert.Contains("cause", text);
            Assert.DoesNotContain(quiet, text);
        }
    }
}
