using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using NGSolutionGlobals;
using NGValidator;
using Xunit;

namespace DorriLia.Tests
{
    /// <summary>
    /// Builds plug-in files in the plug-in format (a zip of CONFIGXML.xml and, optionally,
    /// FirmwareDownload.xml, signed with the self-hash mark) and imports them through
    /// ApplicationManager.ImportPlugin. The plug-in repository is shared by everyone running
    /// tests: use a family name of your own (no '-'), and a revision of 5 characters ("01.00").
    /// </summary>
    public static class TestPlugins
    {
        /// <summary>
        /// A small parameter tree: GENERAL (a list and a flag), IMAGING (a number) and CABLE, whose
        /// CABLE-type group holds the cables USB (45001, 45005) and RS232 (45002, 45007).
        /// </summary>
        public const string SampleParameters =
            "<group name='GENERAL' title='General' ui-type='CATEGORY'>" +
            "<parameter id='1' title='Beeper volume' ui-type='list' permission='R W P' value-type='B' data-type='B' default='0'>" +
            "<value caption='High'>0</value><value caption='Medium'>1</value><value caption='Low'>2</value></parameter>" +
            "<parameter id='2' title='Decode beep' ui-type='check' permission='R W P' value-type='F' data-type='F' default='1' />" +
            "</group>" +
            "<group name='IMAGING' title='Imaging' ui-type='CATEGORY'>" +
            "<parameter id='300' title='Exposure' ui-type='text' permission='R W P' value-type='W' data-type='W' default='100' />" +
            "</group>" +
            "<group name='CABLE' title='Cables' ui-type='CATEGORY'>" +
            "<group name='CABLES' title='Cables' ui-type='CABLE'>" +
            "<group name='USB' title='USB' ui-type='DEFAULT'>" +
            "<parameter id='45001' title='Host type' ui-type='list' permission='R W P' value-type='B' data-type='B' default='0'>" +
            "<value caption='HID keyboard'>0</value><value caption='COM port'>1</value></parameter>" +
            "<parameter id='45005' title='Polling interval' ui-type='text' permission='R W P' value-type='W' data-type='W' default='8' />" +
            "</group>" +
            "<group name='RS232' title='RS-232' ui-type='DEFAULT'>" +
            "<parameter id='45002' title='Baud rate' ui-type='list' permission='R W P' value-type='B' data-type='B' default='6'>" +
            "<value caption='9600'>6</value><value caption='115200'>10</value></parameter>" +
            "<parameter id='45007' title='Stop character' ui-type='text' permission='R W P' value-type='A' data-type='B' default='0x0D' />" +
            "</group></group></group>";

        /// <summary>
        /// Writes the plug-in file into folder and returns its path. parametersXml is the content of
        /// the parameters node (group and parameter elements as PluginManager.ReadParameters reads
        /// them); extraXml is added to the plug-in node as it is (capabilities, programming-barcodes,
        /// firmware-components, images...); firmwareDownloadCapability (a FirmwareDownloadCapabilities
        /// name), when given, adds a FirmwareDownload.xml.
        /// </summary>
        public static string Build(string folder, string family, string model, string revision, string firmware,
            string parametersXml, string extraXml = "", string firmwareDownloadCapability = null)
        {
            string config = "<plug-in family='" + family + "' name='" + model + "' revision='" + revision + "' build='1' firmware='" + firmware + "'>" +
                "<models><model>" + model + "</model></models>" + extraXml + "<parameters>" + parametersXml + "</parameters></plug-in>";
            string file = Path.Combine(folder, family + "-" + model + "-" + revision + ".scnplg");
            using (ZipArchive zip = ZipFile.Open(file, ZipArchiveMode.Create))
            {
                write(zip, "CONFIGXML.xml", config);
                if (firmwareDownloadCapability != null)
                {
                    write(zip, "FirmwareDownload.xml", "<firmware-download capability='" + firmwareDownloadCapability + "' driver-version='1.0.0.0' />");
                }
            }
            Assert.True(Validator.AddSelfHash(file));
            return file;
        }

        /// <summary>
        /// Builds the plug-in, removes an earlier copy of it from the repository, imports it
        /// through ApplicationManager.ImportPlugin and returns the imported version.
        /// </summary>
        public static ScannerPlugInVersion Import(string family, string model, string revision, string firmware,
            string parametersXml = SampleParameters, string extraXml = "", string firmwareDownloadCapability = null)
        {
            ApplicationManager manager = TestSetup.Manager;
            string file = Build(TestSetup.NewFolder(), family, model, revision, firmware, parametersXml, extraXml, firmwareDownloadCapability);
            string installed = Path.Combine(Paths.ApplicationData.Replace('\\', Path.DirectorySeparatorChar), "Plug-ins", family + "-" + model + "-" + revision);
            if (Directory.Exists(installed))
            {
                Directory.Delete(installed, true);
            }
            string name;
            Assert.Equal(GlobalEnumerations.IOReturnCodes.Success, manager.ImportPlugin(file, out name));
            ScannerPlugInVersion version = manager.GetScannerPluginVersion(name);
            Assert.True(version.IsAvailable);
            return version;
        }

        private static void write(ZipArchive zip, string name, string text)
        {
            using (StreamWriter writer = new StreamWriter(zip.CreateEntry(name).Open(), Encoding.UTF8))
            {
                writer.Write(text);
            }
        }
    }
}
