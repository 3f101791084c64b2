/*
 * Converts the driver's-licence parsing buffer, a string of "0xNN" bytes, to and from a
 * DLParsingParaCat, using the tag bytes, field codes, date formats and gender options of a codec
 * definition XML. Init must run first, because every other method reads the static definition it
 * loads. Decode parses the whole buffer and checks its codes before it writes anything to the
 * category. DLPDomToDLPBuffer writes a date-format pair and a gender pair only when the category's
 * global data supports them, then each rule, then the end byte. SetDefault passes the given buffer
 * through both, so the stored default is in this codec's own form.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using NGADFMachine;
using NGSolutionGlobals;

namespace NGDLParsingCodec
{
    /// <summary>
    /// Reads and writes the driver's-licence parsing buffer (parameter 646) as the DLP codec
    /// definition describes it.
    /// </summary>
    public static class DLParsingCodec
    {
        /// <summary>
        /// Shared by all calls and null until Init runs, so any other method called earlier fails
        /// with NullReferenceException.
        /// </summary>
        private static XmlDocument _CodecDef;

        /// <summary>Loads the codec definition file.</summary>
        public static void Init(string codecDefinitionPath)
        {
            XmlDocument def = new XmlDocument();
            def.Load(codecDefinitionPath);
            _CodecDef = def;
        }

        /// <summary>What the DL-parsing version supports; ArgumentException for a version the definition lacks.</summary>
        public static DLParsingGlobalData GetDLParsingGlobalData(string version)
        {
            foreach (XmlElement node in _CodecDef.SelectNodes("/dlp-codec-def/versions/version"))
            {
                if (node.GetAttribute("id") == version)
                {
                    // A flag counts as set only when its attribute text is exactly "true". The
                    // first version node whose id matches is used.
                    return new DLParsingGlobalData(node.GetAttribute("date-formats") == "true", node.GetAttribute("gender-options") == "true");
                }
            }
            throw new ArgumentException("DL-parsing version " + version + " is not defined.");
        }

        /// <summary>Keeps the default buffer (the plug-in's default of 646) and sets the category to it.</summary>
        public static void SetDefault(DLParsingParaCat category, string defaultBuffer)
        {
            // Decoding and then re-encoding stores the default as this codec writes it. If it does
            // not fit BufferSize, the stored default is empty, and SetToDefault then falls back to
            // the definition's defaults.
            Decode(category, defaultBuffer);
            string buffer;
            DLPDomToDLPBuffer(category, out buffer);
            category.DefaultBuffer = buffer;
        }

        /// <summary>
        /// Sets the category back to its default buffer; what that leaves out (or all, when no
        /// default was given) takes the codec definition's defaults.
        /// </summary>
        public static void SetToDefault(DLParsingParaCat category)
        {
            // A buffer holding only the end byte gives no rules and leaves the definition's
            // default date format and gender.
            Decode(category, string.IsNullOrEmpty(category.DefaultBuffer) ? GetAttribute("buffer", "end") : category.DefaultBuffer);
        }

        /// <summary>Reads a buffer into the category; FormatException (category unchanged) when it does not follow the definition.</summary>
        public static void DLPBufferToDLPDom(ref DLParsingParaCat category, string buffer)
        {
            // Decode changes the passed object in place, so the ref does not replace the caller's
            // category.
            Decode(category, buffer);
        }

        /// <summary>Writes the category as a buffer; empty when it does not fit the category's buffer size.</summary>
        public static void DLPDomToDLPBuffer(DLParsingParaCat category, out string buffer)
        {
            List<int> bytes = new List<int>();
            // With null GlobalData, neither pair is written, and Decode likewise does not accept
            // those tags.
            if (category.GlobalData != null && category.GlobalData.SupportDateFormats)
            {
                bytes.Add(ToByte(GetAttribute("buffer", "date-format")));
                bytes.Add(category.DateFormatCode);
            }
            if (category.GlobalData != null && category.GlobalData.SupportGenderOptions)
            {
                bytes.Add(ToByte(GetAttribute("buffer", "gender-option")));
                bytes.Add(category.GenderOption.Code);
            }
            foreach (DLParsingRule rule in category.Rules)
            {
                bytes.Add(ToByte(GetAttribute("buffer", "rule-start")));
                bytes.Add(rule.Fields.Count);
                bytes.AddRange(rule.Fields);
            }
            bytes.Add(ToByte(GetAttribute("buffer", "end")));
            // Example: when both options are supported and there is one rule with two fields, the
            // bytes are date tag, code, gender tag, code, rule-start, 2, field, field, end. That
            // is 9 bytes, so a BufferSize of 8 yields an empty string.
            buffer = bytes.Count > category.BufferSize ? string.Empty : ADFRuleMachine.FormatBuffer(bytes);
        }

        private static void Decode(DLParsingParaCat category, string buffer)
        {
            bool dates = category.GlobalData != null && category.GlobalData.SupportDateFormats;
            bool genders = category.GlobalData != null && category.GlobalData.SupportGenderOptions;
            // These defaults stand when the buffer has no pair for them or the version does not
            // support them.
            int dateFormat = ToByte(GetAttribute("date-formats", "default"));
            int gender = ToByte(GetAttribute("gender-options", "default"));
            List<DLParsingRule> rules = new List<DLParsingRule>();
            List<int> bytes = ADFRuleMachine.ParseBuffer(buffer);
            int position = 0;
            try
            {
                // Reading past the end of the list, or a rule count larger than what remains,
                // throws an ArgumentException subtype. The catch below turns that into
                // FormatException, for example when a buffer lacks its end byte.
                while (bytes[position] != ToByte(GetAttribute("buffer", "end")))
                {
                    int tag = bytes[position];
                    // The tag of an unsupported option falls through and is rejected as an unknown
                    // byte, unless it equals rule-start.
                    if (dates && tag == ToByte(GetAttribute("buffer", "date-format")))
                    {
                        dateFormat = bytes[position + 1];
                        position += 2;
                    }
                    else if (genders && tag == ToByte(GetAttribute("buffer", "gender-option")))
                    {
                        gender = bytes[position + 1];
                        position += 2;
                    }
                    else if (tag == ToByte(GetAttribute("buffer", "rule-start")))
                    {
                        DLParsingRule rule = new DLParsingRule();
                        // A rule is laid out as rule-start, then a count, then that many field
                        // codes. Each code must exist among the definition's fields, or FindByCode
                        // throws.
                        rule.Fields.AddRange(bytes.GetRange(position + 2, bytes[position + 1]));
                        foreach (int field in rule.Fields)
                        {
                            FindByCode("fields/field", field);
                        }
                        rules.Add(rule);
                        position += 2 + rule.Fields.Count;
                    }
                    else
                    {
                        throw new FormatException("Unknown byte " + tag + " at " + position + ".");
                    }
                }
            }
            catch (ArgumentException e)
            {
                throw new FormatException("The DL-parsing buffer is cut short.", e);
            }
            // These lookups run before the category is touched, so an unknown date or gender code
            // leaves it unchanged.
            XmlElement date = FindByCode("date-formats/date-format", dateFormat);
            XmlElement genderNode = FindByCode("gender-options/gender-option", gender);
            category.Rules.Clear();
            category.Rules.AddRange(rules);
            category.DateFormatCode = dateFormat;
            category.DataFormatDisplay = date.GetAttribute("display");
            category.GenderOption = new DLParsingGenderOption(gender, genderNode.GetAttribute("name"));
        }

        private static XmlElement FindByCode(string path, int code)
        {
            foreach (XmlElement node in _CodecDef.SelectNodes("/dlp-codec-def/" + path))
            {
                // Codes are stored as hex text and compared as numbers, so "0A" and "a" both match
                // 10.
                if (ToByte(node.GetAttribute("code")) == code)
                {
                    return node;
                }
            }
            throw new FormatException("No " + path + " has the code " + code + ".");
        }

        private static string GetAttribute(string element, string attribute)
        {
            return ((XmlElement)_CodecDef.SelectSingleNode("/dlp-codec-def/" + element)).GetAttribute(attribute);
        }

        private static int ToByte(string hex)
        {
            return Convert.ToInt32(hex, 16);
        }
    }
}
