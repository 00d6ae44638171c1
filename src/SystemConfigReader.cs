/*
 * Reads and writes attributes on elements of the XML file named by Utility.GetParameterConfigPath,
 * a relative name resolved against the process's current directory. Each element is named after a
 * DialogHistroyPath value and carries attributes such as CurrentPath and DefaultPath. Every read
 * and write loads the file again with XmlResolver cleared, and writes save it back at once, so no
 * state is kept between calls apart from the logger. A write whose load fails replaces the file
 * with an empty ParameterConfig root and loads that instead. Errors are logged and turned into
 * empty strings or false results.
 */
using System;
using System.Xml;
using System.Reflection;
using Zensaro.WorkflowFramework;
using Zensaro.Core.Common;

namespace Zensaro.AnalysisApplication.SystemConfigurationInfo
{
    /// <summary>
    /// System config
    /// </summary>
    public class SystemConfigReader
    {
         // Logger
        private ILogger m_Logger;
                
        /// <summary>
        /// The logger is resolved per instance, and callers typically build a new reader for each
        /// operation.
        /// </summary>
        public SystemConfigReader()
        {
            m_Logger = WorkflowFramework.DIContainer.Resolve<ILogger>(
                Utilities.IxmelorResource.TextLoggerKey);
         }

        #region Private Function
        /// <summary>
        /// Create new configuration file
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private bool CreateNewCfgFile(string fileName)
        {
            // Overwrites any file at fileName with a bare root element. Returns true once the
            // writer has closed, or false with a log entry if creating or writing fails.
            XmlTextWriter textWriter = null;
            try
            {
                textWriter = new XmlTextWriter(fileName, System.Text.Encoding.UTF8);
                // WriteRaw copies the text verbatim, so the new file holds exactly this
                // declaration and an empty ParameterConfig root.
                textWriter.WriteRaw("<?xml version=\"1.0\" encoding=\"utf-8\"?><ParameterConfig></ParameterConfig>");
                // close the file
                textWriter.Close();
                return true;
            }
            catch (Exception ex)
            {
                String strMessage = String.Format(
                  Utilities.IxmelorResource.LogFormat,
                 MethodBase.GetCurrentMethod().Name,
                 ex.Message,
                 ex.Source,
                 ex.StackTrace);
                m_Logger.Write(strMessage, Category.Exception, Severity.Critical);
            }
            finally
            {
                if (textWriter != null)
                    textWriter.Close();
            }
            return false;
        }

        /// <summary>
        /// Get attribute value
        /// </summary>
        /// <param name="tagName"></param>
        /// <param name="attributeName"></param>
        /// <param name="attributeVal"></param>
        /// <returns></returns>
        private bool GetAttributeValue(DialogHistroyPath tagName, string attributeName, out string attributeVal)
        {
            // Reads never recreate the file. A missing or unparsable file throws inside the try,
            // is logged, and yields false with attributeVal "".
            bool bResult = false;
            attributeVal = "";
            try
            {
                XmlDocument xmlConfig = new XmlDocument();
                xmlConfig.XmlResolver = null;
                xmlConfig.Load(Utility.GetParameterConfigPath());
                // GetElementsByTagName searches the whole document, and only the first match is
                // read. SetAttributeValue, by contrast, updates every matching direct child of the
                // root.
                XmlNodeList nodes = xmlConfig.GetElementsByTagName(tagName.ToString());

                // A missing attribute gives false and "", while an attribute that exists but is
                // empty gives true and "".
                if (nodes.Count > 0 &&
                     nodes[0].Attributes[attributeName] != null)
                {
                    attributeVal = nodes[0].Attributes[attributeName].Value;
                    bResult = true;
                }
            }
            catch (Exception ex)
            {
                String strMessage = String.Format(
                 Utilities.IxmelorResource.LogFormat,
                 MethodBase.GetCurrentMethod().Name,
                 ex.Message,
                 ex.Source,
                 ex.StackTrace);
                m_Logger.Write(strMessage, Category.Exception, Severity.Critical);
            }
            return bResult;
        }

        /// <summary>
        /// Loads into the caller's document through the ref parameter. On any load failure
        /// (missing, malformed or unreadable file) the file is replaced by an empty one and loaded
        /// again, which drops whatever the old file held. An exception from that second load is not
        /// caught here and reaches SetAttributeValue's handler.
        /// </summary>
        private bool LoadConfiguration(ref XmlDocument xmlDoc)
        {
            try
            {
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(Utility.GetParameterConfigPath());
                return true;
            }
            catch (Exception ex)
            {
                String strMessage = String.Format(Utilities.IxmelorResource.LogFormat,
                 MethodBase.GetCurrentMethod().Name,
                 ex.Message,
                 ex.Source,
                 ex.StackTrace);
                m_Logger.Write(strMessage, Category.Exception, Severity.Critical);
                // CreateNewCfgFile returns false when it cannot write the file. The method then
                // returns false and the caller abandons the write.
                if (CreateNewCfgFile(Utility.GetParameterConfigPath()))
                {
                    xmlDoc.Load(Utility.GetParameterConfigPath());
                    return true;
                }
            }
            return false;//There is encountering error file opened by other application. Program should terminated.
        }

