using System;
using System.Collections.Generic;

namespace NGSolutionGlobals
{
    /// <summary>
    /// One step of an ADF rule: its action value and, when the action takes one, its parameter byte
    /// (a key code of the group the action sends from, or a count).
    /// </summary>
    public class ADFAction
    {
        private int _ADFValue;
        private int _ParameterCount;
        private int _Parameter;
        private Dictionary<int, ADFKeyCode> _KeyCodeList;

        internal ADFAction(int adfValue, int parameterCount, Dictionary<int, ADFKeyCode> keyCodeList)
        {
            _ADFValue = adfValue;
            _ParameterCount = parameterCount;
            _KeyCodeList = keyCodeList;
        }

        /// <summary>The action value, the byte that starts the action in the rule buffer.</summary>
        public int ADFValue
        {
            get { return _ADFValue; }
        }

        /// <summary>The keys this action can send, by device key code (empty when it sends no key).</summary>
        public Dictionary<int, ADFKeyCode> KeyCodeList
        {
            get { return _KeyCodeList; }
        }

        internal int ParameterCount
        {
            get { return _ParameterCount; }
        }

        internal int Parameter
        {
            get { return _Parameter; }
            set { _Parameter = value; }
        }

        /// <summary>Makes the action send the given key.</summary>
        public void SetCurrentValue(ADFKeyCode keyCode)
        {
            _Parameter = keyCode.KeyCodeASCII % 1000;
        }

        /// <summary>A copy holding the same value and parameter.</summary>
        public ADFAction Clone()
        {
            ADFAction action = new ADFAction(_ADFValue, _ParameterCount, _KeyCodeList);
            action._Parameter = _Parameter;
            return action;
        }
    }

    /// <summary>The actions an ADF version knows, by action value.</summary>
    public class ADFActionLibrary
    {
        private Dictionary<int, ADFAction> _Actions;

        internal ADFActionLibrary(Dictionary<int, ADFAction> actions)
        {
            _Actions = actions;
        }

        /// <summary>A new action of the given value; throws KeyNotFoundException for an unknown value.</summary>
        public ADFAction GetActionByADFValue(int adfValue)
        {
            return _Actions[adfValue].Clone();
        }
    }

    /// <summary>What the rules of one scanner (or of the library) share: keys, actions, the preset buffers and the sizes.</summary>
    public class ADFGlobalData
    {
        private string _AppendATabADFBuffer;
        private string _AppendAnEnterADFBuffer;
        private Dictionary<int, ADFKeyCodeGroup> _KeyCodeGroups;
        private ADFActionLibrary _ActionLibrary;

        internal ADFGlobalData(string appendATab, string appendAnEnter, Dictionary<int, ADFKeyCodeGroup> keyCodeGroups, ADFActionLibrary actionLibrary,
            int actionBufferSizePerRule, int criteriaBufferSizePerRule, int dataBufferSize)
        {
            _AppendATabADFBuffer = appendATab;
            _AppendAnEnterADFBuffer = appendAnEnter;
            _KeyCodeGroups = keyCodeGroups;
            _ActionLibrary = actionLibrary;
            ActionBufferSizePerRule = actionBufferSizePerRule;
            CriteriaBufferSizePerRule = criteriaBufferSizePerRule;
            DataBufferSize = dataBufferSize;
        }

        /// <summary>The buffer of the one rule that appends a Tab.</summary>
        public string AppendATabADFBuffer
        {
            get { return _AppendATabADFBuffer; }
        }

        /// <summary>The buffer of the one rule that appends an Enter.</summary>
        public string AppendAnEnterADFBuffer
        {
            get { return _AppendAnEnterADFBuffer; }
        }

        /// <summary>The key groups by group number.</summary>
        public Dictionary<int, ADFKeyCodeGroup> KeyCodeGroups
        {
            get { return _KeyCodeGroups; }
        }

        /// <summary>The actions known to this ADF version.</summary>
        public ADFActionLibrary ActionLibrary
        {
            get { return _ActionLibrary; }
        }

