using System;
using System.Collections.Generic;

namespace NGSolutionGlobals
{
    /// <summary>How the sex field of a driver's licence is sent.</summary>
    public class DLParsingGenderOption
    {
        private int _Code;
        private string _Name;

        internal DLParsingGenderOption(int code, string name)
        {
            _Code = code;
            _Name = name;
        }

        /// <summary>The option's name, e.g. "M/F".</summary>
        public string Name
        {
            get { return _Name; }
        }

        internal int Code
        {
            get { return _Code; }
        }
    }

    /// <summary>What a DL-parsing version supports.</summary>
    public class DLParsingGlobalData
    {
        private bool _SupportDateFormats;
        private bool _SupportGenderOptions;

        internal DLParsingGlobalData(bool supportDateFormats, bool supportGenderOptions)
        {
            _SupportDateFormats = supportDateFormats;
            _SupportGenderOptions = supportGenderOptions;
        }

        /// <summary>True when the date format can be chosen.</summary>
        public bool SupportDateFormats
        {
            get { return _SupportDateFormats; }
        }

        /// <summary>True when the gender option can be chosen.</summary>
        public bool SupportGenderOptions
        {
            get { return _SupportGenderOptions; }
        }
    }

    /// <summary>The driver's-licence parsing category of a scanner (parameters 645 and 646).</summary>
    public class DLParsingParaCat
    {
        private Parameter _Parameter645;
        private DLParsingGlobalData _GlobalData;
        private List<DLParsingRule> _Rules = new List<DLParsingRule>();
        private double _BufferSize;

        /// <summary>
        /// A category over parameter 645 and the version's global data; without them (null) the
        /// scanner does not support DL parsing. The encoded rules must fit bufferSize bytes.
        /// </summary>
        public DLParsingParaCat(Parameter parameter645, DLParsingGlobalData globalData, double bufferSize)
        {
            _Parameter645 = parameter645;
            _GlobalData = globalData;
            _BufferSize = bufferSize;
        }

        /// <summary>What the scanner's DL-parsing version supports.</summary>
        public DLParsingGlobalData GlobalData
        {
            get { return _GlobalData; }
        }

        /// <summary>The parsing rules in order.</summary>
        public List<DLParsingRule> Rules
        {
            get { return _Rules; }
        }

        /// <summary>True when the scanner has DL parsing.</summary>
        public bool IsSupported
        {
            get { return _Parameter645 != null && _GlobalData != null; }
        }

        /// <summary>True when the category encodes to its default buffer.</summary>
        public bool IsDefault
        {
            get
            {
                string buffer;
                NGDLParsingCodec.DLParsingCodec.DLPDomToDLPBuffer(this, out buffer);
                return buffer == DefaultBuffer;
            }
        }

        /// <summary>The chosen date format as shown, e.g. "MM/DD/YYYY".</summary>
        public string DataFormatDisplay { get; internal set; }

        /// <summary>The chosen gender option.</summary>
        public DLParsingGenderOption GenderOption { get; internal set; }

        internal int DateFormatCode { get; set; }

        internal double BufferSize
        {
            get { return _BufferSize; }
        }

        /// <summary>The default buffer as the codec writes it.</summary>
        internal string DefaultBuffer { get; set; }
    }

    /// <summary>One driver's-licence parsing rule: the fields it sends, in order.</summary>
    public class DLParsingRule
    {
        private List<int> _Fields = new List<int>();

        /// <summary>The rule's name.</summary>
        public string RuleName { get; set; }

        internal List<int> Fields
        {
            get { return _Fields; }
        }
    }
}
