using System;
using System.Collections.Generic;
using System.Xml;
using NGSolutionGlobals;

namespace NGPluginManager
{
    /// <summary>
    /// The local plug-in repository: the plug-ins in the plug-in folder, and the reader of the
    /// parameter definitions that plug-ins and the application settings share.
    /// </summary>
    public class PluginManager
    {
        private static PluginManager _PluginManager;

        private string _PluginFolder;
        private string _TempFolder;
        private string _LogFolder;

        private PluginManager(string pluginFolder, string tempFolder, string logFolder)
        {
            _PluginFolder = pluginFolder;
            _TempFolder = tempFolder;
            _LogFolder = logFolder;
        }

        /// <summary>
        /// The instance made by the first GetPluginManager(pluginFolder, tempFolder, logFolder) call.
        /// </summary>
        public static PluginManager GetPluginManager()
        {
            return _PluginManager;
        }

        /// <summary>
        /// Makes the instance on the first call; later calls return that same instance.
        /// </summary>
        public static PluginManager GetPluginManager(string pluginFolder, string tempFolder, string logFolder)
        {
            if (_PluginManager == null)
            {
                _PluginManager = new PluginManager(pluginFolder, tempFolder, logFolder);
            }
            return _PluginManager;
        }

        public List<ScannerFamily> GetLocalPluginList() { throw new NotImplementedException(); }
        public List<ScannerPlugIn> GetLocalPluginListByModel(string model) { throw new NotImplementedException(); }
        public List<ScannerPlugIn> GetLocalPluginListByModels(string model, string secondaryModel) { throw new NotImplementedException(); }
        public List<ScannerPlugIn> GetLocalPluginListByModelFirmware(string model, string firmware) { throw new NotImplementedException(); }
        public List<ScannerPlugIn> GetLocalPluginListByFirmware(string firmware) { throw new NotImplementedException(); }
        public void FillCapabilities(ScannerPlugInVersion version) { throw new NotImplementedException(); }
        public Scanner GetScanner(ScannerPlugInVersion version) { throw new NotImplementedException(); }
        public void ImportPlugin(string fileName, out string importedPluginName) { throw new NotImplementedException(); }
        public void ValidatePluginList() { throw new NotImplementedException(); }
        public void RefreshLocalPluginList() { throw new NotImplementedException(); }

        #region Parameter definitions
        /// <summary>
        /// Reads a tree of parameter definitions:
        /// &lt;group name title ui-type show-title&gt; holds groups and parameters;
        /// &lt;parameter id title ui-type permission value-type data-type default&gt; holds its allowed
        /// values as &lt;value caption="..."&gt;value&lt;/value&gt;. A parameter starts at its default.
        /// Other nodes are skipped.
        /// </summary>
        public List<ParameterItem> ReadParameters(XmlNodeList parameterNodes)
        {
            return readParameters(parameterNodes, "");
        }

        private List<ParameterItem> readParameters(XmlNodeList nodes, string path)
        {
            List<ParameterItem> items = new List<ParameterItem>();
            foreach (XmlNode node in nodes)
            {
                XmlElement element = node as XmlElement;
                if (element == null)
                {
                    continue;
                }
                if (element.Name == "group")
                {
                    ParameterGroup group = new ParameterGroup();
                    group.Name = element.GetAttribute("name");
                    group.Title = element.GetAttribute("title");
                    group.UIType = element.GetAttribute("ui-type");
                    group.ShowTitle = element.GetAttribute("show-title") == "true";
                    group.Items.AddRange(readParameters(element.ChildNodes, path == "" ? group.Title : path + "\\" + group.Title));
                    items.Add(new ParameterItem() { ItemType = GlobalEnumerations.NGItemTypes.GROUP, Item = group });
                }
                else if (element.Name == "parameter")
                {
                    items.Add(new ParameterItem() { ItemType = GlobalEnumerations.NGItemTypes.PARAMETER, Item = readParameter(element, path) });
                }
            }
            return items;
        }

        private Parameter readParameter(XmlElement element, string path)
        {
            Parameter parameter = new Parameter();
            parameter.ID = element.GetAttribute("id");
            parameter.Title = element.GetAttribute("title");
            parameter.AbsolutePath = path;
            parameter.UIType = element.GetAttribute("ui-type");
            parameter.Permission = element.GetAttribute("permission");
            parameter.ValueType = element.GetAttribute("value-type");
            parameter.DataType = element.GetAttribute("data-type");
            parameter.IsRealParameter = true;
            foreach (XmlNode valueNode in element.SelectNodes("value"))
            {
                XmlAttribute caption = valueNode.Attributes["caption"];
                parameter.ParaValues[valueNode.InnerText] = new ParameterValue(caption == null ? valueNode.InnerText : caption.Value, valueNode.InnerText);
            }
            parameter.SetCurrentValue(element.GetAttribute("default"));
            parameter.DefaultValue = new ParameterValue(parameter.CurrentValue.Caption, parameter.CurrentValue.Value);
            return parameter;
        }
        #endregion
    }
}
