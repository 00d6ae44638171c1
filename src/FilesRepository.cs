/*
 * Static helpers that look up folder paths stored in the parameter configuration XML through
 * SystemConfigReader, create those folders when they are missing, and store the user's chosen
 * current path. Each method builds a fresh SystemConfigReader, so every call reads the XML file
 * again. Apart from the logger, which is resolved once when the class is first used, nothing is
 * cached between calls. Input sample folders are stored as one semicolon-separated string and come
 * back as a list of folders that exist once the call ends.
 */
using System;
using System.Collections.Generic;

//using DI
using Unity;
using System.Reflection;
using Zensaro.WorkflowFramework;
using Zensaro.Core.Common;

namespace Zensaro.AnalysisApplication.SystemConfigurationInfo
{
    public class FilesRepository
    {
        /// <summary>
        /// Resolved from the framework's static container on first use of the class; only
        /// GetInputSamplePathList writes to it.
        /// </summary>
        private static ILogger m_Logger = WorkflowFramework.DIContainer.Resolve<ILogger>(
          Utilities.IxmelorResource.TextLoggerKey);

        /// <summary>
        /// GetFileName uses CurrentPath when that folder exists, otherwise DefaultPath, and creates
        /// the DefaultPath folder itself, so the check below usually finds the folder present. A
        /// CreateDirectory failure is not caught and reaches the caller.
        /// </summary>
        public static string GetOutputFilePath()
        {
            SystemConfigReader instance = new SystemConfigReader();
            string strDefaultPath;
            strDefaultPath = instance.GetFileName(DialogHistroyPath.OutputResultsPath);

            if (!String.IsNullOrEmpty(strDefaultPath) && !System.IO.Directory.Exists(strDefaultPath))
            {
                System.IO.Directory.CreateDirectory(strDefaultPath);
            }
            return strDefaultPath;
        }

        public static List<string> GetInputSamplePathList()
        {
            List<string> list = new List<string>();
            SystemConfigReader instance = new SystemConfigReader();
            string strFinal;
            // GetMultiPathWithoutCheck falls back from CurrentPath to DefaultPath and then to
            // "c:\\", and it checks nothing on disk, so existence is tested per entry below.
            strFinal = instance.GetMultiPathWithoutCheck(DialogHistroyPath.InputSamplePath);

            if (!String.IsNullOrEmpty(strFinal))
            {
                // Split keeps empty entries, so "D:\\A;D:\\B;" yields three entries, the last one
                // "". Directory.Exists("") is false and CreateDirectory("") throws, so that entry
                // is logged and left out.
                string[] strPaths = strFinal.Split(';');
                foreach (string strPath in strPaths)
                {
                    if (System.IO.Directory.Exists(strPath))
                        list.Add(strPath);
                    else
                    {                        
                        // A folder that cannot be created is logged and dropped rather than
                        // thrown. The list therefore keeps the stored order but holds only usable
                        // folders.
                        try
                        {
                            System.IO.Directory.CreateDirectory(strPath);
                            list.Add(strPath);
                        }
                        catch (Exception ex)
                        {
                            String message = String.Format(
                                Utilities.IxmelorResource.LogFormat,
                                MethodBase.GetCurrentMethod().Name,
                                ex.Message,
                                ex.Source,
                                ex.StackTrace);
                            m_Logger.Write(message, Category.Exception, Severity.Critical);
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Returns the first folder that survived GetInputSamplePathList, or String.Empty when none
        /// did.
        /// </summary>
        public static string GetFirstInputSamplePathList()
        {
            List<string> list = GetInputSamplePathList();
            if (list == null || list.Count == 0)
                return String.Empty;
            return list[0];
        }

        /// <summary>
        /// Returns the sample file folder
        /// </summary>
        /// <returns></returns>
        public static string GetSampleOutputFileFolder()
        {
            SystemConfigReader instance = new SystemConfigReader();
            string strDefaultPath;
            strDefaultPath = instance.GetFileName(DialogHistroyPath.SampleOutputFileFolder);

            // Resolved the same way as GetOutputFilePath, but from the SampleOutputFileFolder
            // element.
            if (!String.IsNullOrEmpty(strDefaultPath) && !System.IO.Directory.Exists(strDefaultPath))
            {
                System.IO.Directory.CreateDirectory(strDefaultPath);
            }
            return strDefaultPath;
        }

        /// <summary>
        /// Returns the calibration file folder
        /// </summary>
        /// <returns></returns>
        public static string GetCalibrationOutputFileFolder()
        {
            SystemConfigReader instance = new SystemConfigReader();
            string strDefaultPath;
            strDefaultPath = instance.GetFileName(DialogHistroyPath.CalibrationOutputFileFolder);

            if (!String.IsNullOrEmpty(strDefaultPath) && !System.IO.Directory.Exists(strDefaultPath))
            {
                System.IO.Directory.CreateDirectory(strDefaultPath);
            }
            return strDefaultPath;
        }

        public static string GetCentralQCHistoryFilePath()
        {
            SystemConfigReader instance = new SystemConfigReader();
            string strDefaultPath;
            strDefaultPath = instance.GetFileName(DialogHistroyPath.CentralQCHistoryFilePath);

            if (!String.IsNullOrEmpty(strDefaultPath) && !System.IO.Directory.Exists(strDefaultPath))
            {
                System.IO.Directory.CreateDirectory(strDefaultPath);
            }
            return strDefaultPath;
        }

        /// <summary>
        /// The theme is a plain attribute value with no folder handling. CurrentPath wins when it
        /// is non-empty, otherwise DefaultPath is used, and "" comes back when neither is set.
        /// </summary>
        public static string GetSelectedTheme()
        {
            SystemConfigReader instance = new SystemConfigReader();
            string selectedTheme;
            selectedTheme = instance.ReadHistoryPath(DialogHistroyPath.SelectedTheme, "CurrentPath");

            if (String.IsNullOrEmpty(selectedTheme))
                selectedTheme = instance.ReadHistoryPath(DialogHistroyPath.SelectedTheme, "DefaultPath");

            return selectedTheme;
        }

        /// <summary>
        /// Writes selectFilePath as the CurrentPath attribute of the element named after fileType.
        /// The write's success is not returned, so failures show only in the log.
        /// </summary>
        public static void SaveCurrentPath(
            DialogHistroyPath fileType,
            string selectFilePath
            )
        {
            SystemConfigReader instance = new SystemConfigReader();
            instance.WriteHistoryPath(fileType, "CurrentPath", selectFilePath);
        }
    }
}
