using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using NGSolutionGlobals;
using NGValidator;

namespace NGADFMachine
{
    /// <summary>Naming help for the rule library.</summary>
    public class ADFRuleLibrary
    {
        private static ADFRuleLibrary _Instance = new ADFRuleLibrary();

        /// <summary>The one library helper.</summary>
        public static ADFRuleLibrary Instance
        {
            get { return _Instance; }
        }

        /// <summary>
        /// The name itself when no rule of the list has it, otherwise "name (n)" with the smallest
        /// n that no rule has.
        /// </summary>
        public string GetNewADFRuleName(string name, List<ADFRule> masterRuleList)
        {
            string candidate = name;
            int number = 1;
            while (masterRuleList.Exists(rule => rule.Name == candidate))
            {
                candidate = name + " (" + number + ")";
                number++;
            }
            return candidate;
        }
    }

    /// <summary>Thrown when a file is not a readable ADF rule library.</summary>
    public class ADFRuleLibraryLoadingFailedException : Exception
    {
        /// <summary>The failure, with what caused it.</summary>
        public ADFRuleLibraryLoadingFailedException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// Reads and writes ADF rule buffers as the codec definition describes them, and keeps the
    /// rule library file.
    /// </summary>
    public class ADFRuleMachine
    {
        private const string LibraryVersion = "1.1";
        private static ADFRuleMachine _Instance = new ADFRuleMachine();
        private string _ADFCodecDefPath;
        private XmlDocument _CodecDef;

        /// <summary>The one machine.</summary>
        public static ADFRuleMachine Instance
        {
            get { return _Instance; }
        }

        /// <summary>The rule library file.</summary>
        public string ADFLibraryPath { get; set; }

        /// <summary>The codec definition file; read when first needed.</summary>
        public string ADFCodecDefPath
        {
            get { return _ADFCodecDefPath; }
            set
            {
                _ADFCodecDefPath = value;
                _CodecDef = null;
            }
        }

        #region Global data

        /// <summary>The global data of an ADF version with the sizes the codec definition gives.</summary>
        public ADFGlobalData InitialiseADF(string version)
        {
            XmlElement buffer = (XmlElement)GetCodecDef().SelectSingleNode("/adf-codec-def/buffer");
            return InitialiseADF(version, new List<string>(), int.Parse(buffer.GetAttribute("action-buff-size-per-rule")),
                int.Parse(buffer.GetAttribute("criteria-buff-size-per-rule")), int.Parse(buffer.GetAttribute("buff-size")));
        }

        /// <summary>
        /// The keys, the actions of the version (those of a later version left out), the preset
        /// buffers and the sizes that bound a scanner's rules.
        /// </summary>
        public ADFGlobalData InitialiseADF(string version, List<string> barcodeTypes, int actionBufferSizePerRule, int criteriaBufferSizePerRule, int dataBufferSize)
        {
            XmlDocument def = GetCodecDef();
            Dictionary<int, ADFKeyCodeGroup> groups = new Dictionary<int, ADFKeyCodeGroup>();
            foreach (XmlElement groupNode in def.SelectNodes("/adf-codec-def/key-code-groups/group"))
            {
                int groupId = int.Parse(groupNode.GetAttribute("id"));
                ADFKeyCodeGroup group = new ADFKeyCodeGroup();
                foreach (XmlElement keys in groupNode.SelectNodes("keys"))
                {
                    for (int code = ToByte(keys.GetAttribute("from")); code <= ToByte(keys.GetAttribute("to")); code++)
                    {
                        group.KeyCodes[code] = new ADFKeyCode(groupId * 1000 + code);
                    }
                }
                groups.Add(groupId, group);
            }
            Dictionary<int, ADFAction> actions = new Dictionary<int, ADFAction>();
            foreach (XmlElement actionNode in def.SelectNodes("/adf-codec-def/actions/action"))
            {
                if (actionNode.HasAttribute("version") && string.CompareOrdinal(actionNode.GetAttribute("version"), version) > 0)
                {
                    continue;
                }
                int value = ToByte(actionNode.GetAttribute("value"));
                if (actionNode.HasAttribute("group"))
                {
                    actions.Add(value, new ADFAction(value, 1, groups[int.Parse(actionNode.GetAttribute("group"))].KeyCodes));
                }
                else
                {
                    int parameters = actionNode.HasAttribute("parameters") ? int.Parse(actionNode.GetAttribute("parameters")) : 0;
                    actions.Add(value, new ADFAction(value, parameters, new Dictionary<int, ADFKeyCode>()));
                }
            }
            string appendATab = FormatBuffer(ParseBuffer(def.SelectSingleNode("/adf-codec-def/append-a-tab-buffer").InnerText));
            string appendAnEnter = FormatBuffer(ParseBuffer(def.SelectSingleNode("/adf-codec-def/append-an-enter-buffer").InnerText));
            return new ADFGlobalData(appendATab, appendAnEnter, groups, new ADFActionLibrary(actions), actionBufferSizePerRule, criteriaBufferSizePerRule, dataBufferSize);
        }