        internal int ActionBufferSizePerRule { get; private set; }

        internal int CriteriaBufferSizePerRule { get; private set; }

        internal int DataBufferSize { get; private set; }
    }

    /// <summary>A key, held as group * 1000 + device key code.</summary>
    public class ADFKeyCode
    {
        private int _KeyCodeASCII;

        internal ADFKeyCode(int keyCodeASCII)
        {
            _KeyCodeASCII = keyCodeASCII;
        }

        /// <summary>Group * 1000 + device key code.</summary>
        public int KeyCodeASCII
        {
            get { return _KeyCodeASCII; }
        }
    }

    /// <summary>The keys of one group, by device key code.</summary>
    public class ADFKeyCodeGroup
    {
        private Dictionary<int, ADFKeyCode> _KeyCodes = new Dictionary<int, ADFKeyCode>();

        /// <summary>The keys by device key code.</summary>
        public Dictionary<int, ADFKeyCode> KeyCodes
        {
            get { return _KeyCodes; }
        }
    }

    /// <summary>The data-formatting (ADF, prefix and suffix) category of a scanner.</summary>
    public class ADFParaCat
    {
        private ADFGlobalData _GlobalData;
        private GlobalEnumerations.ADFSettings _ADFSetting;

        /// <summary>An empty category over the given global data.</summary>
        public ADFParaCat(ADFGlobalData globalData)
        {
            _GlobalData = globalData;
            RuleSets = new Dictionary<int, ADFRuleSet>();
        }

        /// <summary>The keys, actions and sizes of the scanner.</summary>
        public ADFGlobalData GlobalData
        {
            get { return _GlobalData; }
        }

        /// <summary>The rule sets by rule-set number.</summary>
        public Dictionary<int, ADFRuleSet> RuleSets { get; set; }

        /// <summary>
        /// The data-formatting choice. Setting it puts the prefix and the suffixes back to their
        /// defaults (SetADFSettingsWithoutReset keeps them).
        /// </summary>
        public GlobalEnumerations.ADFSettings ADFSetting
        {
            get { return _ADFSetting; }
            set
            {
                _ADFSetting = value;
                Prefix = PrefixDefault;
                Suffix1 = Suffix1Default;
                Suffix2 = Suffix2Default;
            }
        }

        /// <summary>The prefix/suffix transmission choice.</summary>
        public GlobalEnumerations.PrefixSuffixSettings PrefixSuffixSetting { get; set; }

        /// <summary>True when prefix and suffixes are sent through their own parameters.</summary>
        public bool IsPrefixSuffixRequired { get; set; }

        /// <summary>True when the scanner has a second suffix.</summary>
        public bool SupportSuffix2 { get; set; }

        /// <summary>The prefix key.</summary>
        public ADFKeyCode Prefix { get; set; }

        /// <summary>The prefix key of the plug-in's defaults.</summary>
        public ADFKeyCode PrefixDefault { get; set; }

        /// <summary>The first suffix key.</summary>
        public ADFKeyCode Suffix1 { get; set; }

        /// <summary>The first suffix key of the plug-in's defaults.</summary>
        public ADFKeyCode Suffix1Default { get; set; }

        /// <summary>The second suffix key.</summary>
        public ADFKeyCode Suffix2 { get; set; }

        /// <summary>The second suffix key of the plug-in's defaults.</summary>
        public ADFKeyCode Suffix2Default { get; set; }

        /// <summary>
        /// Works out which rules still fit into the scanner's buffer (BUFF-SIZE), in rule-set
        /// order; a rule past the end of the memory is no longer valid.
        /// </summary>
        public void MemoryRefresh()
        {
            // The buffer always ends with one end byte.
            int used = 1;
            List<int> keys = new List<int>(RuleSets.Keys);
            keys.Sort();
            foreach (int key in keys)
            {
                foreach (ADFRule rule in RuleSets[key].Rules)
                {
                    rule.FitsInMemory = true;
                    if (!rule.IsValid)
                    {
                        continue;
                    }
                    int size = 4 + rule.Criteria.Count + rule.GetActionBytes().Count;
                    rule.FitsInMemory = used + size <= _GlobalData.DataBufferSize;
                    if (rule.FitsInMemory)
                    {
                        used += size;
                    }
                }
            }
        }