        /// <summary>
        /// Set attribute value
        /// </summary>
        /// <param name="tagName"></param>
        /// <param name="attributeName"></param>
        /// <param name="attributeVal"></param>
        /// <returns></returns>
        private bool SetAttributeValue(string tagName, string attributeName, string attributeVal)
        {
            // Updates the attribute on every direct child of the root whose name matches, creating
            // the attribute where it is absent. If no child matches, it appends one new element
            // carrying just this attribute. The file is saved only when a root element exists.
            bool bResult = false;
            try
            {
                XmlDocument xmlConfig = new XmlDocument();

                if (!LoadConfiguration(ref xmlConfig))
                    return false;//There is encountering error file opened by other application. Program should terminated.

                XmlNode root = xmlConfig.DocumentElement;
                if (root != null)
                {
                    bool hasTag = false;
                    // Each matching child is handled independently, so duplicate elements with the
                    // same name all receive the value.
                    for (int i = root.ChildNodes.Count - 1; i >= 0; i--)
                    {
                        if (tagName == root.ChildNodes[i].Name)
                        {
                            hasTag = true;
                            if (root.ChildNodes[i].Attributes[attributeName] != null)
                            {
                                root.ChildNodes[i].Attributes[attributeName].Value
                                    = attributeVal;
                            }
                            else
                            {
                                XmlAttribute attr = xmlConfig.CreateAttribute(attributeName);
                                attr.Value = attributeVal;
                                root.ChildNodes[i].Attributes.Append(attr);
                            }
                        }
                    }

                    // For example, writing CurrentPath "D:\\Out" for OutputResultsPath with no
                    // such element appends <OutputResultsPath CurrentPath="D:\\Out" /> under
                    // ParameterConfig.
                    if (!hasTag)
                    {
                        //create a element
                        XmlNode elementNode = xmlConfig.CreateElement(tagName);

                        XmlAttribute newAttribute = xmlConfig.CreateAttribute(attributeName);
                        newAttribute.Value = attributeVal;
                        elementNode.Attributes.Append(newAttribute);

                        root.AppendChild(elementNode);
                    }

                    //save file
                    xmlConfig.Save(Utility.GetParameterConfigPath());
                    bResult = true;
                }
            }
            catch (Exception ex)
            {
                String strMessage = String.Format(
                   Utilities.IxmelorResource.LogFormat,
                 MethodBase.GetCurrentMethod().Name,
                 ex.Message,
                 ex.Source,
                 ex.StackTrace);
                m_Logger.Write(strMessage, Category.Exception, Severity.Critical);
            }
            return bResult;
        }
        #endregion

        #region Public Functions

        /// <summary>
        /// Save the path specified
        /// </summary>
        /// <param name="enumDialog">The dialog's path is stilled</param>
        /// <param name="strPathType">The value is currentPath or defaultPath</param>
        /// <param name="strValue"></param>
        public void WriteHistoryPath(DialogHistroyPath enumDialog, string strPathType, string strValue)
        {
            // The boolean from SetAttributeValue is discarded, so a failed save is visible only in
            // the log.
            SetAttributeValue(enumDialog.ToString(), strPathType, strValue);
        }

        /// <summary>
        /// Returns "" both when the attribute is absent and when reading fails, so callers cannot
        /// tell those cases from a stored empty value.
        /// </summary>
        public string ReadHistoryPath(DialogHistroyPath enumDialog, string strPathType)
        {
            string sTemp = "";
            GetAttributeValue(enumDialog, strPathType, out sTemp);
            return sTemp;
        }

        /// <summary>
        /// Performs the same lookup as ReadHistoryPath.
        /// </summary>
        public string ReadParameter(DialogHistroyPath enumDialog, string strPathType)
        {
            string sTemp = "";
            GetAttributeValue(enumDialog, strPathType, out sTemp);
            return sTemp;
        }

        /// <summary>
        /// Get the file name specified
        /// </summary>
        /// <param name="enumDialog"></param>
        /// <returns></returns>
        public string GetFileName(DialogHistroyPath enumDialog)
        {
            // CurrentPath is used only when it is non-empty and names an existing folder;
            // otherwise DefaultPath is used. For example, CurrentPath "E:\\Old" missing on disk
            // and DefaultPath "C:\\Data" returns "C:\\Data" and creates it if needed. CurrentPath
            // itself is never created here, and a CreateDirectory failure throws to the caller.
            string strDefaultPath = String.Empty;
            string strCurrentPath = ReadHistoryPath(enumDialog, "CurrentPath");

            if (!String.IsNullOrEmpty(strCurrentPath))
            {
                strDefaultPath = System.IO.Directory.Exists(strCurrentPath) ?
                    strCurrentPath : ReadHistoryPath(enumDialog, "DefaultPath");
            }
            else
                strDefaultPath = ReadHistoryPath(enumDialog, "DefaultPath");

            if (!String.IsNullOrEmpty(strDefaultPath) && !System.IO.Directory.Exists(strDefaultPath))
            {
                System.IO.Directory.CreateDirectory(strDefaultPath);
            }
            return strDefaultPath;
        }

        /// <summary>
        /// No existence check or folder creation takes place, because the value may hold several
        /// ';'-separated paths. When both attributes are empty or missing, the result is "c:\\".
        /// </summary>
        public string GetMultiPathWithoutCheck(DialogHistroyPath enumDialog)
        {
            string strDefaultPath = String.Empty;
            string strCurrentPath = ReadHistoryPath(enumDialog, "CurrentPath");

            if (!String.IsNullOrEmpty(strCurrentPath))
            {
                strDefaultPath = strCurrentPath;
            }
            else
                strDefaultPath = ReadHistoryPath(enumDialog, "DefaultPath");

            if (String.IsNullOrEmpty(strDefaultPath))
            {
                strDefaultPath = "c:\\";
            }

            return strDefaultPath;
        }
        #endregion

    }
}