        #endregion Global data

        #region Buffers

        /// <summary>
        /// Reads a rule buffer into the rule sets the codec definition names (all of them, empty
        /// ones too). Throws FormatException when the buffer does not follow the definition.
        /// </summary>
        public Dictionary<int, ADFRuleSet> GetADFRuleSets(string adfBuffer, ref ADFGlobalData globalData)
        {
            XmlDocument def = GetCodecDef();
            XmlElement bufferNode = (XmlElement)def.SelectSingleNode("/adf-codec-def/buffer");
            int end = ToByte(bufferNode.GetAttribute("end"));
            int ruleStart = ToByte(bufferNode.GetAttribute("rule-start"));
            Dictionary<int, ADFRuleSet> ruleSets = new Dictionary<int, ADFRuleSet>();
            foreach (XmlElement setNode in def.SelectNodes("/adf-codec-def/rule-sets/rule-set"))
            {
                int id = int.Parse(setNode.GetAttribute("id"));
                ruleSets.Add(id, new ADFRuleSet(id, setNode.GetAttribute("name"), ref globalData));
            }
            List<int> bytes = ParseBuffer(adfBuffer);
            int position = 0;
            try
            {
                while (bytes[position] != end)
                {
                    if (bytes[position] != ruleStart)
                    {
                        throw new FormatException("No rule starts at byte " + position + ".");
                    }
                    ADFRuleSet ruleSet = ruleSets[bytes[position + 1]];
                    ADFRule rule = new ADFRule(ref globalData, false);
                    int criteriaLength = bytes[position + 2];
                    rule.Criteria.AddRange(bytes.GetRange(position + 3, criteriaLength));
                    position += 3 + criteriaLength;
                    int actionsEnd = position + 1 + bytes[position];
                    position++;
                    while (position < actionsEnd)
                    {
                        ADFAction action = globalData.ActionLibrary.GetActionByADFValue(bytes[position]);
                        position++;
                        if (action.ParameterCount == 1)
                        {
                            action.Parameter = bytes[position];
                            if (action.KeyCodeList.Count > 0 && !action.KeyCodeList.ContainsKey(action.Parameter))
                            {
                                throw new FormatException("Unknown key code " + action.Parameter + ".");
                            }
                            position++;
                        }
                        rule.ADFActions.Add(action);
                    }
                    if (position != actionsEnd)
                    {
                        throw new FormatException("The actions overrun their length.");
                    }
                    ruleSet.Rules.Add(rule);
                }
            }
            catch (ArgumentException e)
            {
                throw new FormatException("The ADF buffer is cut short.", e);
            }
            catch (KeyNotFoundException e)
            {
                throw new FormatException("The ADF buffer names an unknown rule set or action.", e);
            }
            return ruleSets;
        }

