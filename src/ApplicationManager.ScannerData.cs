using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml;
using System.Windows;
using System.Windows.Input;
using System.Globalization;
using System.ComponentModel;
using System.IO.Ports;
using NGDLParsingCodec;
using NGSolutionGlobals;
using PluginManager;
using NGADFMachine;

namespace DorriLia
{
    /// <summary>
    /// Static Class that encapsulates all the application logic
    /// This should the be the only class in the solution that
    /// performs and manages the operation of the application
    /// </summary>
    public partial class ApplicationManager : IScannerDataProvider
    {
        #region Global Data Providers
        /// <summary>
        /// resource objects used to convert data for display
        /// and manage the transfer of data from and to the scanner
        /// </summary>
        #endregion Global Data Providers
        #region Scanner Data
        #region Refresh Scanner hex buffers
        /// <summary>
        /// This function is used to refresh the prefix - suffix hex codes and the ADF (File Append) hex buffer
        /// based on the user input. This will ensure consistency.<br />
        /// It assumes that the ADF and DLParsing objects are in consistent state and the Prefix -Suffix data 
        /// in the key code objects have been entered correctly
        /// </summary>
        /// <param name="ScannerObject">Scanner object. The ADFParamterCategory is expected 
        /// to be refreshed and hold the data in a consistent and valid state</param>
        public void RefreshScannerHexBuffers(Scanner ScannerObject)
        {
            // To handle the Synapse Prefix - Suffix Buffer
            if (ScannerObject.RawParameterDictionary.ContainsKey("135"))
            {
                // If the Synapse buffer cannot be encoded, "135" keeps its previous value and the
                // refresh continues.
                try
                {
                    ScannerObject.RawParameterDictionary["135"].CurrentValue.Value = EncodeSynapseBuffer(ScannerObject);
                }
                catch (Exception)
                {
                }
            }

            bool IsPrefix, IsSuffix1, IsSuffix2;
            IsPrefix = false;
            IsSuffix1 = false;
            IsSuffix2 = false;

            if (ScannerObject.RawParameterDictionary.ContainsKey("98") && ScannerObject.RawParameterDictionary.ContainsKey("104"))
            {
                IsSuffix1 = true;
            }

            if (ScannerObject.RawParameterDictionary.ContainsKey("100") && ScannerObject.RawParameterDictionary.ContainsKey("106"))
            {
                IsSuffix2 = true;
            }

            if (ScannerObject.RawParameterDictionary.ContainsKey("99") && ScannerObject.RawParameterDictionary.ContainsKey("105"))
            {
                IsPrefix = true;
            }

            bool IsADF = ScannerObject.RawParameterDictionary.ContainsKey("392");
            bool IsPrefixSuffixSynchro = ScannerObject.RawParameterDictionary.ContainsKey("235");

            if (IsADF)
            {
                // The ADF buffer and prefix/suffix synchronisation are reset first, so a choice
                // made by an earlier call cannot carry over into the current setting.
                ScannerObject.RawParameterDictionary["392"].CurrentValue.Value = "0x00 ";
            }

            if (IsPrefixSuffixSynchro)
            {
                ScannerObject.RawParameterDictionary["235"].SetCurrentValue("0");
            }

            // Each case below only writes the buffers it needs. Because ADF and synchronisation
            // were cleared above, "Off" and any case whose condition fails leave the scanner with
            // no ADF rule and synchronisation at "0".
            switch (ScannerObject.ADFParameterCat.ADFSetting)
            {
                case GlobalEnumerations.ADFSettings.AppendTab:
                    if ((ScannerObject.ADFParameterCat.IsPrefixSuffixRequired) && (IsSuffix1 != false) && (IsPrefixSuffixSynchro != false))
                    {
                        // AppendTab is done through suffix 1 when prefix/suffix is required and
                        // supported: group "0x07", key code "0x09" and synchronisation "1".
                        // Otherwise the ADF append-tab buffer is used.
                        ScannerObject.RawParameterDictionary["98"].CurrentValue.Value = "0x07";
                        ScannerObject.RawParameterDictionary["104"].CurrentValue.Value = "0x09";
                        ScannerObject.RawParameterDictionary["235"].SetCurrentValue("1");
                    }
                    else if (IsADF != false)
                    {
                        ScannerObject.RawParameterDictionary["392"].CurrentValue.Value = ScannerObject.ADFParameterCat.GlobalData.AppendATabADFBuffer;
                        ADFGlobalData globalData = ScannerObject.ADFParameterCat.GlobalData;
                        // The rule sets are rebuilt from the buffer that was just written, so the
                        // UI shows the same rule. This expects rule set 0 with at least one rule
                        // to come back.
                        ScannerObject.ADFParameterCat.RuleSets = ADFRuleMachine.Instance.GetADFRuleSets(ScannerObject.ADFParameterCat.GlobalData.AppendATabADFBuffer, ref globalData);
                        ScannerObject.ADFParameterCat.RuleSets[0].Rules[0].Name = "Append a Tab";
                    }
                    break;
                case GlobalEnumerations.ADFSettings.AppendAnEnter:
                    if ((ScannerObject.ADFParameterCat.IsPrefixSuffixRequired) && (IsSuffix1 != false) && (IsPrefixSuffixSynchro != false))
                    {
                        ScannerObject.RawParameterDictionary["98"].CurrentValue.Value = "0x07";
                        // The same pattern as AppendTab, using key code "0x0d" for Enter.
                        ScannerObject.RawParameterDictionary["104"].CurrentValue.Value = "0x0d";
                        ScannerObject.RawParameterDictionary["235"].SetCurrentValue("1");
                    }
                    else if (IsADF != false)
                    {
                        ScannerObject.RawParameterDictionary["392"].CurrentValue.Value = ScannerObject.ADFParameterCat.GlobalData.AppendAnEnterADFBuffer;
                        ADFGlobalData globalData = ScannerObject.ADFParameterCat.GlobalData;
                        ScannerObject.ADFParameterCat.RuleSets = ADFRuleMachine.Instance.GetADFRuleSets(ScannerObject.ADFParameterCat.GlobalData.AppendAnEnterADFBuffer, ref globalData);
                        ScannerObject.ADFParameterCat.RuleSets[0].Rules[0].Name = "Append an Enter";
                    }
                    break;
                case GlobalEnumerations.ADFSettings.Advanced:
                    if (IsADF != false)
                    {
                        try
                        {
                            // Only rules whose IsValid flag is set are copied into fresh rule sets
                            // before the buffer is encoded. Invalid rules are dropped from the
                            // buffer but stay in RuleSets. If anything throws, "392" stays at
                            // "0x00 ".
                            Dictionary<int, ADFRuleSet> updatedRuleSets = new Dictionary<int, ADFRuleSet>();

                            foreach (int key in ScannerObject.ADFParameterCat.RuleSets.Keys)
                            {
                                var gdtemp = ScannerObject.ADFParameterCat.GlobalData;
                                updatedRuleSets.Add(key, new ADFRuleSet(key, ScannerObject.ADFParameterCat.RuleSets[key].Name, ref gdtemp));

                                foreach (ADFRule rule in ScannerObject.ADFParameterCat.RuleSets[key].Rules)
                                {
                                    if (rule.IsValid)
                                    {
                                        updatedRuleSets[key].Rules.Add(rule);
                                    }
                                }
                            }
                            ScannerObject.RawParameterDictionary["392"].CurrentValue.Value = ADFRuleMachine.Instance.GetADFBuffer(updatedRuleSets, GlobalEnumerations.ADFBufferType.NGenADFBondBuffer);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    break;
                case GlobalEnumerations.ADFSettings.PrefixSuffix:
                    if ((IsPrefix != false) && (ScannerObject.ADFParameterCat.Prefix != null))
                    {
                        // Prefix and suffix key codes are held as group * 1000 + device key code.
                        // Dividing gives the group byte and the remainder gives the key code byte.
                        // For example, 7013 is written as "0x07" and "0x0D".
                        ScannerObject.RawParameterDictionary["99"].CurrentValue.Value = "0x" + ((ScannerObject.ADFParameterCat.Prefix.KeyCodeASCII / 1000).ToString("X2"));
                        ScannerObject.RawParameterDictionary["105"].CurrentValue.Value = "0x" + ((ScannerObject.ADFParameterCat.Prefix.KeyCodeASCII % 1000).ToString("X2"));
                    }

                    if ((IsSuffix1 != false) && (ScannerObject.ADFParameterCat.Suffix1 != null))
                    {
                        ScannerObject.RawParameterDictionary["98"].CurrentValue.Value = "0x" + ((ScannerObject.ADFParameterCat.Suffix1.KeyCodeASCII / 1000).ToString("X2"));
                        ScannerObject.RawParameterDictionary["104"].CurrentValue.Value = "0x" + ((ScannerObject.ADFParameterCat.Suffix1.KeyCodeASCII % 1000).ToString("X2"));
                    }

                    if ((IsSuffix2 != false) && (ScannerObject.ADFParameterCat.SupportSuffix2 == true) && (ScannerObject.ADFParameterCat.Suffix2 != null))
                    {
                        ScannerObject.RawParameterDictionary["100"].CurrentValue.Value = "0x" + ((ScannerObject.ADFParameterCat.Suffix2.KeyCodeASCII / 1000).ToString("X2"));
                        ScannerObject.RawParameterDictionary["106"].CurrentValue.Value = "0x" + ((ScannerObject.ADFParameterCat.Suffix2.KeyCodeASCII % 1000).ToString("X2"));
                    }

                    if (IsPrefixSuffixSynchro != false)
                    {
                        // These cases map each prefix/suffix choice to the synchronisation value
                        // the scanner expects for "235". "Off" keeps the "0" written above.
                        switch (ScannerObject.ADFParameterCat.PrefixSuffixSetting)
                        {
                            case GlobalEnumerations.PrefixSuffixSettings.Off:
                                break;
                            case GlobalEnumerations.PrefixSuffixSettings.NoSymbology:
                                ScannerObject.RawParameterDictionary["235"].SetCurrentValue("0");
                                break;
                            case GlobalEnumerations.PrefixSuffixSettings.PSNoSymbology:
                                ScannerObject.RawParameterDictionary["235"].SetCurrentValue("4");
                                break;
                            case GlobalEnumerations.PrefixSuffixSettings.PSPerSymbology:
                                ScannerObject.RawParameterDictionary["235"].SetCurrentValue("5");
                                break;
                            case GlobalEnumerations.PrefixSuffixSettings.SNoSymbology:
                                ScannerObject.RawParameterDictionary["235"].SetCurrentValue("6");
                                break;
                            case GlobalEnumerations.PrefixSuffixSettings.SPerSymbology:
                                ScannerObject.RawParameterDictionary["235"].SetCurrentValue("7");
                                break;
                            case GlobalEnumerations.PrefixSuffixSettings.PNoSymbology:
                                ScannerObject.RawParameterDictionary["235"].SetCurrentValue("1");
                                break;
                            case GlobalEnumerations.PrefixSuffixSettings.PPerSymbology:
                                ScannerObject.RawParameterDictionary["235"].SetCurrentValue("2");
                                break;
                            case GlobalEnumerations.PrefixSuffixSettings.PSSameSymbology:
                                ScannerObject.RawParameterDictionary["235"].SetCurrentValue("3");
                                break;
                        }
                    }
                    break;
                case GlobalEnumerations.ADFSettings.Off:
                    break;
            }

            // Refresh the DLParsing Buffer
            if ((ScannerObject.DLParsingParameterCat != null) && (ScannerObject.DLParsingParameterCat.IsSupported))
            {
                string DLPBuffer = String.Empty;
                DLParsingCodec.DLPDomToDLPBuffer(ScannerObject.DLParsingParameterCat, out DLPBuffer);

                if (String.IsNullOrEmpty(DLPBuffer))
                {
                    // An empty parsing buffer falls back to the default of "646". This expects
                    // "646" to exist whenever parsing is supported.
                    DLPBuffer = ScannerObject.RawParameterDictionary["646"].DefaultValue.Value;
                }

                ScannerObject.RawParameterDictionary["646"].SetCurrentValue(DLPBuffer);
            }

            // Update the Prefix Suffix Key Code objects    
            // use the hex codes to update the prefix suffix key code object in the ADFParameterCategory
            // This will ensure that the UI has the key code objects to show the values
            bool IsKeyCodeFound = false;
            int combinedKeyCode = 0;
            // Prefix
            if (IsPrefix)
            {
                try
                {
                    // convert value for source to
                    // {ascii code * 1000) + device key code
                    // this is based on this logic since 
                    // 31 (group) * 256 (max for device key code) 
                    // exceeds int.MAX
                    combinedKeyCode = System.Convert.ToInt32(ScannerObject.RawParameterDictionary["99"].CurrentValue.Value.Trim().Substring(2, 2), 16) * 1000 +
                        System.Convert.ToInt32(ScannerObject.RawParameterDictionary["105"].CurrentValue.Value.Trim().Substring(2, 2), 16);
                }
                catch (Exception)
                {
                    // default to None
                    combinedKeyCode = 7013;
                }

                // The first key code with a matching combined value, across groups, is used. If
                // none matches, Prefix is left unchanged.
                foreach (ADFKeyCodeGroup group in ScannerObject.ADFParameterCat.GlobalData.KeyCodeGroups.Values)
                {
                    foreach (var keyCode in group.KeyCodes.Values)
                    {
                        if (keyCode.KeyCodeASCII == combinedKeyCode)
                        {
                            // set the object to refresh the UI 
                            ScannerObject.ADFParameterCat.Prefix = keyCode;
                            IsKeyCodeFound = true;
                            break;
                        }
                    }

                    if (IsKeyCodeFound)
                    {
                        break;
                    }
                }

                // The found flag is reset so the suffix searches start fresh.
                IsKeyCodeFound = false;
            }

            if (IsSuffix1)
            {
                try
                {
                    combinedKeyCode = System.Convert.ToInt32(ScannerObject.RawParameterDictionary["98"].CurrentValue.Value.Trim().Substring(2, 2), 16) * 1000 +
                        System.Convert.ToInt32(ScannerObject.RawParameterDictionary["104"].CurrentValue.Value.Trim().Substring(2, 2), 16);
                }
                catch (Exception)
                {
                    // default to None
                    combinedKeyCode = 7013;
                }

                foreach (ADFKeyCodeGroup group in ScannerObject.ADFParameterCat.GlobalData.KeyCodeGroups.Values)
                {
                    foreach (var keyCode in group.KeyCodes.Values)
                    {
                        if (keyCode.KeyCodeASCII == combinedKeyCode)
                        {
                            ScannerObject.ADFParameterCat.Suffix1 = keyCode;
                            IsKeyCodeFound = true;
                            break;
                        }
                    }

                    if (IsKeyCodeFound)
                    {
                        break;
                    }
                }

                IsKeyCodeFound = false;
            }

            // Suffix 2 is refreshed only if the category supports it, which is the same condition
            // used when writing it.
            if ((IsSuffix2) && (ScannerObject.ADFParameterCat.SupportSuffix2))
            {
                try
                {
                    combinedKeyCode = System.Convert.ToInt32(ScannerObject.RawParameterDictionary["100"].CurrentValue.Value.Trim().Substring(2, 2), 16) * 1000 +
                        System.Convert.ToInt32(ScannerObject.RawParameterDictionary["106"].CurrentValue.Value.Trim().Substring(2, 2), 16);
                }
                catch (Exception)
                {
                    // default to None
                    combinedKeyCode = 7013;
                }

                foreach (ADFKeyCodeGroup group in ScannerObject.ADFParameterCat.GlobalData.KeyCodeGroups.Values)
                {
                    foreach (var keyCode in group.KeyCodes.Values)
                    {
                        if (keyCode.KeyCodeASCII == combinedKeyCode)
                        {
                            ScannerObject.ADFParameterCat.Suffix2 = keyCode;
                            IsKeyCodeFound = true;
                            break;
                        }
                    }

                    if (IsKeyCodeFound)
                    {
                        break;
                    }
                }
            }
        }
        #endregion Refresh Scanner hex buffers
        #region Scanner Compatibility Functions
        /// <summary>
        /// Function to check the compatibility of a <b>RSMScanner</b> object with an existing
        /// <b>Scanner</b> object. Used for Scanner - Configuration management
        /// </summary>
        /// <param name="rsmScanner"><i>RSMScanner</i> object - for the <b>Scanner</b> to match</param>
        /// <param name="ScannerObject"><i>Scanner</i> object - The object that represents the scanner
        /// that needs to match the configuration</param>
        /// <returns>
        /// Returns whether the <i>Scanner</i> and <i>RSMScanner</i> are compatible <br />
        /// <b>Perfect Equal to</b> - if <b>RSMScanner</b> represents a configuration created for this <b>Scanner</b><br />
        /// <b>Compatible</b>- if <b>Scanner</b> can enforce the configuration represented by <b>RSMScanner</b>
        /// (this means that the <b>RSMScanner</b><i>'s</i> secondary model can be the primary model
        /// of another <b>Scanner</b>) <br />
        /// <b>Incompatible</b> if the <b>Scanner</b> cannot enforce this configuration. Means that <b>RSMScanner</b>
        /// has a primary model not supported by the <b>Scanner</b> and the secondary model too is not supported
        /// by the <b>Scanner</b><br />
        /// </returns>
        public GlobalEnumerations.ConfigurationCompatibilities RSMScannerCompatibility(RSMScanner rsmScanner, Scanner ScannerObject)
        {
            if (ScannerObject.Plugin.Models.Contains(rsmScanner.Model.Trim()))
            {
                if (String.IsNullOrEmpty(rsmScanner.SecondaryModel))
                {
                    // A configuration with no secondary model is Equal when its plugin is at or
                    // above the scanner's plugin, and Compatible when it is below.
                    if (rsmScanner.PlugIn >= ScannerObject.Plugin)
                    {
                        return GlobalEnumerations.ConfigurationCompatibilities.Equal;
                    }
                    else
                    {
                        // the RSMScanner plugin and scanner plugin do not match
                        return GlobalEnumerations.ConfigurationCompatibilities.Compatible;
                    }
                }
                else if (ScannerObject.Plugin.Models.Contains(rsmScanner.SecondaryModel.Trim()))
                {
                    if (rsmScanner.PlugIn >= ScannerObject.Plugin)
                    {
                        return GlobalEnumerations.ConfigurationCompatibilities.Equal;
                    }
                    else
                    {
                        // the RSMScanner plugin and scanner plugin do not match
                        return GlobalEnumerations.ConfigurationCompatibilities.Compatible;
                    }
                }
                else
                {
                    // mismatch in secondary model
                    return GlobalEnumerations.ConfigurationCompatibilities.Compatible;
                }
            }
            else
            {
                // mismatch in model
                return GlobalEnumerations.ConfigurationCompatibilities.Incompatible;
            }
        }

        /// <summary>
        /// Function to check the compatibility of a <b>RSMScanner</b> object with an existing
        /// <b>ScannerPlugInVersion</b> object. Used for SPCI Firmware Packaging
        /// </summary>
        /// <param name="rsmScanner"><i>RSMScanner</i> object - for the <b>Scanner</b> to match</param>
        /// <param name="ScannerPluginVersionObject"><i>ScannerPluginVersion</i> object - The object that represents 
        /// firmware from a specific plugin of a scanner</param>
        /// <returns>
        /// Returns whether or not the <i>ScannerPlugInVersion</i> <b>is compatible with</b>
        /// the scanner configuration represented by <i>RSMScanner</i><br />
        /// </returns>
        public GlobalEnumerations.ConfigurationCompatibilities RSMScannerCompatibility(RSMScanner rsmScanner, ScannerPlugInVersion ScannerPluginVersionObject)
        {
            // Only SPCI or Synapse download capability can match. Any other capability is always
            // Incompatible.
            if ((ScannerPluginVersionObject.FirmwareDownloadCapability == GlobalEnumerations.FirmwareDownloadCapabilities.SPCI) ||
                (ScannerPluginVersionObject.FirmwareDownloadCapability == GlobalEnumerations.FirmwareDownloadCapabilities.Synapse))
            {
                if (ScannerPluginVersionObject.Models.Contains(rsmScanner.Model.Trim()))
                {
                    if (rsmScanner.PlugIn >= ScannerPluginVersionObject)
                    {
                        return GlobalEnumerations.ConfigurationCompatibilities.Equal;
                    }
                    else
                    {
                        // they are compatible. but the plugin version is different
                        return GlobalEnumerations.ConfigurationCompatibilities.Compatible;
                    }
                }
                else if (!String.IsNullOrEmpty(rsmScanner.SecondaryModel) && ScannerPluginVersionObject.Models.Contains(rsmScanner.SecondaryModel.Trim()))
                {
                    // the secondary model matches. While the primary model in the RSMScanner is different.
                    // this will still allow the configuration to be downloaded, since firmware files 
                    // have a CRC check specific to the plugin version for which they are make
                    // if they are not, this will be detected after firmware is staged
                    return GlobalEnumerations.ConfigurationCompatibilities.Compatible;
                }
                else
                {
                    return GlobalEnumerations.ConfigurationCompatibilities.Incompatible;
                }
            }
            else
            {
                return GlobalEnumerations.ConfigurationCompatibilities.Incompatible;
            }
        }
        /// <summary>
        /// Function to check the compatibility of a <b>SPCIScanner</b> object with an existing
        /// <b>Scanner</b> object. Used for Scanner - Configuration management
        /// </summary>
        /// <param name="spciScanner"><i>SPCIScanner</i> object - for the <b>Scanner</b> to match</param>
        /// <param name="ScannerObject"><i>Scanner</i> object - The object that represents the scanner
        /// that needs to match the configuration</param>
        /// <returns>Returns ConfigurationCompatibilities.Equal if the comparison is successful
        /// Returns ConfigurationCompatibilities.Compatible if the configuration firmware version is older
        /// Returns ConfigurationCompatibilities.Incompatible if the comparison fails to match the model
        /// </returns>
        public GlobalEnumerations.ConfigurationCompatibilities SPCIScannerCompatibility(SPCIScanner spciScanner, Scanner ScannerObject)
        {
            // A configuration firmware string needs at least 8 characters. Its first five
            // characters are the model or series, and characters 5 to 7 are the version.
            if (spciScanner.Firmware.Trim().Length >= 8)
            {
                string firmwareVersionOfApplicableScanner = ScannerObject.Plugin.Firmware;

                if (ScannerObject.Plugin.Firmware.StartsWith(spciScanner.Firmware.Substring(0, 5)))
                {
                    // The firmware version of this particular Scanner/Plugin matches
                    // with the firmware version in the SPCIScanner. Get the firmware 
                    // version of this scanner for comparison
                    firmwareVersionOfApplicableScanner = ScannerObject.Plugin.Firmware;
                }
                else if (ScannerObject.Plugin.CombinedFirmware.StartsWith(spciScanner.Firmware.Substring(0, 5)))
                {
                    // This is the combined firmware version of the scanner
                    firmwareVersionOfApplicableScanner = ScannerObject.Plugin.CombinedFirmware;
                }
                else
                {
                    // This likely a firmware version of a component
                    // Find and use that component for checking
                    foreach (string firmware in ScannerObject.Plugin.FirmwareComponents.Values)
                    {
                        if (firmware.StartsWith(spciScanner.Firmware.Substring(0, 5)))
                        {
                            firmwareVersionOfApplicableScanner = firmware;
                            break;
                        }
                    }
                }

                // If nothing matched above, the scanner's own Plugin.Firmware is kept, this test
                // fails and the result is Incompatible. The scanner-side string must have at least
                // 8 characters, or the substrings throw.
                if (spciScanner.Firmware.Substring(0, 5) == firmwareVersionOfApplicableScanner.Substring(0, 5))
                {
                    // The model/Series number are the same as either the firmware version of the scanner
                    // or that of any of the components or the combined firmware

                    if (firmwareVersionOfApplicableScanner.Substring(5, 3) == "***")
                    {
                        // this is the case where the Configuration is not associated with any 
                        // firmware base version. This should however be compatible with any scanner firmware
                        return GlobalEnumerations.ConfigurationCompatibilities.Equal;
                    }

                    // the series number firmware version should be compared
                    if (String.Compare(spciScanner.Firmware.Substring(5, 3), firmwareVersionOfApplicableScanner.Substring(5, 3)) >= 0)
                    {
                        return GlobalEnumerations.ConfigurationCompatibilities.Equal;
                    }
                    else
                    {
                        return GlobalEnumerations.ConfigurationCompatibilities.Compatible;
                    }
                }
                else
                {
                    // The model/Series number differ from the firmware version of the scanner,
                    // of its components and of the combined firmware
                    return GlobalEnumerations.ConfigurationCompatibilities.Incompatible;
                }
            }
            else
            {
                return GlobalEnumerations.ConfigurationCompatibilities.Incompatible;
            }
        }
        #endregion Scanner Compiatibility Functions
        #region Scanner Attribute List Management
        /// <summary>
        /// Function to get just the image settings from the current scanner object
        /// </summary>
        /// <param name="scanner">Scanner object</param>
        public void GetImageSettingsOnly(Scanner scanner)
        {
            if (scanner.RawParameterGroups.ContainsKey("IMAGING"))
            {
                RawParameterGroup imageSettings = scanner.RawParameterGroups["IMAGING"];
                // This keeps only the IMAGING group and discards every other group on the scanner
                // object. If IMAGING is absent, nothing changes.
                scanner.RawParameterGroups.Clear();
                scanner.RawParameterGroups.Add("IMAGING", imageSettings);
            }
        }

        /// <summary>
        /// Function to save the current Image Settings Only to a xml file with extension .scncfg
        /// </summary>
        /// <param name="ScannerObject"> Scanner Object</param>
        /// <returns>Path to the saved file. Null if the attempt fails</returns>
        public String SaveScannerConfigurationImageSettings(Scanner ScannerObject)
        {
            if (ScannerObject.RawParameterGroups.ContainsKey("IMAGING"))
            {
                // This reduces the scanner object itself to its IMAGING group before saving, so
                // the other groups are gone after the call.
                RawParameterGroup imageSettings = ScannerObject.RawParameterGroups["IMAGING"];
                ScannerObject.RawParameterGroups.Clear();
                ScannerObject.RawParameterGroups.Add("IMAGING", imageSettings);
            }

            return SaveScannerConfiguration(ScannerObject, GlobalEnumerations.EConfigurationProtocols.Synapse);
        }

        #region Common Functions
        /// <summary>
        /// Function to append a single parameter as an attribute node to the attribute list
        /// of a configuration document
        /// </summary>
        /// <param name="doc">Configuration document</param>
        /// <param name="attrib_list">Attribute list node the parameter is appended to</param>
        /// <param name="parameterItem">Parameter to append</param>
        /// <param name="saveMode">Enumeration indicating the mode for which you are building the attribute list</param>
        private void AppendParameterToConfig(XmlDocument doc, XmlElement attrib_list, Parameter parameterItem, GlobalEnumerations.EConfigurationProtocols saveMode)
        {
            // If parameter is excluded - continue
            if (Resources.ParameterModifier.IsExcluded(parameterItem.ID, saveMode))
            {
                return;
            }

            // ensure that hex parameters without data are
            // not added to the config
            if (parameterItem.ValueType == "A")
            {
                // A hex parameter with a blank value is left out of the file altogether.
                if (parameterItem.CurrentValue.Value.Trim() == String.Empty)
                {
                    return;
                }
            }

            // To save the scanner configuration correctly in case of NGenADFCenterBond
            if (parameterItem.ID == "135")
            {
                if (parameterItem.CurrentValue.Value.StartsWith("0x00"))
                {
                    // A "135" value that starts with "0x00" is replaced by this fixed buffer
                    // before it is written. The change is made on the parameter object itself, so
                    // it stays after the save.
                    parameterItem.CurrentValue.Value = "0x01 0x00 0x58 0x55 0x41 0x00 0x0c 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00 0x00";
                }
            }
            // Only parameters with permission "R W P" are written. Others are skipped without
            // notice.
            if (parameterItem.Permission == "R W P")
            {
                XmlElement attribXML = doc.CreateElement("attribute");
                XmlElement idXML = doc.CreateElement("id");
                idXML.InnerText = parameterItem.ID;
                XmlElement dataTypeXML = doc.CreateElement("datatype");

                //For datatype, each mode saves them differently
                dataTypeXML.InnerText = Resources.ParameterModifier.ModValue(parameterItem.ID, "datatype",
                                                                             parameterItem.ValueType, saveMode);
                XmlElement valueXML = doc.CreateElement("value");

                if (parameterItem.ValueType == "S")
                {
                    //upload list doesnt need padding or terminator
                    if (parameterItem.ID == GlobalConstants.USB_CONFIG_NAME_PARAMETER)
                    {
                        valueXML.InnerText = parameterItem.CurrentValue.Value;
                    }
                    else
                    {
                        if (parameterItem.ParaValues.ContainsKey("999"))
                        {
                            Regex regexMatch = new Regex(parameterItem.ParaValues["999"].Value, RegexOptions.IgnoreCase);

                            string[] regexTestStrings = new string[] { " ", "1", "a", "  ", "11", "aa", "   ", "111", "aaa" };
                            String acceptedString = "";

                            foreach (string test in regexTestStrings)
                            {
                                if (regexMatch.IsMatch(test))
                                {
                                    acceptedString = test;
                                    break;
                                }
                            }

                            if (acceptedString != "")
                            {
                                // Starting from the first sample the pattern accepts, this appends
                                // copies of its first character until the pattern rejects the
                                // string, for at most 1000 rounds. The final length minus one is
                                // then taken as the longest accepted length. For example, if "1"
                                // through "1111" match and "11111" does not, the loop stops at
                                // length 5.
                                for (int i = 0; i < 1000; i++)
                                {
                                    acceptedString = acceptedString + acceptedString.Substring(0, 1);

                                    if (!regexMatch.IsMatch(acceptedString))
                                    {
                                        break;
                                    }
                                }
                                // since we cannot differentiate between a matching regex of other special characters 
                                // (in case of multiple special characters grouped by brackets "[]", we additionally
                                // specify the no of bytes expected in the parameter value

                                int bytesToPad = 0;
                                try
                                {
                                    string paraValue = parameterItem.ParaValues["999"].Value;

                                    //211 - Why? because the points to be padded is rarely described 
                                    // as {33}. it is usually {,33} or {31,33}
                                    if ((paraValue.IndexOf("{") == paraValue.LastIndexOf("{")) &&
                                        paraValue.Contains("}"))
                                    {
                                        paraValue = paraValue.Substring(paraValue.LastIndexOf("{"));
                                        int characterToRemove = paraValue.Contains(",") ? (paraValue.IndexOf(",") + 1) : 1;
                                        paraValue = paraValue.Substring(characterToRemove, (paraValue.IndexOf("}") - characterToRemove));
                                        Int32.TryParse(paraValue, out bytesToPad);
                                    }
                                }
                                catch (Exception)
                                {
                                    // change nothing
                                }
                                if (bytesToPad == 0)
                                {
                                    // When no byte count was found, the value is padded to the
                                    // probed length plus 16 and terminated with a quote. In the
                                    // example above, that is 4 + 16 = 20 characters plus "'".
                                    valueXML.InnerText = parameterItem.CurrentValue.Value.PadRight((acceptedString.Length - 1) + 16) + "'";
                                }
                                else
                                {
                                    valueXML.InnerText = parameterItem.CurrentValue.Value.PadRight(bytesToPad) + "'";
                                }
                            }
                        }
                        else
                        {
                            // A string with no pattern is padded to 32 characters and terminated
                            // with a quote.
                            valueXML.InnerText = parameterItem.CurrentValue.Value.PadRight(32) + "'";
                        }
                    }
                }
                else if (parameterItem.ValueType == "F")
                {
                    valueXML.InnerText = (parameterItem.CurrentValue.Value == "1") ? "True" : "False";
                }
                else if ((dataTypeXML.InnerText == "B") &&
                    (parameterItem.ValueType == "A"))
                {
                    // convert a hex attribute to its decimal form 
                    valueXML.InnerText = Int32.Parse(parameterItem.CurrentValue.Value.Replace("0x", "").Replace(" ", ""), NumberStyles.HexNumber).ToString();
                }
                else if (parameterItem.ValueType != "S")
                {
                    valueXML.InnerText = parameterItem.CurrentValue.Value;

                    if ((parameterItem.CurrentValue.Value.Trim() == "-1") &&
                        (dataTypeXML.InnerText == "W"))
                    {
                        // some word type parameters use -1 [ivalue].set_value(65535); 
                        //rather than 65535 to indicate Factory Defaults
                        valueXML.InnerText = ushort.MaxValue.ToString();
                    }
                }
                attribXML.AppendChild(idXML);
                attribXML.AppendChild(dataTypeXML);
                attribXML.AppendChild(valueXML);
                attrib_list.AppendChild(attribXML);
            }
        }

        /// <summary>
        /// Function to compare the firmware strings and return if one is older or newer version of another.
        /// </summary>
        /// <param name="Firmware1"> Firmware version to compare with Firmware 2</param>
        /// <param name="Firmware2"> Firmware version to compare with Firmware 1</param>
        /// <returns>Returns FirmwareCompareReturnCodes. Equal if Firmware1 and Firmware2 are the same.
        /// NewerVersion if Firmware 1 is newer version of the Firmware 2. OlderVersion if Firmware1 is 
        /// older version than Firmware 2 and Incompatible if town firmware versions are uncomparable. 
        /// comparison.</returns>
        public GlobalEnumerations.FirmwareCompareReturnCodes CompareFirmware(String Firmware1, String Firmware2)
        {
            // normalize
            String normalizedFirmware1 = Firmware1.Trim().ToUpper();
            String normalizedFirmware2 = Firmware2.Trim().ToUpper();

            if (normalizedFirmware1 == normalizedFirmware2)
            {
                return GlobalEnumerations.FirmwareCompareReturnCodes.Equal;
            }

            // Strings of different lengths are never compared, even if they share a prefix.
            if (normalizedFirmware1.Length != normalizedFirmware2.Length)
            {
                // versions uncomparable
                return GlobalEnumerations.FirmwareCompareReturnCodes.Incompatible;
            }

            // Should be of a supported length
            if (normalizedFirmware1.Length == 8)
            {
                // Series 1 USB scanners
                if (normalizedFirmware1.Substring(0, 5) != normalizedFirmware2.Substring(0, 5))
                {
                    // versions uncomparable
                    return GlobalEnumerations.FirmwareCompareReturnCodes.Incompatible;
                }

                // Length-8 strings share their first five characters at this point. Only the keys
                // built from the tail are compared, and GetFirmwareKeyLen8 decides which tail
                // characters count.
                normalizedFirmware1 = this.GetFirmwareKeyLen8(normalizedFirmware1);
                normalizedFirmware2 = this.GetFirmwareKeyLen8(normalizedFirmware2);

                int versionComparison = String.Compare(normalizedFirmware1, normalizedFirmware2);
                if (versionComparison < 0)
                {
                    //Scanner on firmware higher than the firmware in CD
                    return GlobalEnumerations.FirmwareCompareReturnCodes.OlderImage;
                }
                else if (versionComparison > 0)
                {
                    // Firmware file to be downloaded is of a higher version than the scanner
                    return GlobalEnumerations.FirmwareCompareReturnCodes.NewerImage;
                }

                return GlobalEnumerations.FirmwareCompareReturnCodes.Equal;
            }
            else if ((normalizedFirmware1.Length >= 16) && (normalizedFirmware1.Length <= 18))
            {
                // Portables
                if (normalizedFirmware1.Substring(1, 5) != normalizedFirmware2.Substring(1, 5))
                {
                    // versions uncomparable
                    return GlobalEnumerations.FirmwareCompareReturnCodes.Incompatible;
                }

                //series[3, 7] --> [model[2], spl[0] - [version[3,7]]
                int result = String.Compare(normalizedFirmware1.Substring(9, 7), normalizedFirmware2.Substring(9, 7));
                if (result < 0)
                {
                    return GlobalEnumerations.FirmwareCompareReturnCodes.OlderImage;
                }
                else if (result > 0)
                {
                    return GlobalEnumerations.FirmwareCompareReturnCodes.NewerImage;
                }

                return GlobalEnumerations.FirmwareCompareReturnCodes.Equal;
            }
            else
            {
                // versions uncomparable
                return GlobalEnumerations.FirmwareCompareReturnCodes.Incompatible;
            }
        }


        /// <summary>
        /// API to return a particular parameter value from a config file
        /// </summary>
        /// <param name="configXML">XML representation of the scanner configuration</param>
        /// <param name="parameterID">ID of parameter whose value has to be retrieved</param>
        /// <returns>Returns a String that represents the current value of the parameter.<br />
        /// Returns String.Empty if the parameter is not found<i>OR</i> if the parameter
        /// is found and its CurrentValue is not found</returns>
        private string getAttributeValue(string configXML, string parameterID)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                // Clearing the resolver stops the parser from fetching external DTDs or entities
                // while reading configuration text.
                doc.XmlResolver = null;
                doc.InnerXml = configXML;

                foreach (XmlNode attribXML in doc.FirstChild.ChildNodes)
                {
                    if (attribXML.Name == "attribute")
                    {
                        String ID = attribXML["id"].InnerText;

                        if (parameterID == ID)
                        {
                            return attribXML["value"].InnerText;
                        }
                    }
                }

                return String.Empty;
            }
            catch
            {
                // Any parse error or missing child is reported the same way as an absent
                // parameter: String.Empty.
                return String.Empty;
            }
        }

