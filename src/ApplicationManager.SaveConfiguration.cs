/*
 * Turns a scanner's plug-in metadata, GUI option values, RSM settings, ADF and DL rule names and
 * raw parameter values into an XML configuration file, and rebuilds the barcode print preview from
 * print-dialog choices. SaveScannerConfiguration builds the whole document in memory, asks
 * GetFileStatus whether the target can take it, writes a temporary file that then replaces the
 * target, records the file in the recent-file list and adds a self-hash. Inside attrib_list the
 * parameter order is fixed: 392, then 135 (or a synthesized Synapse buffer for serial saves), 646,
 * grouped raw parameters with Bluetooth ones deferred, the USB config name, and optional custom
 * defaults. RefreshPrintDialog copies dialog values into the shared BarcodeReportObj, tracks
 * whether anything affecting the barcodes changed, and regenerates the preview document on every
 * call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Threading;
using System.Xml;
using NGADFMachine;
using NGDLParsingCodec;
using NGReporter;
using NGScannerCommunication;
using NGSFDManager;
using NGSMSPackage;
using NGSolutionGlobals;
using NGStatistics;
using Microsoft.Win32;
using NGSynapseCodec;
using NGVendor;
using PluginManager;
using NGValidator;
using NGWebServiceManager;
using System.Linq.Expressions;


namespace DorriLia
{
    public partial class ApplicationManager : NGSolutionGlobals.IScannerDataProvider
    {
        /// <summary>
        /// Builds the configuration XML in memory, writes it to FilePath, then appends a self-hash.
        /// Returns SUCCESS only when the write and the hash both succeed. A failed hash reports
        /// HASH_CHANGED; any other failure that escapes the inner write handler reports
        /// IOReturnCode_File_UnknownException.
        /// </summary>
        private GlobalEnumerations.IOReturnCodes SaveScannerConfiguration(Scanner ScannerObject, string FilePath, GlobalEnumerations.EConfigurationProtocols SaveMode)
        {
            XmlDocument ConfigurationXmlDocument = null;
            try
            {
                // Any exception thrown while the document is built, such as a
                // NullReferenceException from a null Plugin or a KeyNotFoundException from a
                // dictionary lookup, reaches the outer catch at the end and is reported as
                // IOReturnCode_File_UnknownException.
                ConfigurationXmlDocument = new XmlDocument();

                #region Root Nodes/Product information node

                // The declaration is created with only a version; no encoding or standalone value
                // is passed here.
                XmlDeclaration XmlDec = ConfigurationXmlDocument.CreateXmlDeclaration("1.0", null, null);

                ConfigurationXmlDocument.AppendChild(XmlDec);

                // Everything else hangs under this single root: metadata first, then the optional
                // rule-name sections, then the two attribute lists.
                XmlElement RootXmlElement = ConfigurationXmlDocument.CreateElement("scannerconfig");
                ConfigurationXmlDocument.AppendChild(RootXmlElement);

                XmlElement MetaDataXmlElement = ConfigurationXmlDocument.CreateElement("metadata");
                RootXmlElement.AppendChild(MetaDataXmlElement);

                XmlElement PluginNameElement = ConfigurationXmlDocument.CreateElement("plug-in");
                PluginNameElement.InnerText = ScannerObject.Plugin.FullNameEx;

                // The plug-in build number goes into an attribute of the plug-in element, while
                // the name is the element text.
                XmlAttribute PluginBuildAttribute = ConfigurationXmlDocument.CreateAttribute("build");
                PluginBuildAttribute.InnerText = ScannerObject.Plugin.Build.ToString();

                PluginNameElement.Attributes.Append(PluginBuildAttribute);

                XmlElement ModelElement = ConfigurationXmlDocument.CreateElement("models");
                // One model element is written per plug-in model name, in enumeration order; a
                // plug-in with no models still gets an empty models element.
                foreach (string modelName in ScannerObject.Plugin.Models)
                {
                    XmlElement Model = ConfigurationXmlDocument.CreateElement("model");
                    Model.InnerText = modelName;
                    ModelElement.AppendChild(Model);
                    Model = null;
                }
                XmlElement Firmware = ConfigurationXmlDocument.CreateElement("firmware");
                Firmware.InnerText = ScannerObject.Plugin.Firmware;

                XmlElement ScannerConfigName = ConfigurationXmlDocument.CreateElement("config-name");
                ScannerConfigName.InnerText = ScannerObject.ConfigName;

                XmlElement ScannerConfigVersion = ConfigurationXmlDocument.CreateElement("config-version");
                ScannerConfigVersion.InnerText = ScannerObject.ConfigFileVersion;

                XmlElement Notes = ConfigurationXmlDocument.CreateElement("config-notes");
                Notes.InnerText = ScannerObject.Notes;

                XmlElement RSMBatchSize = ConfigurationXmlDocument.CreateElement("rsm-attribute-batch-size");
                RSMBatchSize.InnerText = ScannerObject.RSMBatchSize;

                // The hex buffers are refreshed before any raw parameter value is read, so every
                // value serialized below is read after that refresh.
                RefreshScannerHexBuffers(ScannerObject);
                // The presence of parameter 392 decides whether the ADF rule section is written;
                // the same parameter is also written first in attrib_list.
                bool IsADFParamsAlsoSupported = ScannerObject.RawParameterDictionary.ContainsKey("392");

                // Elements were created above but only attached here, so the order of these
                // AppendChild calls is the order of the children of metadata in the file.
                MetaDataXmlElement.AppendChild(PluginNameElement);
                MetaDataXmlElement.AppendChild(ModelElement);
                MetaDataXmlElement.AppendChild(Firmware);
                MetaDataXmlElement.AppendChild(ScannerConfigName);
                MetaDataXmlElement.AppendChild(ScannerConfigVersion);
                MetaDataXmlElement.AppendChild(Notes);
                MetaDataXmlElement.AppendChild(RSMBatchSize);


                #endregion Root Nodes/Product information node

                #region Config GUI options

                // config-options sits inside metadata after the RSM batch size; each GUI option
                // becomes a parameter element whose id attribute is the option ID and whose text
                // is its current value.
                var configOptionsElement = ConfigurationXmlDocument.CreateElement("config-options");
                MetaDataXmlElement.AppendChild(configOptionsElement);

                foreach (var configOption in ScannerObject.ConfigOptionsDictionary.Values)
                {
                    var node = ConfigurationXmlDocument.CreateElement("parameter");
                    var idAttribute = ConfigurationXmlDocument.CreateAttribute("id");

                    node.InnerText = configOption.CurrentValue.Value;
                    idAttribute.Value = configOption.ID;

                    node.Attributes.Append(idAttribute);

                    configOptionsElement.AppendChild(node);
                }

                #endregion Config GUI options

                #region RSM Config Info

                // The batch delay is written only for non-serial saves and only when the scanner
                // family equals one entry of the comma-separated setting exactly, with no
                // trimming; for a setting "A,B" a family "B" qualifies.
                if (SaveMode != GlobalEnumerations.EConfigurationProtocols.SFL_BY_SERIAL && (Resources.GetSettingNode("/appconfig/settings/preference/rsm-special/rsm-batch-delay-families").Split(',').Contains(ScannerObject.Family)))
                {
                    XmlElement RSMBatchDelay = ConfigurationXmlDocument.CreateElement("rsm-attribute-batch-delay");
                    RSMBatchDelay.InnerText = Resources.GetSettingNode("/appconfig/settings/preference/rsm-special/rsm-attribute-batch-delay");
                    // An empty setting value leaves the element out instead of writing an empty
                    // tag.
                    if (RSMBatchDelay.InnerText != "")
                        MetaDataXmlElement.AppendChild(RSMBatchDelay);
                }
                // The exception list is written for every save mode except SFL_BY_SERIAL, with no
                // family check.
                if (SaveMode != GlobalEnumerations.EConfigurationProtocols.SFL_BY_SERIAL)
                {
                    XmlElement RSMExceptionList = ConfigurationXmlDocument.CreateElement("rsm-attribute-exception-list");
                    RSMExceptionList.InnerText = Resources.GetSettingNode("/appconfig/settings/preference/rsm-special/rsm-attribute-exception-list");
                    if (RSMExceptionList.InnerText != "")
                        MetaDataXmlElement.AppendChild(RSMExceptionList);
                }
                #endregion RSM Config Info

                #region ADF Rule Names and Display Buffer Information
                // ADF data is written only when parameter 392 exists and the ADF setting is RULES;
                // rule-names and display-adf-buffer become direct children of the root, not of
                // metadata.
                if (IsADFParamsAlsoSupported)
                {
                    if (ScannerObject.ADFParameterCat.ADFSetting == GlobalEnumerations.ADFSettings.RULES)
                    {
                        var RuleNames = ConfigurationXmlDocument.CreateElement("rule-names");
                        RootXmlElement.AppendChild(RuleNames);
                        // Rule names from all rule sets are flattened into one list in dictionary
                        // enumeration order, so which rule set a name came from is not kept.
                        foreach (var rulesetParam in ScannerObject.ADFParameterCat.RuleSets.Values)
                        {
                            foreach (var rule in rulesetParam.Rules)
                            {
                                var RuleName = ConfigurationXmlDocument.CreateElement("rule-name");
                                RuleName.InnerText = rule.Name;
                                RuleNames.AppendChild(RuleName);
                                RuleName = null;
                            }
                        }
                        var DisplayBuffer = ConfigurationXmlDocument.CreateElement("display-adf-buffer");
                        RootXmlElement.AppendChild(DisplayBuffer);
                       
                        // If building the expanded buffer throws, the raw current value of
                        // parameter 392 is written instead, so the display element is still
                        // filled.
                        try
                        {
                            DisplayBuffer.InnerText = ADFRuleMachine.Instance.GetADFBuffer(ScannerObject.ADFParameterCat.RuleSets, GlobalEnumerations.ADFBufferType.ExpandedRulesWithAttributes);

                        }
                        catch (Exception)
                        {
                            DisplayBuffer.InnerText = ScannerObject.RawParameterDictionary["392"].CurrentValue.Value;
                        }
                    }


                }
                #endregion ADF Rule Names and Display Buffer Information

                #region DL Rule Names
                // DL rule names need both parameter 646 and a DL parsing category that reports
                // itself supported.
                if (ScannerObject.RawParameterDictionary.ContainsKey("646") && ScannerObject.DLParsingParameterCat.IsSupported)
                {
                    var dlRuleNames = ConfigurationXmlDocument.CreateElement("dlp-rule-names");
                    RootXmlElement.AppendChild(dlRuleNames);
                    foreach (var rule in ScannerObject.DLParsingParameterCat.Rules)
                    {
                        var ruleName = ConfigurationXmlDocument.CreateElement("rule-name");
                        // A null or empty rule name is written as "Untitled" so every rule keeps a
                        // placeholder in the list.
                        ruleName.InnerText = string.IsNullOrEmpty(rule.RuleName) ? "Untitled" : rule.RuleName;
                        dlRuleNames.AppendChild(ruleName);
                        ruleName = null;
                    }
                }
                #endregion DL Rule Names

                // Both lists are attached to the root before they are filled; the extended list
                // receives only opcodes 45000 to 49999.
                var attributeList = ConfigurationXmlDocument.CreateElement("attrib_list");
                var extAttributeList = ConfigurationXmlDocument.CreateElement("extended_attrib_list");

                RootXmlElement.AppendChild(attributeList);
                RootXmlElement.AppendChild(extAttributeList);

                #region Parameter Values

                // Parameter 392 is appended first so it precedes every other entry of attrib_list.
                if (ScannerObject.RawParameterDictionary.ContainsKey("392"))
                {
                    AppendParameterToConfig(ConfigurationXmlDocument, attributeList, ScannerObject.RawParameterDictionary["392"], SaveMode);

                }

                // Parameter 135 comes from the scanner when present; otherwise it is synthesized
                // only for SFL_BY_SERIAL saves, and other modes write no 135 at all.
                if (ScannerObject.RawParameterDictionary.ContainsKey("135"))
                {
                    AppendParameterToConfig(ConfigurationXmlDocument, attributeList, ScannerObject.RawParameterDictionary["135"], SaveMode);
                }
                else if (SaveMode == GlobalEnumerations.EConfigurationProtocols.SFL_BY_SERIAL)
                {
                    Parameter synapseBufferParameter = new Parameter();
                    synapseBufferParameter.ValueType = "A";
                    synapseBufferParameter.Permission = "R W P";
                    synapseBufferParameter.ID = "135";
                    synapseBufferParameter.DataType = "STRING";
                    synapseBufferParameter.CurrentValue.Value = EncodeSynapseBuffer(ScannerObject);

                    // A buffer that is empty or only whitespace is not written.
                    if (synapseBufferParameter.CurrentValue.Value.Trim() != string.Empty)
                    {
                        AppendParameterToConfig(ConfigurationXmlDocument, attributeList, synapseBufferParameter, SaveMode);
                    }
                }

                if (ScannerObject.RawParameterDictionary.ContainsKey("646"))
                {
                    AppendParameterToConfig(ConfigurationXmlDocument, attributeList, ScannerObject.RawParameterDictionary["646"], SaveMode);
                }

                // Holds parameters found under a Bluetooth path so they can be appended after all
                // other grouped parameters.
                var RawParamsToSend = new List<Parameter>();
                foreach (var rawParamGroups in ScannerObject.RawParameterGroups.Values)
                {
                    foreach (var rawParam in rawParamGroups.Parameters)
                    {
                        // int.TryParse sets iOpcode to 0 when the ID does not parse, so a
                        // non-numeric ID passes the check below and goes to attrib_list; only IDs
                        // that parse to a negative number are skipped.
                        int iOpcode = -1;
                        int.TryParse(rawParam.ID, out iOpcode);
                        if (iOpcode >= 0)
                        {
                            // For example, ID "45010" goes to extended_attrib_list and ID "600"
                            // goes to attrib_list.
                            if (iOpcode <= 49999 && iOpcode >= 45000)
                            {
                                AppendParameterToConfig(ConfigurationXmlDocument, extAttributeList, rawParam, SaveMode);
                            }
                            else if (rawParam.ID != "135" &&
                                     rawParam.ID != "392" &&
                                     rawParam.ID != "616" &&
                                     rawParam.ID != "646")
                            {
                                // IDs 135, 392 and 646 are written explicitly elsewhere in this
                                // method and 616 is also left out here; the Bluetooth test is a
                                // case-insensitive substring match on AbsolutePath.
                                if (rawParam.AbsolutePath.ToUpper().Contains("BLUETOOTH")) //If in BT folder
                                {
                                    RawParamsToSend.Add(rawParam); // Bluetooth Params forced to the end of configs... Required by some plugins
                                }
                                else
                                {
                                    AppendParameterToConfig(ConfigurationXmlDocument, attributeList, rawParam, SaveMode);
                                }
                            }
                        }
                    }
                }
                // Deferred Bluetooth parameters go after all other grouped parameters but before
                // the USB config name and custom defaults.
                foreach (var Param in RawParamsToSend) //Add any remaining Bluetooth Params to the end of the config
                {
                    AppendParameterToConfig(ConfigurationXmlDocument, attributeList, Param, SaveMode);
                }
                if (ScannerObject.RawParameterDictionary.ContainsKey(GlobalConstants.USB_CONFIG_NAME_PARAMETER))
                {
                    AppendParameterToConfig(ConfigurationXmlDocument, attributeList, ScannerObject.RawParameterDictionary[GlobalConstants.USB_CONFIG_NAME_PARAMETER], SaveMode);
                }

                // Custom defaults are written only when option 100400 exists and its value is
                // exactly "1"; a synthesized parameter 6001 with value "2" is then appended last.
                if (ScannerObject.ConfigOptionsDictionary != null
                    && ScannerObject.ConfigOptionsDictionary.ContainsKey("100400")
                    && ScannerObject.ConfigOptionsDictionary["100400"].CurrentValue.Value == "1")
                {
                    var customDefaults = new Parameter();
                    customDefaults.ID = "6001";
                    customDefaults.ValueType = "X";
                    customDefaults.Permission = "R W P";
                    customDefaults.CurrentValue = new ParameterValue("Custom Defaults", "2");
                    AppendParameterToConfig(ConfigurationXmlDocument, attributeList, customDefaults, SaveMode);

                }
                #endregion Parameter Values

                #region SFL write

                // The required size is estimated as the XML text length plus 20 percent; 50,000
                // characters ask for 60,000. Any non-SUCCESS status is returned unchanged and
                // nothing is written.
                var fileStatus = GetFileStatus(FilePath, true, ConfigurationXmlDocument.OuterXml.Length * 1.2);

                if (fileStatus != GlobalEnumerations.IOReturnCodes.SUCCESS)
                {
                    return fileStatus;
                }

                // The document is written beside the file first, so an existing file is replaced
                // only once the write has succeeded.
                string tempPath = FilePath + ".tmp";
                try
                {
                    // The file is written in the system default code page, not UTF-8; the
                    // declaration names that encoding.
                    XmlTextWriter Writer = new XmlTextWriter(tempPath, System.Text.Encoding.Default);
                    try
                    {
                        // Indented formatting makes the saved file multi-line instead of a single
                        // line.
                        Writer.Formatting = Formatting.Indented;
                        ConfigurationXmlDocument.Save(Writer);
                        Writer.Flush();
                    }
                    finally
                    {
                        // Closing in finally releases the temporary file even if Save throws,
                        // which the Delete and Move below need.
                        Writer.Close();
                    }
                    // File.Move throws when the destination exists, so an existing target is
                    // deleted first.
                    if (System.IO.File.Exists(FilePath))
                    {
                        System.IO.File.Delete(FilePath);
                    }
                    System.IO.File.Move(tempPath, FilePath);


                    // ConfigFileName is updated only for SFL_BY_NAME saves; other modes leave the
                    // scanner's stored file name as it was.
                    if (SaveMode == GlobalEnumerations.EConfigurationProtocols.SFL_BY_NAME)
                    {
                        ScannerObject.ConfigFileName = FilePath;
                    }

                    // The recent-file entry is stamped with the current local time.
                    Resources.UpdateRecentFileList(new FileItem(GlobalEnumerations.FileTypes.ADC, ScannerObject.ConfigName, ScannerObject.ConfigFileVersion, FilePath, ScannerObject.Family, DateTime.Now));
                }
                catch (Exception ex)
                {
                    // Exceptions map to return codes by type; IOExceptions are further split by
                    // lower-cased message text, and anything unmatched falls through to
                    // FILE_NOT_FOUND.
                    if (ex is UnauthorizedAccessException)
                    {
                        return GlobalEnumerations.IOReturnCodes.WRITE_PROTECTED;
                    }
                    else if (
                        ex is DirectoryNotFoundException ||
                        ex is NotSupportedException ||
                        ex is PathTooLongException)
                    {
                        return GlobalEnumerations.IOReturnCodes.FILE_NOT_FOUND;
                    }
                    else if (ex is IOException)
                    {
                        if (ex.Message.ToLower().Contains("used by another process"))
                        {
                            return GlobalEnumerations.IOReturnCodes.FILE_IN_USE;
                        }
                        else if (ex.Message.ToLower().Contains("not enough space"))
                        {
                            // Only the low-space branch removes the partial temporary file; a
                            // failure while deleting it is ignored so LOW_SPACE is still returned.
                            if (File.Exists(tempPath))
                            {
                                try
                                {
                                    File.Delete(tempPath);
                                }
                                catch (Exception) { }
                            }
                            return GlobalEnumerations.IOReturnCodes.LOW_SPACE;
                        }
                    }
                    return GlobalEnumerations.IOReturnCodes.FILE_NOT_FOUND;
                }
                // The hash is added to the final path after the move and the recent-list update,
                // so HASH_CHANGED comes back with the new file already in place.
                if (!Validator.AddSelfHash(FilePath))
                {
                    return GlobalEnumerations.IOReturnCodes.HASH_CHANGED;
                }
                #endregion

                return GlobalEnumerations.IOReturnCodes.SUCCESS;
            }
            catch (Exception)
            {
                return GlobalEnumerations.IOReturnCodes.IOReturnCode_File_UnknownException;
            }
        }


        /// <summary>
        /// Returns false after logging when anything throws, including a failed Int32.Parse of a
        /// list value, and true otherwise; PrintObject is passed by ref and its list, index and
        /// Document are rewritten.
        /// </summary>
        public bool RefreshPrintDialog(Scanner ScannerObj, ref NGPrint PrintObject)
		{
			try
			{
				// Margins are scaled by 100 and truncated, so 0.755 becomes 75; they are assigned
				// on every call without setting ChangeDetected, and the preview regenerated at the
				// end uses them.
				BarcodeReportObj.LeftMargin = (int)(PrintObject.LeftMargin * 100);
				BarcodeReportObj.RightMargin = (int)(PrintObject.RightMargin * 100);
				BarcodeReportObj.TopMargin = (int)(PrintObject.TopMargin * 100);
				BarcodeReportObj.BottomMargin = (int)(PrintObject.BottomMargin * 100);

				// Landscape maps to 1 and portrait to 0, the form compared with and stored in
				// BarcodeReportObj.PageOrientation.
				int pageOrientation = ((PrintObject.Landscape) ? 1 : 0);
				// ChangeDetected gates only the hex-buffer refresh and SetBarcodeInfo at the end;
				// the preview document is rebuilt on every call.
				bool ChangeDetected = false;
				
				if (BarcodeReportObj.FirstBarcodeEnableReading != PrintObject.FirstEnableParamsBarcode)
				{
					BarcodeReportObj.FirstBarcodeEnableReading = PrintObject.FirstEnableParamsBarcode;
					ChangeDetected = true;
				}
				if (BarcodeReportObj.LastBarcodeDisableReading != PrintObject.LastDisableParamsBarcode)
				{
					BarcodeReportObj.LastBarcodeDisableReading = PrintObject.LastDisableParamsBarcode;
					ChangeDetected = true;
				}
				if (BarcodeReportObj.OnlyChangedParams != PrintObject.BarcodeLayoutDefaultParameters)
				{
					BarcodeReportObj.OnlyChangedParams = PrintObject.BarcodeLayoutDefaultParameters;
					ChangeDetected = true;
				}
				if (BarcodeReportObj.StartsWithSetDefaults != PrintObject.BarcodeLayoutResetToDefaults)
				{
					BarcodeReportObj.StartsWithSetDefaults = PrintObject.BarcodeLayoutResetToDefaults;
					ChangeDetected = true;
				}
				if (BarcodeReportObj.ADFEraseAllRulesEnabled != PrintObject.EraseAllRules)
				{
					BarcodeReportObj.ADFEraseAllRulesEnabled = PrintObject.EraseAllRules;
					ChangeDetected = true;
				}			

				// An index of -1 (no selection) is treated as the first mil size.
				if (PrintObject.MilSizeListIndex == -1)
				{
					PrintObject.MilSizeListIndex = 0;
				}
				// SavedMilSizeIndex is a field kept between calls, so SetMilSize runs only when
				// the selection differs from the last one applied.
				if (SavedMilSizeIndex != PrintObject.MilSizeListIndex)
				{
					SavedMilSizeIndex = PrintObject.MilSizeListIndex;
					BarcodeReportObj.SetMilSize(PrintObject.MilSizeListIndex);
					ChangeDetected = true;
				}

				int selectedIndex = PrintObject.BarcodesPerPageListIndex;

				int maxAllowedBarcodes = 3;
				// Passed by ref to GetMaxBarcodesPerPage; 6 remains only if that call does not
				// assign it.
				int maxBarcodesForLayout = 6;

				// The report's orientation is compared here but stored only further down, so an
				// orientation change alone also enters this branch and rebuilds the list.
				if (BarcodeReportObj.PaperSizeIndex != PrintObject.PageSizeListIndex
					|| BarcodeReportObj.PageOrientation != pageOrientation)
				{
					BarcodeReportObj.PaperSizeIndex = (int)PrintObject.PageSizeListIndex;

					BarcodeReportObj.GetMaxBarcodesPerPage(BarcodeReportObj.PaperSizeIndex, pageOrientation, ref maxBarcodesForLayout);
					if (maxBarcodesForLayout > 1)
					{
						// The allowed index is half the layout maximum, truncated: 6 gives 3, 5
						// gives 2, and 1 or less gives 0.
						maxAllowedBarcodes = maxBarcodesForLayout / 2;
					}
					else
					{
						maxAllowedBarcodes = 0;
					}

					/// Adjust the index down to the largest possible value allowed for the selected paper
					if (selectedIndex > maxAllowedBarcodes)
					{
						selectedIndex = maxAllowedBarcodes;
					}
					int index = 0;
					int validOptionCount = 0;					
					Dictionary<string, string> options = BarcodeReportObj.GetBarcodesPerPageList();
					List<string> validOptionList = new List<string>();
					// Options are looked up by the string keys "0", "1", and so on, and the scan
					// stops at the first value above the layout or plug-in limit; values 1, 2, 4,
					// 8 with a layout maximum of 6 keep 1, 2 and 4.
					for (index = 0; index < options.Count; index++)
					{
						int value = Int32.Parse(options[index.ToString()]);
						if (value > maxBarcodesForLayout || value > this.plugInMaxBarcodesPerPage)
						{
							break;
						}
						validOptionList.Add(options[index.ToString()]);
						validOptionCount++;
					}
					/// Supply a valid list each time the max value changes (to handle paper size changes)
					try
					{
						// The index is cleared before the list is replaced, then selectedIndex is
						// set to the last valid option, so after a paper or orientation change the
						// largest allowed count is selected, replacing the clamped value.
						PrintObject.BarcodesPerPageListIndex = -1;
						PrintObject.BarcodesPerPageList = validOptionList;
						selectedIndex = (byte)(validOptionCount - 1);
					}
					catch (Exception e)
					{
						ReporterUtil.LogError(e.ToString(), e);
					}
					ChangeDetected = true;
				}

				if (BarcodeReportObj.PageOrientation != pageOrientation)
				{
					BarcodeReportObj.PageOrientation = pageOrientation;
					ChangeDetected = true;
				}

				this.BarcodeReportObj.IncludeCaptions = PrintObject.BarcodeLayoutCaptions;
				this.BarcodeReportObj.BarcodeType = (int)PrintObject.BarcodeTypeListIndex;
				// The byte index is written back and then used to read and parse the chosen count
				// string from the current list.
				PrintObject.BarcodesPerPageListIndex = (byte)selectedIndex;
				if (BarcodeReportObj.BarcodesPerPage != Int32.Parse(PrintObject.BarcodesPerPageList[PrintObject.BarcodesPerPageListIndex]))
				{
					BarcodeReportObj.BarcodesPerPage = Int32.Parse(PrintObject.BarcodesPerPageList[PrintObject.BarcodesPerPageListIndex]);
					ChangeDetected = true;
				}

				// Only when a setting changed are the hex buffers refreshed through GetManager()
				// and the barcode data handed to the report again.
				if (ChangeDetected)
				{
					GetManager().RefreshScannerHexBuffers(ScannerObj);
					BarcodeReportObj.SetBarcodeInfo(ScannerObj);
				}

				/// Remove the reference first and recreate the preview or else you'll lose any changes to the margins

				PrintObject.Document = null;
				// The preview is regenerated on every call so margin, caption and barcode-type
				// changes appear even when ChangeDetected is false.
				PrintObject.Document = BarcodeReportObj.GenerateFixedDocumentReport();


			}
			catch (Exception ex )
			{
				ReporterUtil.LogError(ex.ToString(), ex);
				return false;
			}
			return true;
		}

    }
}