        /// <summary>
        /// Writes the rule sets as a rule buffer. NGenADFBondBuffer is what the scanner takes: its
        /// valid rules only, and it must fit BUFF-SIZE (else InvalidOperationException).
        /// ExpandedRulesWithAttributes keeps every rule, so that the rule names saved beside it
        /// stay in step, and is not bound.
        /// </summary>
        public string GetADFBuffer(Dictionary<int, ADFRuleSet> ruleSets, GlobalEnumerations.ADFBufferType bufferType)
        {
            XmlElement bufferNode = (XmlElement)GetCodecDef().SelectSingleNode("/adf-codec-def/buffer");
            List<int> bytes = new List<int>();
            int dataBufferSize = int.MaxValue;
            List<int> keys = new List<int>(ruleSets.Keys);
            keys.Sort();
            foreach (int key in keys)
            {
                foreach (ADFRule rule in ruleSets[key].Rules)
                {
                    if (bufferType == GlobalEnumerations.ADFBufferType.NGenADFBondBuffer)
                    {
                        if (!rule.IsValid)
                        {
                            continue;
                        }
                        dataBufferSize = rule.GlobalData.DataBufferSize;
                    }
                    List<int> actionBytes = rule.GetActionBytes();
                    bytes.Add(ToByte(bufferNode.GetAttribute("rule-start")));
                    bytes.Add(key);
                    bytes.Add(rule.Criteria.Count);
                    bytes.AddRange(rule.Criteria);
                    bytes.Add(actionBytes.Count);
                    bytes.AddRange(actionBytes);
                }
            }
            bytes.Add(ToByte(bufferNode.GetAttribute("end")));
            if (bytes.Count > dataBufferSize)
            {
                throw new InvalidOperationException("The rules take " + bytes.Count + " bytes; the scanner holds " + dataBufferSize + ".");
            }
            return FormatBuffer(bytes);
        }

        #endregion Buffers

        #region Library

        /// <summary>
        /// The rules of the library file, or of the rule file named. Throws
        /// ADFRuleLibraryLoadingFailedException when the file is not a rule library; a missing
        /// file throws FileNotFoundException.
        /// </summary>
        public List<ADFRule> GetADFRuleLibrary(string filePath = null)
        {
            return ReadRules(filePath ?? ADFLibraryPath);
        }

        /// <summary>
        /// Writes the rules as the library. False (and nothing written) when a rule has no name or
        /// two rules share one, as the library tells its rules apart by name.
        /// </summary>
        public bool SaveRuleToLibrary(List<ADFRule> rules)
        {
            HashSet<string> names = new HashSet<string>();
            foreach (ADFRule rule in rules)
            {
                if (string.IsNullOrEmpty(rule.Name) || !names.Add(rule.Name))
                {
                    return false;
                }
            }
            WriteRules(rules, ADFLibraryPath);
            return true;
        }

        /// <summary>Writes the rules to a rule file (.adf or .adflib) in the library's format, with its self-hash.</summary>
        public void ExportToFile(List<ADFRule> rules, string filePath)
        {
            WriteRules(rules, filePath);
        }

        /// <summary>
        /// Adds the rules of a rule file to the library. A rule whose name the library already
        /// holds replaces it when overwrite is set, and is otherwise added under a new name.
        /// </summary>
        public void ImportFromFile(string filePath, bool overwrite)
        {
            List<ADFRule> imported = ReadRules(filePath);
            List<ADFRule> library = GetADFRuleLibrary();
            foreach (ADFRule rule in imported)
            {
                int index = library.FindIndex(existing => existing.Name == rule.Name);
                if (index >= 0 && overwrite)
                {
                    library[index] = rule;
                    continue;
                }
                rule.Name = ADFRuleLibrary.Instance.GetNewADFRuleName(rule.Name, library);
                library.Add(rule);
            }
            library.Sort();
            WriteRules(library, ADFLibraryPath);
        }