        #endregion Common functions

        /// <summary>
        /// Function to get the file status information
        /// </summary>
        /// <param name="FilePath">path to the file</param>
        /// <param name="Write">true if the file is to be written</param>
        /// <returns>Status of the file for the requested access</returns>
        private GlobalEnumerations.IOReturnCodes GetFileStatus(String FilePath, bool Write)
        {
            return GetFileStatus(FilePath, Write, 0);
        }

        /// <summary>
        /// Function to get the file status information
        /// </summary>
        /// <param name="FilePath">path to the file</param>
        /// <param name="Write">true if the file is to be written</param>
        /// <param name="Size">disk space required for writing</param>
        /// <returns>Status of the file for the requested access</returns>
        private GlobalEnumerations.IOReturnCodes GetFileStatus(String FilePath, bool Write, double Size)
        {
            // Invalid path characters are rejected before any file system call.
            if (FilePath.IndexOfAny(Path.GetInvalidPathChars()) != -1)
            {
                return GlobalEnumerations.IOReturnCodes.InvalidPath;
            }

            if (!File.Exists(FilePath))
            {
                // Reading a file that does not exist always fails. Writing one succeeds unless a
                // positive Size is given for a local drive without that much free space.
                if (!Write)
                {
                    return GlobalEnumerations.IOReturnCodes.InvalidPath;
                }
                else if ((Size > 0.0) && (FilePath.StartsWith(@"\\") == false))
                {

                    try
                    {
                        // The drive is taken from the first character of the path. UNC paths are
                        // excluded above, and a path that does not start with a drive letter
                        // throws and is reported as InsufficientDiskSpace.
                        DriveInfo dInfo = new DriveInfo(FilePath.Substring(0, 1));

                        if (dInfo.AvailableFreeSpace > Size)
                        {
                            return GlobalEnumerations.IOReturnCodes.Success;
                        }
                        else
                        {
                            return GlobalEnumerations.IOReturnCodes.InsufficientDiskSpace;
                        }
                    }
                    catch (Exception)
                    {
                        return GlobalEnumerations.IOReturnCodes.InsufficientDiskSpace;
                    }
                }
                else
                {
                    return GlobalEnumerations.IOReturnCodes.Success;
                }
            }
            else
            {
                if (!Write)
                {
                    return GlobalEnumerations.IOReturnCodes.Success;
                }

                FileAttributes attributes = (File.GetAttributes(FilePath) & FileAttributes.ReadOnly);
                if (attributes == FileAttributes.ReadOnly)
                {
                    return GlobalEnumerations.IOReturnCodes.FileSystemRestricted;
                }

                // check for the file access using the UAC based on OS
                // if the file is in a root folder like C:\MyFolder.txt
                try
                {
                    // Moving a file onto its own path is used only to find out whether the process
                    // may write there. Any failure is reported as UACRestricted.
                    File.Move(FilePath, FilePath);
                }
                catch (Exception)
                {
                    return GlobalEnumerations.IOReturnCodes.UACRestricted;
                }

                // Otherwise check if there is enough disk space
                try
                {
                    FileInfo fInfo = new FileInfo(FilePath);
                    // The below could prevent us choosing a file
                    // on a network drive
                    DriveInfo dInfo = new DriveInfo(FilePath.Substring(0, 1));

                    // The space the existing file already uses is subtracted before comparing
                    // against the required Size. For this check, overwriting is treated as needing
                    // room beyond the current file.
                    if ((dInfo.AvailableFreeSpace - fInfo.Length) > Size)
                    {
                        return GlobalEnumerations.IOReturnCodes.Success;
                    }
                    else
                    {
                        return GlobalEnumerations.IOReturnCodes.InsufficientDiskSpace;
                    }
                }
                catch (Exception)
                {
                    return GlobalEnumerations.IOReturnCodes.InsufficientDiskSpace;
                }
            }
        }
        /// <summary>
        /// Parse the firmware string? and remove its version identifier
        /// as the number alone is used by some platforms
        /// </summary>
        /// <param name="firmware">Firmware version of length 8</param>
        /// <returns>Key used to compare the firmware version</returns>
        private string GetFirmwareKeyLen8(string firmware)
        {
            // If the last character is a digit from 0 to 9, the key is the last two characters.
            // Otherwise the key is the last character followed by 'Z', which places it after digit
            // keys in the string compare. For example, "ABCDE012" gives "12" and "ABCDE01A" gives
            // "AZ".
            if ((firmware.Substring(7, 1).ToCharArray()[0] >= '0') && (firmware.Substring(7, 1).ToCharArray()[0] <= '9'))
            {
                firmware = firmware.Substring(6);
            }
            else
            {
                firmware = firmware.Substring(7) + 'Z';
            }

            return firmware;
        }
        /// <summary>
        /// Helper Function to read the Attribute List.
        /// </summary>
        /// <param name="attribListResult">Raw string of the Attribute list that has come from the scanner</param>
        private void readAttribList(Scanner tempScanner, string attribListResult, bool IsRSM)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;

