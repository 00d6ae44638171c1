/*
 * Applies an XML update file to a configuration store through ConfigurationAccess. Each child of
 * the update file's root must carry key, value and type attributes. A type of "insert" adds a
 * parameter and "update" changes one, matched case-insensitively; any other type, or a node
 * missing an attribute, is skipped without a message. Per-key failures are reported through the
 * caller's keysWithErrors list instead of being thrown.
 */
using System;
using System.Collections.Generic;
using Zensaro.Common.Data.Configurations;
using System.Xml;

namespace Zensaro.AnalysisApplication.SystemConfigurationInfo
{
    public class SystemConfigUpdates
    {
        /// <summary>
        /// configDb is the path of the store that receives the changes, and updateFile is the path
        /// of the XML holding them; both are fixed at construction.
        /// </summary>
        private string configDb { get; set; }
        private string updateFile { get; set; }

        public SystemConfigUpdates(string configDataBase, string updateFileName)
        {
            updateFile = updateFileName;
            configDb = configDataBase;
        }

        /// <summary>
        /// A missing or malformed update file makes Load throw to the caller. A root with no
        /// children returns without touching keysWithErrors.
        /// </summary>
        public void UpdateDatabase(ref List<string> keysWithErrors)
        {
            XmlDocument xmlUpdateFile = new XmlDocument();
            xmlUpdateFile.XmlResolver = null;
            xmlUpdateFile.Load(updateFile); 
            XmlNode nodeRoot = xmlUpdateFile.DocumentElement;
            if (nodeRoot == null || !nodeRoot.HasChildNodes)
                return;

            for (int p = 0; p < nodeRoot.ChildNodes.Count; p++)
            {
                XmlNode parameterNode = nodeRoot.ChildNodes[p];
                if (parameterNode.Attributes["key"] == null ||
                    parameterNode.Attributes["value"] == null ||
                    parameterNode.Attributes["type"] == null)
                    continue;

                // An exception from either operation is recorded with the node's key, and
                // processing continues with the next node.
                try
                {
                    if (parameterNode.Attributes["type"].Value.ToLower() == "insert")
                    {
                        if (!this.InsertParameter(parameterNode.Attributes["key"].Value,
                            parameterNode.Attributes["value"].Value))
                            keysWithErrors.Add(string.Format("Parameter record found for the key {0}",
                                parameterNode.Attributes["key"].Value));
                    }
                    else if (parameterNode.Attributes["type"].Value.ToLower() == "update")
                    {
                        if (!this.UpdateParameterValue(parameterNode.Attributes["key"].Value, parameterNode.Attributes["value"].Value))
                            keysWithErrors.Add(string.Format("The value of the parameter {0} could not be updated",
                                parameterNode.Attributes["key"].Value));
                    }
                }
                catch (Exception)
                {
                    keysWithErrors.Add("A problem was detected when processing the key " + parameterNode.Attributes["key"].Value);
                    //an error ocurred
                }

            }
        }

        /// <summary>
        /// The store is written, through the second GetConfigurationInstance call with true, only
        /// when InsertParameter reports success; false writes nothing. Exceptions propagate to
        /// UpdateDatabase's catch.
        /// </summary>
        private bool InsertParameter(string key, string sqlStatement)
        {
            IConfigurationAccess access = ConfigurationAccess.GetConfigurationInstance(
                configDb, false);
            if (access.InsertParameter(key, sqlStatement))
            {
                ConfigurationAccess.GetConfigurationInstance(configDb, true);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Success here means only that UpdateParameter returned without throwing; an exception of
        /// any type becomes false.
        /// </summary>
        private bool UpdateParameterValue(string key, string value)
        {
            IConfigurationAccess access = ConfigurationAccess.GetConfigurationInstance(
                configDb, false);
            try
            {
                access.UpdateParameter(key, value);         
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