        /// <summary>Sets the data-formatting choice and keeps the prefix and suffixes as they are.</summary>
        public void SetADFSettingsWithoutReset(GlobalEnumerations.ADFSettings setting)
        {
            _ADFSetting = setting;
        }
    }

    /// <summary>An ADF rule: criteria bytes and the actions to run when they match.</summary>
    public class ADFRule : IComparable
    {
        private ADFGlobalData _GlobalData;
        private List<ADFAction> _ADFActions = new List<ADFAction>();
        private List<int> _Criteria = new List<int>();

        /// <summary>An empty rule over the given global data.</summary>
        public ADFRule(ref ADFGlobalData globalData, bool isSavedToLibrary)
        {
            _GlobalData = globalData;
            IsSavedToLibrary = isSavedToLibrary;
            FitsInMemory = true;
        }

        /// <summary>The rule's name.</summary>
        public string Name { get; set; }

        /// <summary>
        /// True when the rule has an action, its criteria and actions fit the per-rule sizes and
        /// (after ADFParaCat.MemoryRefresh) it fits into the buffer.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return _ADFActions.Count > 0 && FitsInMemory
                    && _Criteria.Count <= _GlobalData.CriteriaBufferSizePerRule
                    && GetActionBytes().Count <= _GlobalData.ActionBufferSizePerRule;
            }
        }

        /// <summary>True when the rule is (to be) kept in the rule library.</summary>
        public bool IsSavedToLibrary { get; set; }

        /// <summary>The actions in order.</summary>
        public List<ADFAction> ADFActions
        {
            get { return _ADFActions; }
        }

        internal List<int> Criteria
        {
            get { return _Criteria; }
        }

        internal ADFGlobalData GlobalData
        {
            get { return _GlobalData; }
        }

        internal bool FitsInMemory { get; set; }

        /// <summary>Replaces the action at the index.</summary>
        public void EditAction(int index, ADFAction action)
        {
            _ADFActions[index] = action;
        }

        /// <summary>A copy with copies of the actions.</summary>
        public ADFRule Clone()
        {
            ADFRule rule = new ADFRule(ref _GlobalData, IsSavedToLibrary);
            rule.Name = Name;
            rule._Criteria.AddRange(_Criteria);
            foreach (ADFAction action in _ADFActions)
            {
                rule._ADFActions.Add(action.Clone());
            }
            return rule;
        }

        /// <summary>Orders rules by name, ignoring case.</summary>
        public int CompareTo(object obj)
        {
            ADFRule other = obj as ADFRule;
            return other == null ? 1 : string.Compare(Name, other.Name, StringComparison.OrdinalIgnoreCase);
        }

        internal List<int> GetActionBytes()
        {
            List<int> bytes = new List<int>();
            foreach (ADFAction action in _ADFActions)
            {
                bytes.Add(action.ADFValue);
                if (action.ParameterCount == 1)
                {
                    bytes.Add(action.Parameter);
                }
            }
            return bytes;
        }
    }

    /// <summary>A named set of rules (the default set and rule sets 1 to 4).</summary>
    public class ADFRuleSet
    {
        private List<ADFRule> _Rules = new List<ADFRule>();

        /// <summary>An empty rule set.</summary>
        public ADFRuleSet(int id, string name, ref ADFGlobalData globalData)
        {
            Name = name;
        }

        /// <summary>The rule set's name.</summary>
        public string Name { get; set; }

        /// <summary>The rules in order.</summary>
        public List<ADFRule> Rules
        {
            get { return _Rules; }
        }
    }
}