                try
                {
                    // A parse failure only marks the state here. FirstChild of the empty document
                    // is then null, so the loop throws and the outer catch sets Error again.
                    doc.InnerXml = attribListResult;
                }
                catch (Exception)
                {
                    tempScanner.State = GlobalEnumerations.ScannerObjectStates.Error;
                }

                // The attributes must be direct children of the first node. A leading XML
                // declaration would make that node the declaration, and no attributes would be
                // read.
                foreach (XmlNode attribXML in doc.FirstChild.ChildNodes)
                {
                    if (attribXML.Name == "attribute")
                    {
                        string ID = attribXML["id"].InnerText;
                        string Value = attribXML["value"].InnerText;
                        string DataType = attribXML["datatype"].InnerText;

                        if (tempScanner.RawParameterDictionary.ContainsKey(ID))
                        {
                            Parameter para = tempScanner.RawParameterDictionary[ID];

                            if (para.Permission == "R W P")
                            {
                                if (IsRSM)
                                {
                                    if (DataType == para.ValueType)
                                    {
                                        if (para.ValueType == "F")
                                        {
                                            para.SetCurrentValue(Value == "True" ? "1" : "0");
                                        }
                                        else if ((para.ValueType == "S") &&
                                                 (Value.Length > 1))
                                        {
                                            // A trailing quote or an end-of-text character
                                            // (U+0003) is stripped from RSM string values. This
                                            // undoes the terminator added when saving.
                                            para.SetCurrentValue((Value.Substring((Value.Length - 1), 1) == "'") ||
                                                                 (Value.Substring((Value.Length - 1), 1) == Convert.ToString('\u0003'))
                                                                 ? Value.Substring(0, (Value.Length - 1))
                                                                 : Value);
                                        }
                                        else
                                        {
                                            para.SetCurrentValue(Value);
                                        }
                                    }
                                }
                                else
                                {
                                    // String parameters are never read back from a non-RSM
                                    // attribute list.
                                    if (para.ValueType != "S")
                                    {
                                        // Hex parameters from a scanner that arrive shorter than
                                        // four characters are treated as a decimal byte. For
                                        // example, "13" becomes "0x0D", and text that does not
                                        // parse becomes "0x00".
                                        if ((para.ValueType == "A") &&
                                            (Value.Trim().Length < 4))
                                        {
                                            //since this integer value is expected to be a raw byte value - so convert it to hex
                                            int decimalValue = 0;
                                            Int32.TryParse(Value, out decimalValue);
                                            Value = "0x" + decimalValue.ToString("X2");
                                        }

                                        para.SetCurrentValue(Value);
                                    }
                                }
                            }
                        }
                    }
                }
                // Connected is set only when every attribute node was read without throwing. A
                // missing "id", "value" or "datatype" child ends the read with Error.
                tempScanner.State = GlobalEnumerations.ScannerObjectStates.Connected;
            }
            catch (Exception)
            {
                tempScanner.State = GlobalEnumerations.ScannerObjectStates.Error;
            }
        }
        #region Save Scanner configuration

        /// <summary>
        /// Function to save the current Scanner Object to a xml file with extension .scncfg
        /// </summary>
        /// <param name="ScannerObject">Scanner Object</param>
        /// <returns>Path to the saved file. Null if the attempt fails</returns>
        public String SaveScannerConfiguration(Scanner ScannerObject)
        {
            return SaveScannerConfiguration(ScannerObject, GlobalEnumerations.EConfigurationProtocols.Synapse);
        }

        /// <summary>
        /// Function to save the Scanner Configuration/Attribute list as XML to the user specified path.
        /// </summary>
        /// <param name="ScannerObject">Scanner Object</param>
        /// <param name="FilePath">Path of the file to save to</param>
        public GlobalEnumerations.IOReturnCodes SaveScannerConfiguration(Scanner ScannerObject, String FilePath)
        {
            // This public path overload saves with NG100. The overloads that save to a temporary
            // path use Synapse or SPCI.
            return SaveScannerConfiguration(ScannerObject, FilePath, GlobalEnumerations.EConfigurationProtocols.NG100);
        }

        /// <summary>
        /// Function to save the Scanner Configuration for the given protocol to a temporary
        /// xml file with extension .scncfg
        /// </summary>
        /// <param name="ScannerObject">Scanner Object</param>
        /// <param name="SaveMode">Enumeration indicating the mode for which you are building the attribute list</param>
        /// <returns>Path to the saved file. Null if the attempt fails</returns>
        private string SaveScannerConfiguration(Scanner ScannerObject, GlobalEnumerations.EConfigurationProtocols SaveMode)
        {
            try
            {
                // Each save gets a path of its own, so saves within the same second do not
                // overwrite each other.
                String SavePath = Paths.Temp + @"\" + "LC-" + DateTime.Now.Year + "." + DateTime.Now.Month + "." + DateTime.Now.Day + "."
                              + DateTime.Now.Hour + "." + DateTime.Now.Minute + "." + DateTime.Now.Second + "." + Guid.NewGuid().ToString("N") + ".scncfg";

                if (SaveScannerConfiguration(ScannerObject, SavePath, SaveMode) == GlobalEnumerations.IOReturnCodes.Success)
                {
                    return SavePath;
                }
                else
                {
                    // Any IO status other than Success is returned to the caller as null, and the
                    // specific code is lost.
                    return null;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        #endregion Save Scanner Configuration
        #endregion Scanner Attribute List Management
        #region SPCI Functions
        /// <summary>
        /// Function to save the current Scanner Object as an SPCI configuration.
        /// </summary>
        /// <param name="ScannerObject">Scanner Object</param>
        /// <returns>
        /// Returns the path to the saved SPCI configuration file.
        /// Returns null if the function fails.
        /// </returns>
        public string SaveSPCIScannerConfiguration(Scanner ScannerObject)
        {
            // SPCI configurations go through the same temporary-file save, with SPCI exclusions
            // and data types applied.
            return SaveScannerConfiguration(ScannerObject, GlobalEnumerations.EConfigurationProtocols.SPCI);
        }
        #endregion SPCI Functions
        #endregion Scanner Data
    }
}
