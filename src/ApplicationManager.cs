/*
 * Part of ApplicationManager that drives scanner LED and beeper feedback, reads and writes scanner
 * attributes, checks whether a group of scanners can share one plugin, and loads, saves and emails
 * SMS packages. A requested RSM state becomes an ordered list of beeper/LED codes, which is
 * translated per model and sent through RSMControl. For RSM2 scanners this can run on a separate
 * worker thread. Attribute reads and writes use XML attribute lists to learn the RSM version, the
 * config name and the Multipoint setting. The package wrappers keep each rule's plugin, the
 * IsSaved flag and the recent-file list in step with what was loaded or written.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Net;
using System.Xml;
using NGSolutionGlobals;
using NGScannerCommunication;
using NGSynapseCodec;
using System.Threading;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Collections;
using NGReportGen;
using NGADFMachine;
using NGWebServiceManager;
using System.ServiceProcess;
using NGPluginManager;
using NGSMSPackage;
using System.Windows;
using NGSFDManager;
using NGDLParsingCodec;
using NGStatistics;
using NGEmailClient;

namespace DorriLia
{
    public partial class ApplicationManager : IScannerDataProvider
    {
        // ***********************
        // ****** Constants ******
        // ***********************
        private const long megaByte = 1048576;

        #region Private variables
        private NGSolutionGlobals.FindMultipleScannerData dslDataBinder;
        private NGSolutionGlobals.ScannerEx dataViewScanner;
        #endregion

        #region Event handlers
        private WebServiceManager.WebServiceQueryStartedEventHandler ws_WebServiceQueryStartedEvent;
        private WebServiceManager.URLAvailableEventHandler ws_AppUpdateManifestURLAvailableEvent;
        private WebServiceManager.LanguageListAvailableEventHandler ws_LanguageListAvailableEvent;
        private WebServiceManager.PluginListAvailableEventHandler ws_AllPluginsListAvailableEvent;
        private WebServiceManager.PluginListAvailableEventHandler ws_PluginListByFamilyAvailableEvent;
        private WebServiceManager.PluginListAvailableEventHandler ws_PluginListByModelAvailableEvent;
        private WebServiceManager.PluginListAvailableEventHandler ws_PluginListByModelandFirmwareVersionAvailableEvent;
        private WebServiceManager.DownLoadListEventHandler ws_DownLoadListEvent;
        private WebServiceManager.DownLoadListEventHandler ws_AppUpdateManifestDownLoadEvent;
        private WebServiceManager.DownloadListProgressEventHandler ws_DownloadListProgressEvent;
        private WebServiceManager.OnErrorEventHandler ws_ErrorEvent;
        private EventHandler eventHandler;
        private static ApplicationManager _AppManager;
        private Thread memoryManagerThread;
        #endregion

        private bool _RestartOnApplicationExit;
        private SMSPackageManager smsPackageManager;
        private StatisticsManager statisticsManager;
        private SFDManager sfdManager;
        private RSMControl rsmControl;
        private SPCIControl spciControl;
        private object mainWindowObject;
        private bool isDSLTabOpen;

        /// <summary>
        /// Discovery handler: each reported scanner is set to Idle asynchronously, so the loop does
        /// not wait for LED commands. Non-RSM2 scanners are skipped inside SetRSMScannerStateAsync,
        /// and Bluetooth ones end up in the Connected state.
        /// </summary>
        private void rsmControl_ScannersFound(object sender, RSMScannerDiscoveryArgs e)
        {

            foreach (RSMScanner scanner in e.Scanners)
            {
                SetRSMScannerStateAsync(scanner, GlobalEnumerations.RSMScannerStates.Idle);
            }
        }

        /// <summary>
        /// A scanner counts as Bluetooth when its DeviceClass property, lower-cased, contains
        /// "cordless" but not "base". A cordless base, or a scanner without the property, gives
        /// false. For example, "Cordless Handheld" gives true and "Cordless Base" gives false.
        /// </summary>
        public bool IsBluetoothScanner(RSMScanner ScannerItem)
        {
            if (ScannerItem.Properties.ContainsKey("DeviceClass"))
            {
                string deviceClass = ScannerItem.Properties["DeviceClass"].ToLower();
                if (deviceClass.Contains("cordless"))
                    return deviceClass.Contains("base") ? false : true;
            }
            return false;
        }

        /// <summary>
        /// Only scanners flagged IsRSM2 get a state change; for any other scanner the call does
        /// nothing. The work runs on a new thread that is started and never joined, so the caller
        /// returns before the delay and the LED command, and failures are swallowed in the thread
        /// method.
        /// </summary>
        public void SetRSMScannerStateAsync(RSMScanner scanner, GlobalEnumerations.RSMScannerStates state, int delay)
        {
            if (scanner.IsRSM2)
            {
                Thread t = new Thread(new ParameterizedThreadStart(SetRSMScannerStateSync));
                RSMCompositeScanner c = new RSMCompositeScanner();
                c.Scanner = scanner;
                c.State = state;
                c.Delay = delay;
                t.Start(c);
            }
        }

        /// <summary>
        /// Same as the three-argument overload with no delay.
        /// </summary>
        public void SetRSMScannerStateAsync(RSMScanner scanner, GlobalEnumerations.RSMScannerStates state)
        {
            SetRSMScannerStateAsync(scanner, state, 0);
        }

        /// <summary>
        /// A model name beginning with "MP" marks a slow scanner, whose delay before a state change
        /// is multiplied by five.
        /// </summary>
        public bool IsSlowScanner(RSMScanner rsmScanner)
        {
            if (rsmScanner.Model.StartsWith("MP"))
                return true;
            return false;
        }

        /// <summary>
        /// Runs on the calling thread, unlike SetRSMScannerStateAsync, and does not check IsRSM2.
        /// </summary>
        public void SetRSMScannerStateSync(RSMScanner scanner, GlobalEnumerations.RSMScannerStates state)
        {
            SetRSMScannerStateSync(scanner, state, 0);
        }

        /// <summary>
        /// Packs the arguments into the same RSMCompositeScanner that the async path hands to its
        /// thread, so both paths share one implementation.
        /// </summary>
        public void SetRSMScannerStateSync(RSMScanner scanner, GlobalEnumerations.RSMScannerStates state, int delay)
        {
            RSMCompositeScanner c = new RSMCompositeScanner();
            c.Delay = delay;
            c.Scanner = scanner;
            c.State = state;
            SetRSMScannerStateSync(c);
        }

        /// <summary>
        /// Takes object so it can serve as a ParameterizedThreadStart target; Data must be an
        /// RSMCompositeScanner. Every exception, a bad cast included, is caught and dropped, so a
        /// failed state change leaves no trace.
        /// </summary>
        private void SetRSMScannerStateSync(object Data)
        {
            try
            {
                GlobalEnumerations.RSMScannerStates state = ((RSMCompositeScanner)Data).State;

                // Delay goes to Thread.Sleep, so it is in milliseconds; zero or a negative value
                // means no wait. Example: a Delay of 200 waits 1000 ms on an "MP" model and 200 ms
                // on others.
                if (((RSMCompositeScanner)Data).Delay > 0)
                {
                    if (IsSlowScanner(((RSMCompositeScanner)Data).Scanner))
                        Thread.Sleep(((RSMCompositeScanner)Data).Delay * 5);
                    else
                        Thread.Sleep(((RSMCompositeScanner)Data).Delay);
                }

                RSMScanner s = ((RSMCompositeScanner)Data).Scanner;

                // A Bluetooth scanner asked to go Idle is shown as Connected instead. It therefore
                // gets the Connected pattern, which also clears its red LEDs.
                if (IsBluetoothScanner(s) && state == GlobalEnumerations.RSMScannerStates.Idle)
                {
                    state = GlobalEnumerations.RSMScannerStates.Connected; // BT always on
                }

                // Each case builds the ordered code list for one state and sends it in a single
                // ScannerFlashBeep call; a state with no case sends nothing.
                List<BeeperLEDCode> led = new List<BeeperLEDCode>();

                switch (state)
                {
                    case GlobalEnumerations.RSMScannerStates.Idle:
                    case GlobalEnumerations.RSMScannerStates.DirectReadDetected:
                        led.Add(BeeperLEDCode.GreenLEDOff);
                        led.Add(BeeperLEDCode.GreenLEDBlinkFast);
                        // The TimeSpan is the delay passed on to ControlBeeperLED; for Bluetooth
                        // scanners ScannerFlashBeep replaces it with one second.
                        ScannerFlashBeep(s, led, new TimeSpan(0, 0, 0, 0, 100));
                        break;
                    case GlobalEnumerations.RSMScannerStates.OpenSenseDetected:
                        led.Add(BeeperLEDCode.GreenLEDOff);
                        led.Add(BeeperLEDCode.GreenLEDBlinkVeryFast);
                        ScannerFlashBeep(s, led, new TimeSpan(0, 0, 0, 0, 100));
                        break;
                    case GlobalEnumerations.RSMScannerStates.Connecting:
                        led.Add(BeeperLEDCode.GreenLEDBlinkVeryFast);
                        led.Add(BeeperLEDCode.RedLEDBlinkSlow);
                        ScannerFlashBeep(s, led, new TimeSpan(0, 0, 0, 0, 10));
                        break;
                    case GlobalEnumerations.RSMScannerStates.ConnectingFailed:
                        led.Add(BeeperLEDCode.GreenLEDBlinkOff);
                        led.Add(BeeperLEDCode.RedLEDBlinkOff);
                        led.Add(BeeperLEDCode.GreenLEDOff);
                        led.Add(BeeperLEDCode.RedLEDOn);
                        ScannerFlashBeep(s, led, new TimeSpan(0, 0, 0, 0, 10));
                        break;
                    case GlobalEnumerations.RSMScannerStates.Connected:
                        if (IsBluetoothScanner(s))
                        {
                            led.Add(BeeperLEDCode.RedLEDOff);
                            led.Add(BeeperLEDCode.RedLEDBlinkOff);
                        }
                        led.Add(BeeperLEDCode.GreenLEDOff);
                        led.Add(BeeperLEDCode.GreenLEDBlinkFast);
                        ScannerFlashBeep(s, led, new TimeSpan(0, 0, 0, 0, 100));
                        break;
                    case GlobalEnumerations.RSMScannerStates.AppManagerConnected:
                        led.Add(BeeperLEDCode.RedLEDBlinkOff);
                        led.Add(BeeperLEDCode.RedLEDOff);
                        led.Add(BeeperLEDCode.GreenLEDBlinkOff);
                        led.Add(BeeperLEDCode.GreenLEDOn);
                        ScannerFlashBeep(s, led, new TimeSpan(0, 0, 0, 0, 100));
                        break;
                    case GlobalEnumerations.RSMScannerStates.Firmware:
                        led.Add(BeeperLEDCode.GreenLEDBlinkVeryFast);
                        led.Add(BeeperLEDCode.RedLEDBlinkSlow);
                        led.Add(BeeperLEDCode.HighMedLowHighMedLowBeeps);
                        ScannerFlashBeep(s, led, new TimeSpan(0, 0, 0, 0, 10));
                        break;
                    case GlobalEnumerations.RSMScannerStates.ConnectedToMultipoint:
                        led.Add(BeeperLEDCode.GreenLEDBlinkFast);
                        led.Add(BeeperLEDCode.HighMedLowHighMedLowBeeps);
                        ScannerFlashBeep(s, led, new TimeSpan(0, 0, 0, 0, 10));
                        break;
                    case GlobalEnumerations.RSMScannerStates.Testing:
                        led.Add(BeeperLEDCode.HighMedLowHighMedLowBeeps);
                        ScannerFlashBeep(s, led, new TimeSpan(0, 0, 0, 0, 10));
                        break;
                    case GlobalEnumerations.RSMScannerStates.BluetoothOnIdle:
                        led.Add(BeeperLEDCode.GreenLEDBlinkOff);
                        led.Add(BeeperLEDCode.GreenLEDOff);
                        led.Add(BeeperLEDCode.RedLEDOff);
                        led.Add(BeeperLEDCode.RedLEDBlinkVeryFast);
                        // BluetoothOnIdle is the only state that checks the result. It tries up to
                        // three times, 300 ms apart, and stops at the first Success; after three
                        // failures it gives up silently.
                        RSMStatus status = RSMStatus.Success;
                        for (int i = 0; i < 3; i++)
                        {
                            status = ScannerFlashBeep(s, led, new TimeSpan(0, 0, 0, 0, 100));
                            if (status == RSMStatus.Success)
                            {
                                break;
                            }
                            Thread.Sleep(300);
                        }
                        break;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sends a list of beeper/LED codes. Bluetooth scanners always get a one-second delay,
        /// whatever the caller passed. A model longer than eight characters whose first eight
        /// characters contain "78" gets each code translated to a model-specific integer; every
        /// other model receives the enum list unchanged.
        /// </summary>
        public RSMStatus ScannerFlashBeep(RSMScanner scanner, List<BeeperLEDCode> codeList, TimeSpan delay)
        {
            if (IsBluetoothScanner(scanner))
            {
                delay = new TimeSpan(0, 0, 1);
            }

            if (scanner != null && scanner.Model.Length > 8 && scanner.Model.Substring(0, 8).Contains("78"))
            {
                // For each code, the matching LEDCodeMap table is searched for a key that the
                // upper-cased model starts with, and that key's value is used. If the code has no
                // table, or no key matches, the enum's own integer value is sent instead, so the
                // output always has one entry per input code.
                List<int> mobilecodeList = new List<int>();
                foreach (BeeperLEDCode code in codeList)
                {
                    Dictionary<string, int> convertedLedCodes = null;
                    switch (code)
                    {
                        case BeeperLEDCode.GreenLEDOn:
                            convertedLedCodes = LEDCodeMap.GreenLEDOn;
                            break;
                        case BeeperLEDCode.GreenLEDOff:
                            convertedLedCodes = LEDCodeMap.GreenLEDOff;
                            break;
                        case BeeperLEDCode.RedLEDOn:
                            convertedLedCodes = LEDCodeMap.RedLEDOn;
                            break;
                        case BeeperLEDCode.RedLEDOff:
                            convertedLedCodes = LEDCodeMap.RedLEDOff;
                            break;
                        case BeeperLEDCode.ShortLowHighHighBeepWithGreenLED:
                            convertedLedCodes = LEDCodeMap.ShortLowHighHighBeepWithGreenLED;
                            break;
                        case BeeperLEDCode.HighMedLowHighMedLowBeeps:
                            convertedLedCodes = LEDCodeMap.HighMedLowHighMedLowBeeps;
                            break;
                        case BeeperLEDCode.RedLEDBlinkVeryFast:
                            convertedLedCodes = LEDCodeMap.RedLEDBlinkVeryFast;
                            break;
                        case BeeperLEDCode.RedLEDBlinkSlow:
                            convertedLedCodes = LEDCodeMap.RedLEDBlinkSlow;
                            break;
                        case BeeperLEDCode.RedLEDBlinkOff:
                            convertedLedCodes = LEDCodeMap.RedLEDBlinkOff;
                            break;
                        case BeeperLEDCode.GreenLEDBlinkVeryFast:
                            convertedLedCodes = LEDCodeMap.GreenLEDBlinkVeryFast;
                            break;
                        case BeeperLEDCode.GreenLEDBlinkFast:
                            convertedLedCodes = LEDCodeMap.GreenLEDBlinkFast;
                            break;
                        case BeeperLEDCode.GreenLEDBlinkOff:
                            convertedLedCodes = LEDCodeMap.GreenLEDBlinkOff;
                            break;
                        default:
                            convertedLedCodes = null;
                            break;
                    }

                    bool added = false;
                    if (convertedLedCodes != null)
                    {
                        // Keys are tried in the dictionary's enumeration order and the first
                        // prefix match wins, so when two prefixes overlap the result depends on
                        // that order.
                        foreach (string model in convertedLedCodes.Keys)
                        {
                            if (scanner.Model.ToUpper().StartsWith(model))
                            {
                                mobilecodeList.Add(convertedLedCodes[model]);
                                added = true;
                                break;
                            }
                        }
                    }
                    if (!added)
                        mobilecodeList.Add((int)code);
                }
                return RSMControl.ControlBeeperLED(scanner, mobilecodeList, delay);
            }
            else
                return RSMControl.ControlBeeperLED(scanner, codeList, delay);
        }

        /// <summary>
        /// Single-code variant, serialized through lockObject so that concurrent callers cannot
        /// interleave commands. Models starting with LS4278 or DS6878 look up the code's enum name
        /// in one table, and models containing 3578 look it up in another. When the name is not in
        /// the table, or the model matches neither, the plain enum code is sent.
        /// </summary>
        private RSMStatus ScannerFlashBeep(RSMScanner scanner, BeeperLEDCode code)
        {
            lock (lockObject)
            {
                if (scanner.Model.StartsWith("LS4278") || scanner.Model.StartsWith("DS6878"))
                {
                    if (BeeperLEDCodesLS4278.ContainsKey(code.ToString()))
                        return RSMControl.ControlBeeperLED(scanner, BeeperLEDCodesLS4278[code.ToString()]);
                }
                else if (scanner.Model.Contains("3578"))
                {
                    if (BeeperLEDCodesLS3578.ContainsKey(code.ToString()))
                        return RSMControl.ControlBeeperLED(scanner, BeeperLEDCodesLS3578[code.ToString()]);
                }
                return RSMControl.ControlBeeperLED(scanner, code);
            }
        }

        /// <summary>
        /// Fetches attributes 20011 and 616 in one request and updates the scanner object in place.
        /// It returns ScannerAttrib when the fetch fails and InvalidReply when the reply is not
        /// XML. It returns Success once the config name is found, and DataUnknown when it is not
        /// found or on any other exception.
        /// </summary>
        public RSMStatus RefreshConfigName(ref RSMScanner scanner)
        {
            try
            {
                string responseBody;
                string requestBody = "<attrib_list>20011,616</attrib_list>";
                if (RSMControl.GetScannerAttributes(scanner, requestBody, out responseBody) != RSMControl.ErrorCodes.Success)
                    return RSMControl.ErrorCodes.ScannerAttrib;
                XmlDocument xmlDoc = new XmlDocument();
                // Occurrences of "&#x3;" are removed before parsing, because XML 1.0 does not
                // allow a character reference to that control character and XmlDocument would
                // reject the reply.
                try { xmlDoc.InnerXml = responseBody.Replace("&#x3;", string.Empty); }
                catch (Exception) { return RSMControl.ErrorCodes.InvalidReply; }
                // Only the children of the first node are read. The loop returns as soon as the
                // config-name attribute is seen, so nothing after it in the reply is examined,
                // attribute 20011 included.
                foreach (XmlNode attrib in xmlDoc.FirstChild.ChildNodes)
                {
                    if (attrib.Name == "attribute")
                    {
                        if (attrib["id"].InnerText.Trim() == "20011")
                        {
                            try
                            {
                                string versionString = attrib["value"].InnerText;
                                // The value of attribute 20011 is parsed as a Version, and "2.0"
                                // or higher sets IsRSM2: "2.1" does, "1.9" does not. A value that
                                // Version cannot parse is ignored and leaves IsRSM2 unchanged.
                                if (new Version(versionString) >= new Version(2, 0))
                                {
                                    scanner.IsRSM2 = true;
                                }
                            }
                            catch { }
                        }
                        // The config name is stored as received, including any space padding added
                        // by SetConfigName.
                        if (attrib["id"].InnerText.Trim() == GlobalConstants.USB_CONFIG_NAME_PARAMETER)
                        {
                            string configName = attrib["value"].InnerText;
                            scanner.ConfigName = configName;
                            return RSMControl.ErrorCodes.Success;
                        }
                    }
                }
                return RSMControl.ErrorCodes.DataUnknown;
            }
            catch { return RSMControl.ErrorCodes.DataUnknown; }
        }

        /// <summary>
        /// Returns true when no Bluetooth base in the list is left in Multipoint. Each base found
        /// in Multipoint is switched out of it without persisting the change and then read again.
        /// The first base still in Multipoint makes the method return false, and any bases changed
        /// before it stay changed. An empty list returns true.
        /// </summary>
        public bool IsBluetoothScannersFirmwareDownloadReady(List<RSMScanner> scannerList)
        {
            foreach (RSMScanner scanner in scannerList)
            {
                if (scanner.BluetoothState == RSMScanner.BluetoothStates.Base)
                {
                    // Needs to disable Multipoint if it's selected
                    if (IsMultipoint(scanner))
                    {
                        // make base host mode for the time being
                        DisableMultipoint(scanner, false);
                        // double check
                        if (IsMultipoint(scanner))
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Reads attribute 538 and returns true only if the text of the first "value" element is
        /// "true", ignoring case. A failed read, an empty reply or a parse error gives false.
        /// </summary>
        public bool IsMultipoint(RSMScanner scanner)
        {
            try
            {
                string responseBody;
                string requestBody = "<attrib_list>538</attrib_list>";
                if (RSMControl.GetScannerAttributes(scanner, requestBody, out responseBody) == RSMControl.ErrorCodes.Success)
                {
                    XmlDocument xmlDoc = new XmlDocument { InnerXml = responseBody };
                    XmlNodeList nodes = xmlDoc.GetElementsByTagName("value");
                    if (nodes[0].InnerText.ToLower() == "true")
                    {
                        return true;
                    }
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Writes False to attribute 538, and persistance is passed to SetAttributes to choose
        /// whether the change is kept. Returns false only when SetAttributes throws.
        /// </summary>
        public bool DisableMultipoint(RSMScanner scanner, bool persistance)
        {
            try
            {
                RSMControl.SetAttributes(scanner, "<attrib_list><attribute><id>538</id><datatype>F</datatype><value>False</value></attribute></attrib_list>", persistance);
            }
            catch 
            { 
                return false;
            }
            return true;
        }
        
        // If the compare is not successful, the oldestPlugin would be a garbage
        public bool CompareRSMScanners(List<RSMScanner> scannerList, out RSMScanner oldestPlugIn)
        {
            // Default result for early failures: an empty scanner on the loopback address. An
            // empty list returns false. A single scanner is returned as the oldest with true, and
            // none of the plugin checks below run.
            oldestPlugIn = new RSMScanner(String.Empty, String.Empty, IPAddress.Loopback);
            if (scannerList.Count == 0)
                return false;
            if (scannerList.Count == 1)
            {
                oldestPlugIn = scannerList[0];
                return true;
            }
            List<RSMScanner> checkedScanners = new List<RSMScanner>();
            // The first scanner is both the starting reference and the starting oldest pick. The
            // reference is replaced only when it has no available plugin and a later scanner does.
            RSMScanner referenceScanner = scannerList[0];
            oldestPlugIn = scannerList[0];
            
            foreach (RSMScanner scanner in scannerList)
            {
                RSMScanner s = scanner;

                // Scanners with any Bluetooth state are refreshed first. A base with no secondary
                // model fails the whole comparison unless its latest plugin is available and has
                // exactly one firmware component.
                if (s.BluetoothState > 0)
                {
                    // RefreshScanner takes the local s by ref, so if it assigns a different
                    // object, s carries on with that object while the list entry is left as it
                    // was.
                    rsmControl.RefreshScanner(ref s);
                    if (s.BluetoothState == RSMScanner.BluetoothStates.Base && string.IsNullOrEmpty(s.SecondaryModel))
                    {
                        if (!s.LatestPlugIn.IsAvailable)
                            return false; // The scanner firmware is not available in plugin manager
                        if (s.LatestPlugIn.FirmwareComponents.Count > 1)
                        {
                            return false; // Only support single cmp bluetooth firmware
                        }
                    }
                }
                // Firmware strings are compared case-insensitively as text, not as versions.
                // Example: with oldest "B2" and s "A9" the result is positive, so s becomes the
                // oldest; by the same rule "10" sorts before "9".
                if (String.Compare(oldestPlugIn.Firmware, s.Firmware, true) > 0)
                {
                    RSMScanner previousPick = oldestPlugIn;
                    // Select the oldest plugin
                    oldestPlugIn = s;
                    // We need to remember the first "secondary model" in case there was one
                    // which is needed for the package building.  when bluetooth is involved
                    // this is how package owner can tell what bluetooth it has.
                    // for example radios comes up in loopback mode as LS52xx-DR instead
                    // of LS52xx-BT, so using the BT as secondary
                    if (string.IsNullOrEmpty(oldestPlugIn.SecondaryModel) &&
                        !string.IsNullOrEmpty(previousPick.SecondaryModel))
                    {
                        // Set the 2ndary model to whats in the list
                        oldestPlugIn.SecondaryModel = previousPick.SecondaryModel;
                        oldestPlugIn.SecondaryFirmware = previousPick.SecondaryFirmware;
                    }
                }
                // A scanner with an available plugin skips the model and firmware checks below and
                // is not added to checkedScanners. If the reference has no plugin, this scanner
                // becomes the reference. Otherwise both plugin names must match after upper-casing
                // and dropping their last character: "ABC1" and "abc2" match, and any mismatch
                // fails the comparison.
                if (s.PlugIn.IsAvailable)
                {
                    if (!referenceScanner.PlugIn.IsAvailable)
                    {
                        referenceScanner = s;
                        continue;
                    }
                    if (s.PlugIn.PluginNameEx.ToUpper().Substring(0, s.PlugIn.PluginNameEx.Length - 1).Equals(referenceScanner.PlugIn.PluginNameEx.ToUpper().Substring(0, referenceScanner.PlugIn.PluginNameEx.Length - 1)))
                    {
                        continue;
                    }
                    else
                    {
                        return false;
                    }
                }
                // A scanner without its own plugin must have its trimmed model listed by the
                // reference plugin, when the reference has one, and the same holds for any
                // secondary model.
                if (referenceScanner.PlugIn.IsAvailable && !referenceScanner.PlugIn.Models.Contains(s.Model.Trim()))
                {
                    return false;
                }                
                if (referenceScanner.PlugIn.IsAvailable && !String.IsNullOrEmpty(s.SecondaryModel) && !referenceScanner.PlugIn.Models.Contains(s.SecondaryModel.Trim()))
                {
                    return false;
                }
                // Each such scanner's firmware is checked against the reference firmware, and only
                // the IgnitionCheckFailed result rejects the set.
                if (CompareFirmware(referenceScanner.Firmware, s.Firmware) == GlobalEnumerations.FirmwareCompareReturnCodes.IgnitionCheckFailed)
                {
                    return false;
                }
                checkedScanners.Add(s);
            }
            ScannerPlugInVersion selectedPlugIn;

            // The plugin the checked scanners must fit is the reference's own plugin if it is
            // available. Otherwise it is the latest version of the first local plugin for the
            // reference model, or for the model pair when a secondary model is set. If there is no
            // local plugin, the comparison fails.
            if (referenceScanner.PlugIn.IsAvailable)
            {
                selectedPlugIn = referenceScanner.PlugIn;
            }
            else
            {
                List<ScannerPlugIn> localPluginList = new List<ScannerPlugIn>();
                if (!String.IsNullOrEmpty(referenceScanner.SecondaryModel))
                {
                    localPluginList = pluginManager.GetLocalPluginListByModels(referenceScanner.Model, referenceScanner.SecondaryModel);
                }
                else
                {
                    localPluginList = pluginManager.GetLocalPluginListByModel(referenceScanner.Model);

                }

                if (localPluginList.Count == 0)
                    return false;
                selectedPlugIn = localPluginList[0].LatestPlugIn;
            }

            // Only scanners that reached the end of the loop are in checkedScanners. Each one's model must
            // appear in the chosen plugin's model list.
            foreach (RSMScanner scanner in checkedScanners)
            {
                if (!selectedPlugIn.Models.Contains(scanner.Model))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Writes the config name persistently to attribute 616, right-padded with spaces to 16
        /// characters and XML-escaped; for example, "Store" becomes "Store" followed by eleven
        /// spaces. PadRight never shortens, so longer names are sent in full. Failures are
        /// swallowed, so the caller is not told whether the write worked.
        /// </summary>
        public void SetConfigName(string configName, RSMScanner Scanner)
        {
            try
            {
                // Privilege mode is turned off only for this write; the finally restores it even
                // when SetAttributes throws.
                rsmControl.EnterPrivilegeModeWhenProgramming = false;
                rsmControl.SetAttributes(Scanner, "<attrib_list><attribute><id>616</id><datatype>S</datatype><value>" + System.Security.SecurityElement.Escape(configName.PadRight(16, ' ')) + "</value></attribute></attrib_list>", true);
            }
            catch { }
            finally { rsmControl.EnterPrivilegeModeWhenProgramming = true; }
        }

        #region SMS Package Manager Wrapper Methods

        /// <summary>
        /// Marks the package just obtained from the manager as saved, so it starts out unmodified.
        /// </summary>
        public SMSPackage GetSMSPackage()
        {
            SMSPackage smsPackage = smsPackageManager.GetSMSPackage();
            smsPackage.GlobalData.IsSaved = true;
            return smsPackage;
        }

        /// <summary>
        /// Loads a package, and any status other than Valid is returned at once with its rules
        /// unresolved. For each rule the plugin is looked up by full name. A NotInstalled or Old
        /// plugin is imported from the package's extracted plugin folder when that file exists,
        /// then looked up again.
        /// </summary>
        public SMSPackage GetSMSPackage(string Filepath, bool UpdateRecentFileList)
        {
            SMSPackage currentPackage = smsPackageManager.GetSMSPackage(Filepath);
            if (currentPackage.Status != GlobalEnumerations.SMSPackageStates.Valid)
            {
                return currentPackage;
            }
            string importedFilePath;
            foreach (SMSRule r in currentPackage.Rules)
            {
                ScannerPlugInVersion plugin;

                var pluginState = GetPlugin(r.PluginFullname, out plugin);

                switch (pluginState)
                {
                    case GlobalEnumerations.PluginStates.NotInstalled:
                        // The path is built as ExtractedFilePath\PluginFolder\PluginFilename; for
                        // example, "C:\x", "Plugins" and "a.plg" give "C:\x\Plugins\a.plg". The
                        // import's output path is not used.
                        if (File.Exists(currentPackage.ExtractedFilePath + "\\" + currentPackage.GlobalData.PluginFolder + "\\" + r.PluginFilename))
                        {
                            pluginManager.ImportPlugin(currentPackage.ExtractedFilePath + "\\" + currentPackage.GlobalData.PluginFolder + "\\" + r.PluginFilename, out importedFilePath);
                            pluginState = GetPlugin(r.PluginFullname, out plugin);
                        }
                        break;
                    case GlobalEnumerations.PluginStates.Old:
                        if (File.Exists(currentPackage.ExtractedFilePath + "\\" + currentPackage.GlobalData.PluginFolder + "\\" + r.PluginFilename))
                        {
                            pluginManager.ImportPlugin(currentPackage.ExtractedFilePath + "\\" + currentPackage.GlobalData.PluginFolder + "\\" + r.PluginFilename, out importedFilePath);
                            pluginState = GetPlugin(r.PluginFullname, out plugin);
                        }
                        break;
                    case GlobalEnumerations.PluginStates.LocallyAvailable:
                        break;
                    case GlobalEnumerations.PluginStates.CommittedToWeb:
                        break;
                    case GlobalEnumerations.PluginStates.Unknown:
                        break;
                }
                // Assigned for every state, so each rule reflects the lookup made after any
                // import.
                r.Plugin = plugin;
                r.PluginState = pluginState;
            }
            SMSRule rule;
            // A package with no rules gets one new rule, so the code below and the callers see at
            // least one rule.
            if (currentPackage.Rules.Count == 0)
            {
                currentPackage.AddNewRule(out rule);
            }
            // IsSaved is set after any rule is added, so the added rule does not make a freshly
            // opened package look modified.
            currentPackage.GlobalData.IsSaved = true;

            {
                // The recent-file entry is labelled "Multiple" for several rules and otherwise
                // with the single rule's plugin family, and it is dated with the file's last
                // access time. Any exception here is ignored, so failing to update the list does
                // not stop the load.
                if (UpdateRecentFileList)
                {
                    try
                    {
                        if (currentPackage.Rules.Count != 0)
                        {
                            if (currentPackage.Rules.Count > 1)
                            {
                                this.Resources.UpdateRecentFileList(new FileItem(GlobalEnumerations.FileTypes.PackageFile, currentPackage.Name, currentPackage.Version, Filepath, "Multiple", File.GetLastAccessTime(Filepath)));
                            }
                            else
                            {
                                this.Resources.UpdateRecentFileList(new FileItem(GlobalEnumerations.FileTypes.PackageFile, currentPackage.Name, currentPackage.Version, Filepath, currentPackage.Rules[0].Plugin.Family, File.GetLastAccessTime(Filepath)));
                            }
                        }
                    }
                    catch (Exception e)
                    {
                    }
                }
            }
            return currentPackage;
        }

        /// <summary>
        /// Filename is set to Filepath before saving and stays set even when the save fails. Only
        /// on Success is the package marked saved and, if requested, the recent-file list updated.
        /// Zero rules add nothing; several rules are labelled "Multiple"; a single rule with no
        /// plugin is labelled "Undefined", otherwise with its family; the entry is dated now.
        /// </summary>
        public GlobalEnumerations.IOReturnCodes SaveSMSPackage(SMSPackage Package, string Filepath, bool UpdateRecentFileList)
        {
            Package.Filename = Filepath;
            GlobalEnumerations.IOReturnCodes status = smsPackageManager.SaveSMSPackage(Package);
            if (status == GlobalEnumerations.IOReturnCodes.Success)
            {
                Package.GlobalData.IsSaved = true;
                if (UpdateRecentFileList)
                {
                    if (Package.Rules.Count != 0)
                    {
                        if (Package.Rules.Count > 1)
                        {
                            this.Resources.UpdateRecentFileList(new FileItem(GlobalEnumerations.FileTypes.PackageFile, Package.Name, Package.Version, Filepath, "Multiple", DateTime.Now));
                        }
                        else if (object.ReferenceEquals(Package.Rules[0].Plugin, null))
                        {
                            this.Resources.UpdateRecentFileList(new FileItem(GlobalEnumerations.FileTypes.PackageFile, Package.Name, Package.Version, Filepath, "Undefined", DateTime.Now));
                        }
                        else
                        {
                            this.Resources.UpdateRecentFileList(new FileItem(GlobalEnumerations.FileTypes.PackageFile, Package.Name, Package.Version, Filepath, Package.Rules[0].Plugin.Family, DateTime.Now));
                        }
                    }
                }
            }
            return status;
        }

        /// <summary>
        /// Saves a copy of the package into a new temporary folder and sends it as an email
        /// attachment, with body text taken from vendor resources. SMSFilename comes from the
        /// original path before any renaming, so the subject and body keep the original name.
        /// </summary>
        public bool EmailSMSPackage(SMSPackage Package)
        {

            string originalFilename = Package.Filename;  // just create a variable to keep the package file path

            string SMSFilename;
            string EmailBody;
            string outputFilePath;
            try
            {
                SMSFilename = System.IO.Path.GetFileNameWithoutExtension(Package.Filename);
                // A package never written to disk gets a generated name such as "SMS
                // Package_Demo_" followed by today's date as yyyy.MM.dd and ".smspkg". Only the
                // file-name part of it is used for the attachment.
                if (!File.Exists(originalFilename))
                {
                    Package.Filename = "SMS Package_" + Package.Name + "_" + System.DateTime.Now.ToString("yyyy.MM.dd") + ".smspkg";
                }
                EmailBody = NGVendor.VendorInfo.GetText("sms-email-body");
                EmailBody = EmailBody.Replace("%smsfilename%", SMSFilename).Replace("%notes%", Package.Notes).Replace("%version%", Package.Version);

                // GetTempFileName creates an empty temporary file. Appending ".sms" to that path
                // gives a directory name that differs from the file, and the package is saved
                // inside that directory under its own file name.
                outputFilePath = System.IO.Path.GetTempFileName();
                System.IO.Directory.CreateDirectory(outputFilePath + ".sms");
                outputFilePath = outputFilePath + ".sms\\" + System.IO.Path.GetFileName(Package.Filename);

                if (File.Exists(outputFilePath))
                {
                    try
                    {
                        File.Delete(outputFilePath);
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }

                // SaveSMSPackage rewrites Package.Filename to the temporary path and sets IsSaved,
                // but with the flag false it leaves the recent-file list alone. The email is built
                // and sent only when this save succeeds.
                if (SaveSMSPackage(Package, outputFilePath, false) == GlobalEnumerations.IOReturnCodes.Success)
                {   // save the package first
                    EmailClient mail = new EmailClient();
                    ArrayList attachFilePath = new ArrayList();
                    attachFilePath.Add(outputFilePath);
                    mail.SendEmail(new ArrayList(), Package.Name + " - " + SMSFilename + " SMS Package Options", attachFilePath, EmailBody);
                }

                Package.Filename = originalFilename;    // because originally it was wrote as overiding the package filename, so just give it back
            }
            catch
            {
                Package.Filename = originalFilename;    // because originally it was wrote as overiding the package filename, so just give it back
                return false;
            }
            return true;
        }


        #endregion
    }
}
