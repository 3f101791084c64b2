using System;
using System.Collections.Generic;
using System.Xml;
using NGSolutionGlobals;

namespace NGReporter
{
    /// <summary>
    /// The parameter settings a barcode report prints, and their barcode data. A setting is written
    /// "id=value" (the parameter's attribute id and current value); settings are packed into
    /// barcodes of a given size.
    /// </summary>
    public static class ParamBarcodes
    {
        private static List<string> _MandatoryParams = new List<string>();
        private static List<string[]> _Settings = new List<string[]>();

        /// <summary>True for a scanner that takes the older barcode form (set before barcodes are made).</summary>
        public static bool LegacyScanner { get; set; }
        /// <summary>The Synapse buffer layout (SynapseCodec.MetaObject) of the scanner being printed.</summary>
        public static object SynapseBufferData { get; set; }
        public static string SynapseMetaFileVersion { get; set; }
        /// <summary>Folder of the reporter's data files (ReporterResources.xml).</summary>
        public static string DataFilePath { get; set; }

        /// <summary>Ids of the parameters printed whatever the filters (from LoadMandatoryParamList).</summary>
        public static List<string> MandatoryParams
        {
            get { return _MandatoryParams; }
        }

        /// <summary>
        /// Reads the ids of the mandatory parameters: each node the XPath selects in the reporter
        /// settings holds a comma-separated list of parameter ids. Empty settings give no ids.
        /// </summary>
        public static void LoadMandatoryParamList(string reporterSettingsXml, string xpath)
        {
            _MandatoryParams.Clear();
            if (String.IsNullOrEmpty(reporterSettingsXml))
            {
                return;
            }
            XmlDocument document = new XmlDocument();
            document.LoadXml(reporterSettingsXml);
            foreach (XmlNode node in document.SelectNodes(xpath))
            {
                foreach (string id in node.InnerText.Split(','))
                {
                    if (id.Trim() != "" && !_MandatoryParams.Contains(id.Trim()))
                    {
                        _MandatoryParams.Add(id.Trim());
                    }
                }
            }
        }

        /// <summary>Removes the settings added.</summary>
        public static void Clear()
        {
            _Settings.Clear();
        }

        /// <summary>Adds the parameter's current value as a setting to print.</summary>
        public static void Add(Parameter parameter)
        {
            _Settings.Add(new string[] { parameter.ID + "=" + (parameter.CurrentValue.Value ?? "").Trim(),
                parameter.Title + ": " + parameter.CurrentValue.Caption });
        }

        /// <summary>
        /// The barcodes of the settings added, in their order, as { data, caption } pairs of at
        /// most maxChars characters each. With concatenate, consecutive settings share a barcode,
        /// separated by ';', as long as they fit; otherwise each setting has its own. A setting
        /// longer than maxChars is split over several barcodes, after a space where the part has
        /// one (so that no byte token is cut), each caption saying which part it is.
        /// </summary>
        public static List<string[]> GetBarcodes(int maxChars, bool concatenate)
        {
            List<string[]> barcodes = new List<string[]>();
            string data = "", caption = "";
            foreach (string[] setting in _Settings)
            {
                if (setting[0].Length > maxChars)
                {
                    if (data != "")
                    {
                        barcodes.Add(new string[] { data, caption });
                        data = "";
                    }
                    List<string> parts = new List<string>();
                    for (int start = 0; start < setting[0].Length; start += parts[parts.Count - 1].Length)
                    {
                        int length = Math.Min(maxChars, setting[0].Length - start);
                        int space = setting[0].LastIndexOf(' ', start + length - 1, length);
                        if (start + length < setting[0].Length && space > start)
                        {
                            length = space + 1 - start;
                        }
                        parts.Add(setting[0].Substring(start, length));
                    }
                    for (int i = 0; i < parts.Count; i++)
                    {
                        barcodes.Add(new string[] { parts[i], setting[1] + " (" + (i + 1) + "/" + parts.Count + ")" });
                    }
                    continue;
                }
                if (concatenate && data != "" && data.Length + 1 + setting[0].Length <= maxChars)
                {
                    data += ";" + setting[0];
                    caption += "\n" + setting[1];
                    continue;
                }
                if (data != "")
                {
                    barcodes.Add(new string[] { data, caption });
                }
                data = setting[0];
                caption = setting[1];
            }
            if (data != "")
            {
                barcodes.Add(new string[] { data, caption });
            }
            return barcodes;
        }

        /// <summary>
        /// A fixed programming barcode of the reporter's resources (set-defaults,
        /// enable-parameter-barcodes, disable-parameter-barcodes, erase-all-rules) as { data, caption }.
        /// </summary>
        public static string[] GetProgrammingBarcode(string name)
        {
            XmlElement node = (XmlElement)Report.ReporterResources.SelectSingleNode("/reporter/programming-barcodes/" + name);
            return new string[] { node.InnerText, node.GetAttribute("caption") };
        }
    }
}
