/*
 * Gathers the application-level services of the manager: it reads and writes configuration nodes
 * through Resources, turns file and library failures into IOReturnCodes or ADFReturnCodes instead
 * of exceptions, and turns 123Scan2 export and config XML files into ScannerFileItem objects. It
 * also tracks which scanners are selected in the data and stats views, and checks whether a
 * scanner in the bound scanner list is busy. It controls the CoreScanner service and shuts down
 * the RSM layer. The ADF methods wrap ADFRuleMachine so the UI can load, sort, save, import and
 * export rule libraries. Shared state includes rsmControl, dslDataBinder, dataViewScanner and the
 * statsViewScanner list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.IO.Ports;
using System.Linq;
using System.Resources;
using System.Security.AccessControl;
using System.Security.Principal;
using System.ServiceProcess;
using System.Threading;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using System.Xml;
using NGADFMachine;
using NGAppConfig;
using DorriLia.Resources;
using NGDLParsingCodec;
using NGScannerCommunication;
using NGSFDManager;
using NGSMSPackage;
using NGSolutionGlobals;
using NGSolutionGlobals.SFD;
using NGStatistics;
using NGSynapseCodec;
using NGValidator;
using NGWebServiceManager;

namespace DorriLia
{
	public partial class ApplicationManager : IScannerDataProvider
	{
		/// <summary>
		/// Compares the configured application type to "beta" ignoring case; any exception while
		/// reading or comparing counts as not beta.
		/// </summary>
		public bool IsBeta()
		{
			try
			{
				string type = Resources.GetSettingNode("/appconfig/application/type");

				if (type.ToLower() == "beta")
					return true;
				else
					return false;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Returns only the build and revision parts of the configured version; for example
		/// "3.0.10.23786" gives "10.23786". A two-part version such as "3.0" has Build and Revision
		/// of -1 and gives "-1.-1", and text that Version cannot parse gives "0.0".
		/// </summary>
		public string GetApplicationBuildNumber()
		{
			try
			{
				string versionText = Resources.GetSettingNode("/appconfig/application/version");
				Version version = new Version(versionText);

				int build = version.Build;

				string build_revision = build.ToString() + "." + version.Revision.ToString();

				return build_revision;
			}
			catch (Exception)
			{
				return "0.0";
			}
		}

		/*
		* If this is first time that app is run
		* Then set value to false for next time
		* */
		public bool IsFirstRun()
		{
			// Only the exact lowercase text "true" counts. The flag is cleared and saved at once,
			// so a second call in the same run returns false; callers should keep the first
			// result.
			if (Resources.GetSettingNode("/appconfig/application/firstrun") == "true")
			{
				Resources.SetSettingNode("/appconfig/application/firstrun", "false");
				Resources.Save();
				
				return true;
			}
			else
			{
				return false;
			}
		}
		
		public void SaveWindowInfo(double top, double left, double height, double width, short state)
		{
			// Invariant culture keeps the decimal point fixed, so the values read back the same
			// under any user locale. One Save follows all five writes.
			Resources.SetSettingNode("/appconfig/settings/session/window/top", top.ToString(CultureInfo.InvariantCulture));
			Resources.SetSettingNode("/appconfig/settings/session/window/left", left.ToString(CultureInfo.InvariantCulture));
			Resources.SetSettingNode("/appconfig/settings/session/window/height", height.ToString(CultureInfo.InvariantCulture));
			Resources.SetSettingNode("/appconfig/settings/session/window/width", width.ToString(CultureInfo.InvariantCulture));
			Resources.SetSettingNode("/appconfig/settings/session/window/state", state.ToString(CultureInfo.InvariantCulture));
			Resources.Save();
		}

		/// <summary>
		/// Writes the text and maps any failure to a return code instead of throwing.
		/// </summary>
		public GlobalEnumerations.IOReturnCodes SaveAsTextFile(string Path, string Data)
		{
			try
			{
				File.WriteAllText(Path, Data);
			}
			catch (Exception e)
			{
				// The order of these checks matters: DirectoryNotFoundException and
				// PathTooLongException derive from IOException, so they must be tested before the
				// general IOException branch.
				if (e is UnauthorizedAccessException)
				{
					return GlobalEnumerations.IOReturnCodes.IOReturnCode_File_AccessDenied;
				}
				else if (e is DirectoryNotFoundException || e is NotSupportedException || e is PathTooLongException)
				{
					return GlobalEnumerations.IOReturnCodes.IOReturnCode_File_InvalidPath;
				}
				else if (e is IOException)
				{
					// Tells IOExceptions apart by their message text; an IOException matching
					// neither phrase falls through to InvalidPath.
					if (e.Message.ToLower().Contains("used by another process"))
						return GlobalEnumerations.IOReturnCodes.IOReturnCode_File_FileInUse;
					else if (e.Message.ToLower().Contains("not enough space"))
					{
						// A write that ran out of space may leave a partial file, so it is
						// removed, ignoring any failure, before MemoryFull is reported.
						if (File.Exists(Path))
						{
							try
							{
								File.Delete(Path);
							}
							catch (Exception) { }
						}
						return GlobalEnumerations.IOReturnCodes.IOReturnCode_File_MemoryFull;
					}
				}
				return GlobalEnumerations.IOReturnCodes.IOReturnCode_File_InvalidPath;
			}

			return GlobalEnumerations.IOReturnCodes.IOReturnCode_OK;
		}

		/// <summary>
		/// A missing file is always InvalidPath. ADF, SMS and both 123Scan2 types pass on existence
		/// alone; every other type must also pass Validator.CheckValidity, or LibraryLoadingFailed
		/// is returned.
		/// </summary>
		public GlobalEnumerations.IOReturnCodes IsValidFile(string Filename, GlobalEnumerations.FileTypes FileType)
		{
			if (!File.Exists(Filename))
			{
				return GlobalEnumerations.IOReturnCodes.IOReturnCode_File_InvalidPath;
			}

			FileInfo fileInfo = new FileInfo(Filename);

			if (FileType == GlobalEnumerations.FileTypes.FileType_ADF || FileType == GlobalEnumerations.FileTypes.FileType_SMS ||
				FileType == GlobalEnumerations.FileTypes.FileType_123Scan2EXP || FileType == GlobalEnumerations.FileTypes.FileType_123Scan2CONF)
			{
				return GlobalEnumerations.IOReturnCodes.IOReturnCode_OK;
			}
			else
			{
				if (Validator.CheckValidity(Filename))
				{
					return GlobalEnumerations.IOReturnCodes.IOReturnCode_OK;
				}
				else
				{
					return GlobalEnumerations.IOReturnCodes.IOReturnCode_File_LibraryLoadingFailed;
				}
			}
		}

		/// <summary>
		/// Builds a ScannerFileItem from a 123Scan2 XML file, or returns null when the file is
		/// missing, the extension or type does not match, a required node is absent, or no plugin
		/// fits the model.
		/// </summary>
		private ScannerFileItem Get123Scan2FileInfo(string file, GlobalEnumerations.FileTypes fileType)
		{
			try
			{
				if (File.Exists(file))
				{
					switch (fileType)
					{
						case GlobalEnumerations.FileTypes.FileType_123Scan2EXP:
							// The extension test uses Contains on the lowered path, so the text
							// may appear anywhere in the path, not only at its end.
							if (file.ToLower().Contains(".stgstc") || file.ToLower().Contains(".scnstc"))
							{
								try
								{
									XmlDocument xmlDocument = new XmlDocument();
									xmlDocument.Load(file);
									string confname = String.Empty;
									string firmwareDisplayName = String.Empty;

									// firmware, model and serial-number are required here; a
									// missing node throws NullReferenceException, which the catch
									// below turns into null.
									string firmware = xmlDocument.SelectSingleNode("//firmware").InnerText;
									string model = xmlDocument.SelectSingleNode("//model").InnerText;
									string serial = xmlDocument.SelectSingleNode("//serial-number").InnerText;
									if (xmlDocument.SelectSingleNode("//config-name") != null)
										confname = xmlDocument.SelectSingleNode("//config-name").InnerText.Trim();
									// Names are cut to 16 characters and trimmed again; for
									// example "Warehouse Config A" (18 characters) becomes
									// "Warehouse Config".
									if (confname.Length > 16)
										confname = confname.Substring(0, 16).Trim();

									// Tries the exact model and firmware first and falls back to
									// the newest plugin for the model. The display name is taken
									// from the exact lookup before the fallback, so it keeps the
									// file's own firmware.
									ScannerPlugInVersion scannerPluginVersion = GetScannerPluginVersion(model, firmware);
									firmwareDisplayName = scannerPluginVersion.FirmwareDisplayName;
									if (!scannerPluginVersion.IsAvailable)
									{
										scannerPluginVersion = GetLatestScannerPluginVersion(model);
										if (!scannerPluginVersion.IsAvailable)
										{
											return null;
										}
									}

									if (scannerPluginVersion != null)
									{
										ScannerFileItem FirmwareItem = new ScannerFileItem(file, fileType, scannerPluginVersion, model, serial);
										
										FirmwareItem.Firmware = firmware;
										FirmwareItem.FirmwareDisplayName = firmwareDisplayName;
										FirmwareItem.ConfigName = confname;
										
										if (xmlDocument.SelectSingleNode("//time-stamp") != null)
										{
											DateTime timeStamp;
											// The time stamp must match day/month/year with a
											// 24-hour time exactly; otherwise TimeStamp is left
											// unset and the item is still returned.
											if (DateTime.TryParseExact(xmlDocument.SelectSingleNode("//time-stamp").InnerText, "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out timeStamp))
											{
												FirmwareItem.TimeStamp = timeStamp;
											}
										}

										return FirmwareItem;
									}
								}
								catch (Exception)
								{
									return null;

								}
							}
							break;

						// Unlike the export branch, config-name is required here, values are
						// trimmed, and FirmwareDisplayName and TimeStamp are never set.
						case GlobalEnumerations.FileTypes.FileType_123Scan2CONF:
							if (file.ToLower().Contains(".stgcfg"))
							{
								try
								{
									XmlDocument xmlDocument = new XmlDocument();
									xmlDocument.Load(file);

									string firmware = xmlDocument.SelectSingleNode("//firmware").InnerText.Trim();
									string model = xmlDocument.SelectSingleNode("//model").InnerText.Trim();
									string serial = xmlDocument.SelectSingleNode("//serial-number").InnerText.Trim();
									string confname = xmlDocument.SelectSingleNode("//config-name").InnerText.Trim();

									if (confname.Length > 16)
										confname = confname.Substring(0, 16).Trim();
									
									ScannerPlugInVersion scannerPluginVersion = GetScannerPluginVersion(model, firmware);

									if (!scannerPluginVersion.IsAvailable)
									{
										scannerPluginVersion = GetLatestScannerPluginVersion(model);
										if (!scannerPluginVersion.IsAvailable)
										{
											return null;
										}
									}

									if (scannerPluginVersion != null)
									{
										ScannerFileItem FirmwareItem = new ScannerFileItem(file, fileType, scannerPluginVersion, model, serial);

										FirmwareItem.Firmware = firmware;
										FirmwareItem.ConfigName = confname;

										return FirmwareItem;
									}
								}
								catch (Exception)
								{
									return null;
								}
							}
							break;
					}
					return null;
				}
			}
			catch (Exception)
			{

				// Only errors outside the per-type try blocks, such as from File.Exists, reach
				// this rethrow; parsing errors already returned null.
				throw;
			}
			return null;
		}

		/// <summary>
		/// Builds the locale dictionary handed to LocaleDictionary. When the locale setting is not
		/// "zho", an empty dictionary is passed.
		/// </summary>
		public void SetLocaleDictionary()
		{
			Dictionary<int, string> dictionary;

			dictionary = new Dictionary<int, string>();

			if (Resources.GetSettingNode("/appconfig/application/locale") == "zho")
			{
				System.Xml.XmlDocument xmlDocument = new XmlDocument();
				string languagePackText = System.IO.File.ReadAllText(Paths.App + "\\Languages\\zho\\zho.lngpck");

				xmlDocument.LoadXml(languagePackText);

				// Each child of language-pack/dictionary is one entry; its first attribute holds
				// the numeric ID and its inner text holds the string.
				XmlNodeList entryNodes = xmlDocument.SelectNodes("child::language-pack/child::dictionary/child::*");
				int ID;

				foreach (XmlNode entryNode in entryNodes)
				{
					// A non-numeric first attribute throws FormatException, which is not caught
					// here.
					ID = Convert.ToInt32(entryNode.Attributes[0].InnerText);

					// When an ID repeats, the first entry wins and later ones are skipped.
					if (!dictionary.ContainsKey(ID))
						dictionary.Add(ID, entryNode.InnerText);
				}
			}
				
			LocaleDictionary.SetLocaleDictionary(dictionary, "My Lang", "MY-LN", 1.2f);
		}

		public RSMControl RSMControl
		{
			get
			{
				return this.rsmControl;
			}
		}

		/// <summary>
		/// Turns off CoreScanner host auto-switching and ignores any failure, so it can be used
		/// during shutdown.
		/// </summary>
		public void StopHostAutoSwitching()
		{
			try
			{
				this.rsmControl.SetCoreScannerAutoSwitching(false);
			}
			catch (Exception)
			{
			}
		}

		public Version RSMDriverVersion { get; private set; }

		/// <summary>
		/// Steps run in order: stop the memory thread, stop auto-switching, reboot scanners, unhook
		/// the discovery handler, then clean up rsmControl. An exception skips every remaining
		/// step.
		/// </summary>
		public void CleanUp()
		{
			try
			{
				if (memoryManagerThread.IsAlive)
				{
					memoryManagerThread.Abort();
				}

				StopHostAutoSwitching();
				RebootAllScanners();
				RSMControl.ScannersFound -= new RSMScannerDiscoveryEventHandler(this.rsmControl_ScannersFound);
				this.rsmControl.Cleanup();
			}
			catch (Exception)
			{
				//Try to ignore this exception because wer trying to close anyway.
			}
		}

		/// <summary>
		/// First reboots, one by one, scanners whose FirmwareUpdateStatus starts with "Download",
		/// skipping Bluetooth scanners and ignoring per-device failures. The bulk reboot then runs
		/// whatever the loop did.
		/// </summary>
		public void RebootAllScanners()
		{
			List<RSMScanner> localScanners = this.rsmControl.GetLocalScanners();
			foreach (RSMScanner scanner in localScanners)
			{
				if (scanner.Properties.ContainsKey("FirmwareUpdateStatus") && scanner.Properties["FirmwareUpdateStatus"].StartsWith("Download") && !IsBluetoothScanner(scanner))
				{
					try
					{
						this.rsmControl.RebootDevice(scanner);
					}
					catch (Exception)
					{
					}
				}
			}

			this.rsmControl.RebootAllScanners();
		}

		/// <summary>
		/// The object parameter fits the ParameterizedThreadStart and WaitCallback shapes. A failed
		/// cast or reboot is swallowed.
		/// </summary>
		private void rebootScanner(object scanner)
		{
			try
			{
				this.rsmControl.RebootDevice((RSMScanner)scanner);
			}
			catch (Exception)
			{
			}
		}
	
		#region SPCI

		public SPCIControl SPCIControl
		{
			get
			{
				return this.spciControl;
			}
		}

		public List<string> GetCOMPortList()
		{

			// Sorted as plain strings, so "COM10" comes before "COM2".
			List<string> portNames = new List<string>(SerialPort.GetPortNames());
			portNames.Sort();
			return portNames;
		}

		public BitmapSource GetSPCIBarcode()
		{
			return Images.GetImage(GlobalEnumerations.NGImageType.NGImageType_CONFBC, "SPCI");
		}

		#endregion

		/// <summary>
		/// The first row whose trimmed serial and model match decides the answer: it is busy if its
		/// action message is firmware update, config upload, temporarily unavailable, or starts
		/// with "Reboot". No binder or no match gives false.
		/// </summary>
		public bool IsScannerBusy(string model, string serial)
		{
			try
			{
				if (dslDataBinder != null)
				{
					for (int i = 0; i < dslDataBinder.OnlineScannerList.Count; i++)
					{
						if (dslDataBinder.OnlineScannerList[i].Scanner.SerialNumber.Trim().Equals(serial.Trim()) && dslDataBinder.OnlineScannerList[i].Scanner.Model.Trim().Equals(model.Trim()))
						{
							if (dslDataBinder.OnlineScannerList[i].ActionMessage.Trim() == "Updating firmware:" ||
								dslDataBinder.OnlineScannerList[i].ActionMessage.Trim() == "Uploading config:" ||
								dslDataBinder.OnlineScannerList[i].ActionMessage.Trim() == "Temporarily Unavailable" ||
								dslDataBinder.OnlineScannerList[i].ActionMessage.Trim().StartsWith("Reboot"))
							{
								return true;
							}
							else
							{
								return false;
							}
						}
					}
				}
			}
			catch (IndexOutOfRangeException)
			{
				return false;
			}
			return false;
		}

		public void SetDSLData(FindMultipleScannerData data)
		{
			this.dslDataBinder = data;
		}

		public void SetDataViewSelectedScanner(ScannerEx scanner)
		{
			this.dataViewScanner = scanner;
		}

		public void ReleaseDataViewScanner()
		{
			this.dataViewScanner = null;
		}

		/// <summary>
		/// Duplicates are not checked, so the same scanner can be added more than once.
		/// </summary>
		public void SetStatsViewSelectedScanner(ScannerEx scanner)
		{
			try
			{
				this.statsViewScanner.Add(scanner);
			}
			catch
			{
				Console.WriteLine("Failed to add stats scanner");
			}
		}

		/// <summary>
		/// Removes only the first entry with the same serial number; the model is not compared
		/// here, unlike IsSelectedInStatsView.
		/// </summary>
		public void ReleaseStatsViewScanner(RSMScanner scanner)
		{
			try
			{
				for (int i = 0; i < this.statsViewScanner.Count; i++)
				{
					if (scanner.SerialNumber == this.statsViewScanner[i].SerialNumber)
					{
						this.statsViewScanner.RemoveAt(i);
						return;
					}
				}
			}
			catch
			{
				Console.WriteLine("Failed to release stats scanner");
			}
		}

		/// <summary>
		/// A scanner counts as selected only when both model and serial number match the stored
		/// data-view scanner; null on either side gives false.
		/// </summary>
		public bool IsSelectedInDataView(ScannerEx scanner)
		{
			if (scanner != null)
			{
				if (this.dataViewScanner != null)
				{
					if (this.dataViewScanner.Model == scanner.Model && this.dataViewScanner.SerialNumber == scanner.SerialNumber)
					{
						return true;
					}
				}
				return false;
			}
			return false;
		}

		public bool IsSelectedInStatsView(ScannerEx scanner)
		{

			if (scanner != null && this.statsViewScanner != null && this.statsViewScanner.Count > 0)
			{
				for (int i = 0; i < this.statsViewScanner.Count; i++)
				{
					if (this.statsViewScanner[i].Model == scanner.Model && this.statsViewScanner[i].SerialNumber == scanner.SerialNumber)
					{
						return true;
					}
				}
			}
			return false;
		}

		public object MainWindowObject
		{
			get
			{
				return this.mainWindowObject;
			}
			set
			{
				this.mainWindowObject = value;
			}
		}

		public bool IsDSLTabOpen
		{
			get
			{
				return this.isDSLTabOpen;
			}
			set
			{
				// Closing the tab drops the bound scanner list, so IsScannerBusy returns false
				// until SetDSLData is called again.
				if (!value)
				{
					this.dslDataBinder = null;
				}
				this.isDSLTabOpen = value;
			}
		}

		public NGClipBoard ClipBoard
		{
			get
			{
				return this.ngClipBoard;
			}
		}

		/// <summary>
		/// Asks the CoreScanner service to stop, waiting up to 10 seconds per attempt, for at most
		/// three attempts. Exceptions from ServiceController reach the caller.
		/// </summary>
		internal void StopDriverServices()
		{
			using (ServiceController serviceController = new ServiceController("CoreScanner"))
			for (int i = 0; i < 3; i++)
			{
				serviceController.Stop();
				serviceController.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, 10));
				if (serviceController.Status == ServiceControllerStatus.Stopped)
				{
					return;
				}
			}
		}

		/// <summary>
		/// If the service is already running it is first fully stopped and given 3 seconds, so this
		/// acts as a restart. Each start attempt then waits up to 10 seconds, for up to three
		/// attempts.
		/// </summary>
		internal void StartDriverServices()
		{
			using (ServiceController serviceController = new ServiceController("CoreScanner"))
			for (int i = 0; i < 3; i++)
			{
				if (serviceController.Status == ServiceControllerStatus.Running)
				{
					this.StopDriverServices();
					Thread.Sleep(3000);
				}
				serviceController.Start();
				serviceController.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 10));
				if (serviceController.Status == ServiceControllerStatus.Running)
				{
					return;
				}
			}
		}

		/// <summary>
		/// Loops until its thread is aborted (CleanUp does this for memoryManagerThread), checking
		/// the working set every 10 seconds.
		/// </summary>
		private void memoryManager()
		{
			bool maxMemBitSwitch = true;
			while (true)
			{
				try
				{
					Process currentProcess = Process.GetCurrentProcess();
					// Acts only above 100 times megaByte. It then moves both working-set limits by
					// one, down on one pass and up on the next, so the limits never drift.
					if (currentProcess.WorkingSet64 > 100 * megaByte)
					{
						if (maxMemBitSwitch)
						{
							currentProcess.MaxWorkingSet = (IntPtr)((int)currentProcess.MaxWorkingSet - 1);
							currentProcess.MinWorkingSet = (IntPtr)((int)currentProcess.MinWorkingSet - 1);
						}
						else
						{
							currentProcess.MaxWorkingSet = (IntPtr)((int)currentProcess.MaxWorkingSet + 1);
							currentProcess.MinWorkingSet = (IntPtr)((int)currentProcess.MinWorkingSet + 1);
						}

						maxMemBitSwitch = !maxMemBitSwitch;
					}
				}
				catch (Exception)
				{

				}

				Thread.Sleep(10000);
			}

		}

		/// <summary>
		/// Orders null first, then strings that are not integers, then integers by value. For
		/// example "9" vs "10" gives -1, "abc" vs "5" gives -1, "abc" vs "xyz" gives 0, and null vs
		/// null gives 0.
		/// </summary>
		private static int compareStringAsInt(string x, string y)
		{
			if (x == null)
			{
				if (y == null)
				{
					return 0;
				}
				return -1;
			}
			else
			{
				if (y == null)
				{
					return 1;
				}
				int xValue = 0;
				int yValue = 0;
				if (int.TryParse(x, out xValue))
				{
					if (int.TryParse(y, out yValue))
					{
						return xValue.CompareTo(yValue);
					}
					return 1;
				}
				else
				{
					if (int.TryParse(y, out yValue))
					{
						return -1;
					}
					return 0;
				}
			}
		}
		
		/// <summary>
		/// Walks the tree depth-first, adding each Parameter by ID and recursing into each
		/// ParameterGroup; the first parameter with a given ID wins and other item kinds are
		/// skipped.
		/// </summary>
		private void readParameterTreeToDictionary(List<ParameterItem> preferenceItemTree, Dictionary<string, NGSolutionGlobals.Parameter> flatParameterDictionary)
		{
			foreach (ParameterItem parameterItem in preferenceItemTree)
			{
				if (parameterItem.Item is NGSolutionGlobals.Parameter)
				{
					if (!flatParameterDictionary.ContainsKey((parameterItem.Item as NGSolutionGlobals.Parameter).ID))
					{
						flatParameterDictionary.Add((parameterItem.Item as NGSolutionGlobals.Parameter).ID, (parameterItem.Item as NGSolutionGlobals.Parameter));
					}
				}
				else
				{
					if (parameterItem.Item is ParameterGroup)
					{
						this.readParameterTreeToDictionary((parameterItem.Item as ParameterGroup).Items, flatParameterDictionary);
					}
				}
			}
		}
	
		/// <summary>
		/// Creates a blank rule from freshly initialised global data, already marked as saved to
		/// the library.
		/// </summary>
		public ADFRule GetNewRule()
		{
			ADFGlobalData adfGlobalData = ADFRuleMachine.Instance.InitialiseADF("1.1");
			return new ADFRule(ref adfGlobalData, false)
			{
				IsSavedToLibrary = true
			};
		}

		/// <summary>
		/// Loads the default library and sorts it with ADFRule's own ordering. Each rule is marked
		/// saved and keyed 0, 1, 2 and so on in sorted order. A library-loading exception maps to
		/// LibraryLoadingFailed and any other exception to InvalidPath.
		/// </summary>
		public GlobalEnumerations.IOReturnCodes GetADFLibrary(out Dictionary<int, ADFRule> ADFRuleLibrary)
		{
			ADFRuleLibrary = new Dictionary<int, ADFRule>();
			try
			{
				List<ADFRule> adfRuleLibrary = ADFRuleMachine.Instance.GetADFRuleLibrary();
				adfRuleLibrary.Sort();
				int key = 0;
				foreach (ADFRule rule in adfRuleLibrary)
				{
					rule.IsSavedToLibrary = true;
					ADFRuleLibrary.Add(key, rule);
					key++;
				}

                return GlobalEnumerations.IOReturnCodes.IOReturnCode_OK;
            }
			catch (ADFRuleLibraryLoadingFailedException)
			{
				return GlobalEnumerations.IOReturnCodes.IOReturnCode_File_LibraryLoadingFailed;
			}
			catch (Exception)
			{
				return GlobalEnumerations.IOReturnCodes.IOReturnCode_File_InvalidPath;
			}
		}

		/// <summary>
		/// Same as the parameterless overload, but reads the library from FilePath.
		/// </summary>
		public GlobalEnumerations.IOReturnCodes GetADFLibrary(out Dictionary<int, ADFRule> ADFRuleLibrary, string FilePath)
		{
			ADFRuleLibrary = new Dictionary<int, ADFRule>();
			try
			{
				List<ADFRule> adfRuleLibrary = ADFRuleMachine.Instance.GetADFRuleLibrary(FilePath);
				adfRuleLibrary.Sort();
				int key = 0;
				foreach (ADFRule rule in adfRuleLibrary)
				{
					rule.IsSavedToLibrary = true;
					ADFRuleLibrary.Add(key, rule);
					key++;
				}
				return GlobalEnumerations.IOReturnCodes.IOReturnCode_OK;
			}
			catch (ADFRuleLibraryLoadingFailedException)
			{
				return GlobalEnumerations.IOReturnCodes.IOReturnCode_File_LibraryLoadingFailed;
			}
			catch (Exception)
			{
				return GlobalEnumerations.IOReturnCodes.IOReturnCode_File_InvalidPath;
			}
		}

		/// <summary>
		/// Copies and sorts the rules before saving; only an exception from the save yields
		/// SaveFailed.
		/// </summary>
		public GlobalEnumerations.IOReturnCodes SaveADFLibrary(ObservableCollection<ADFRule> ADFRuleLibrary)
		{
			List<ADFRule> rules = new List<ADFRule>();
			foreach (ADFRule rule in ADFRuleLibrary)
			{
				rules.Add(rule);
			}
			rules.Sort();
			try
			{
				ADFRuleMachine.Instance.SaveRuleToLibrary(rules);
				return GlobalEnumerations.IOReturnCodes.IOReturnCode_OK;
			}
			catch (Exception)
			{
				return GlobalEnumerations.IOReturnCodes.IOReturnCode_ADFRuleLibrary_SaveFailed;
			}
		}

		/// <summary>
		/// Rules are exported in collection order without sorting. A non-OK status from
		/// GetFileStatus is returned as is, before anything is written.
		/// </summary>
		public GlobalEnumerations.IOReturnCodes ExportADFLibrary(ObservableCollection<ADFRule> ADFRuleLibrary, string FilePath)
		{
			List<ADFRule> rules = new List<ADFRule>();
			foreach (ADFRule rule in ADFRuleLibrary)
			{
				rules.Add(rule);
			}
			try
			{
				GlobalEnumerations.IOReturnCodes fileStatus = GetFileStatus(FilePath, true);
				if (fileStatus != GlobalEnumerations.IOReturnCodes.IOReturnCode_OK)
				{
					return fileStatus;
				}
				try
				{
					ADFRuleMachine.Instance.ExportToFile(rules, FilePath);
					return GlobalEnumerations.IOReturnCodes.IOReturnCode_OK;
				}
				catch (Exception e)
				{
					// A failed export may leave a partial file, so it is deleted before the code
					// is returned; an IOException is reported as MemoryFull.
					if (File.Exists(FilePath))
					{
						try
						{
							File.Delete(FilePath);
						}
						catch (Exception) { }
					}
					if(e is IOException)
						return GlobalEnumerations.IOReturnCodes.IOReturnCode_File_MemoryFull;
					return GlobalEnumerations.IOReturnCodes.IOReturnCode_File_UnknownException;
				}
			}
			catch (Exception)
			{
				return GlobalEnumerations.IOReturnCodes.IOReturnCode_File_UnknownException;
			}
		}

		/// <summary>
		/// Exports one rule with the same checks and cleanup as ExportADFLibrary; exceptions from
		/// GetFileStatus also go through the cleanup path here.
		/// </summary>
		public GlobalEnumerations.IOReturnCodes ExportADFRule(ADFRule ADFRuleToSave, string FilePath)
		{
			List<ADFRule> rules = new List<ADFRule>();
			rules.Add(ADFRuleToSave);
			try
			{
				GlobalEnumerations.IOReturnCodes fileStatus = this.GetFileStatus(FilePath, true);
				if (fileStatus != GlobalEnumerations.IOReturnCodes.IOReturnCode_OK)
				{
					return fileStatus;
				}
				ADFRuleMachine.Instance.ExportToFile(rules, FilePath);
				return GlobalEnumerations.IOReturnCodes.IOReturnCode_OK;
			}
			catch (Exception e)
			{
				if (File.Exists(FilePath))
				{
					try
					{
						File.Delete(FilePath);
					}
					catch (Exception) { }
				}
				if (e is IOException)
					return GlobalEnumerations.IOReturnCodes.IOReturnCode_File_MemoryFull;
				return GlobalEnumerations.IOReturnCodes.IOReturnCode_File_UnknownException;
			}
		}

		public GlobalEnumerations.IOReturnCodes ImportADFRule(string FilePath, bool Overwrite, out Dictionary<int, ADFRule> NewRuleLibrary)
		{
			NewRuleLibrary = new Dictionary<int, ADFRule>();
			// The library reloaded after the import is handed back through NewRuleLibrary.
			GlobalEnumerations.IOReturnCodes fileStatus = this.GetFileStatus(FilePath, false, 0.0);
			if (fileStatus != GlobalEnumerations.IOReturnCodes.IOReturnCode_OK)
			{
				return fileStatus;
			}
			try
			{
				// An import failure maps to SaveFailed. A failed reload afterwards maps to
				// LibraryLoadingFailed even though the import has already been applied.
				ADFRuleMachine.Instance.ImportFromFile(FilePath, Overwrite);
				try
				{
					GlobalEnumerations.IOReturnCodes libraryStatus = this.GetADFLibrary(out NewRuleLibrary);
					if (libraryStatus == GlobalEnumerations.IOReturnCodes.IOReturnCode_OK)
					{
						return GlobalEnumerations.IOReturnCodes.IOReturnCode_OK;
					}
					return GlobalEnumerations.IOReturnCodes.IOReturnCode_File_LibraryLoadingFailed;
				}
				catch (Exception)
				{
					return GlobalEnumerations.IOReturnCodes.IOReturnCode_File_LibraryLoadingFailed;
				}
			}
			catch (Exception)
			{
				return GlobalEnumerations.IOReturnCodes.IOReturnCode_ADFRuleLibrary_SaveFailed;
			}
		}

		/// <summary>
		/// Adds a clone, so the caller's instance never enters the stored list. The name check is
		/// an exact, case-sensitive match against every saved rule, and the whole sorted library is
		/// then rewritten.
		/// </summary>
		public GlobalEnumerations.ADFReturnCodes SaveRuleToLibrary(ADFRule RuleToSave)
		{
			try
			{
				List<ADFRule> rules = ADFRuleMachine.Instance.GetADFRuleLibrary();
				ADFRule ruleCopy = RuleToSave.Clone();
				foreach (ADFRule rule in rules)
				{
					if (ruleCopy.Name == rule.Name)
					{
						return GlobalEnumerations.ADFReturnCodes.ADFRC_FailedSaveRuleNameAlreadyExits;
					}
				}
				rules.Add(ruleCopy);
				rules.Sort();
				if (ADFRuleMachine.Instance.SaveRuleToLibrary(rules))
				{
					return GlobalEnumerations.ADFReturnCodes.ADFRC_OK;
				}
				return GlobalEnumerations.ADFReturnCodes.ADFRC_FailedSaveFailure;
			}
			catch (Exception)
			{
				return GlobalEnumerations.ADFReturnCodes.ADFRC_FailedSaveFailure;
			}
		}

		public string GetNewADFRuleName(string Name, ObservableCollection<ADFRule> MasterRuleList)
		{
			// Passes a snapshot of the collection, so later changes to MasterRuleList do not
			// affect the name check.
			return ADFRuleLibrary.Instance.GetNewADFRuleName(Name, MasterRuleList.ToList<ADFRule>());
		}
		
		/// <summary>
		/// Runs only when both raw parameters "646" and "645" exist and the scanner has a
		/// DLParsingParaCat. It decodes the current value of "646" into that category in place; any
		/// failure leaves the category as it was and is ignored.
		/// </summary>
		private static void processDLP(NGSolutionGlobals.Scanner scanner)
		{
			try
			{
				if ((scanner.RawParameterDictionary.ContainsKey("646") && scanner.RawParameterDictionary.ContainsKey("645")) && scanner.DLParsingParameterCat != null)
				{
					DLParsingParaCat dlParsingParameterCat = scanner.DLParsingParameterCat;
					DLParsingCodec.DLPBufferToDLPDom(ref dlParsingParameterCat, scanner.RawParameterDictionary["646"].CurrentValue.Value);
				}
			}
			catch (Exception)
			{
			}
		}

	}
}