        private List<ADFRule> ReadRules(string filePath)
        {
            XmlDocument document = new XmlDocument();
            List<ADFRule> rules = new List<ADFRule>();
            try
            {
                document.Load(filePath);
                XmlElement root = document.DocumentElement;
                if (root.Name != "adf-rule-library")
                {
                    throw new FormatException("The root is " + root.Name + ".");
                }
                ADFGlobalData globalData = InitialiseADF(root.GetAttribute("version"));
                foreach (XmlElement ruleNode in root.SelectNodes("rule"))
                {
                    foreach (ADFRuleSet ruleSet in GetADFRuleSets(ruleNode.InnerText, ref globalData).Values)
                    {
                        foreach (ADFRule rule in ruleSet.Rules)
                        {
                            rule.Name = ruleNode.GetAttribute("name");
                            rule.IsSavedToLibrary = true;
                            rules.Add(rule);
                        }
                    }
                }
            }
            catch (XmlException e)
            {
                throw new ADFRuleLibraryLoadingFailedException(filePath + " is not an ADF rule library.", e);
            }
            catch (FormatException e)
            {
                throw new ADFRuleLibraryLoadingFailedException(filePath + " is not an ADF rule library.", e);
            }
            return rules;
        }

        private void WriteRules(List<ADFRule> rules, string filePath)
        {
            XmlDocument document = new XmlDocument();
            document.AppendChild(document.CreateXmlDeclaration("1.0", "utf-8", null));
            XmlElement root = document.CreateElement("adf-rule-library");
            root.SetAttribute("version", LibraryVersion);
            document.AppendChild(root);
            foreach (ADFRule rule in rules)
            {
                ADFGlobalData globalData = rule.GlobalData;
                Dictionary<int, ADFRuleSet> ruleSets = new Dictionary<int, ADFRuleSet>();
                ruleSets.Add(0, new ADFRuleSet(0, rule.Name, ref globalData));
                ruleSets[0].Rules.Add(rule);
                XmlElement ruleNode = document.CreateElement("rule");
                ruleNode.SetAttribute("name", rule.Name);
                ruleNode.InnerText = GetADFBuffer(ruleSets, GlobalEnumerations.ADFBufferType.ExpandedRulesWithAttributes);
                root.AppendChild(ruleNode);
            }
            document.Save(filePath);
            // The application takes a rule file it is handed only when the file carries its self-hash.
            if (!Validator.AddSelfHash(filePath))
            {
                throw new System.IO.IOException("The self-hash of " + filePath + " could not be written.");
            }
        }

        #endregion Library

        #region Codec definition and byte strings

        private XmlDocument GetCodecDef()
        {
            if (_CodecDef == null)
            {
                XmlDocument def = new XmlDocument();
                def.Load(_ADFCodecDefPath);
                _CodecDef = def;
            }
            return _CodecDef;
        }

        private static int ToByte(string hex)
        {
            return Convert.ToInt32(hex, 16);
        }

        /// <summary>The bytes of a buffer written as "0xNN " one after another.</summary>
        internal static List<int> ParseBuffer(string buffer)
        {
            List<int> bytes = new List<int>();
            foreach (string item in buffer.Split(new char[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (!item.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                {
                    throw new FormatException(item + " is not a byte.");
                }
                bytes.Add(int.Parse(item.Substring(2), NumberStyles.HexNumber));
            }
            return bytes;
        }

        /// <summary>The bytes written as "0xNN " one after another.</summary>
        internal static string FormatBuffer(List<int> bytes)
        {
            System.Text.StringBuilder buffer = new System.Text.StringBuilder();
            foreach (int value in bytes)
            {
                buffer.Append("0x").Append(value.ToString("X2")).Append(' ');
            }
            return buffer.ToString();
        }

        #endregion Codec definition and byte strings
    }
}
