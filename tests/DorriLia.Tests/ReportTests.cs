using System;
using NGReporter;
using Xunit;

namespace DorriLia.Tests
{
    /// <summary>
    /// Reports and printing: the parts that run without WPF.
    /// </summary>
    public class ReportTests
    {
        [Fact]
        public void ReportObjectsLoadWithoutWpf()
        {
            // ApplicationManager builds these in its field initializers: none may hold a WPF type in a field.
            object[] reports = { new BarcodeReport(), new SummaryReport(), new SMSReport(), new StagingReport(),
                new StagingScannerListReport(), new StagingOnlineScannerListReport(true), new DataViewReport(),
                new SingleBarcodeReport(), new DLParsingReport(), new BiOpticReport(), new StatisticsReport(),
                new SummaryReportInfo(), new SMSReportInfo(), new BiOpticReportInfo(), new DLParsingReportInfo(),
                new StatisticsReportInfo(), new ResourceInfo(), new NGSolutionGlobals.NGPrint() };
            ParamBarcodes.DataFilePath = "x";
            Assert.Equal(18, reports.Length);
        }
    }
}
