/*
 * Holds the application's general settings (input sample folders, output results folder, central
 * QC history file, library folder, theme and logging level), read from and saved to the user
 * settings file named by IIxmelorTransmiss. Construction and LoadInfoFromConfigurationFile both
 * run ReadConfigurationFile, which also starts a background thread that checks the output folder
 * through a CheckDirector resolved from the container. UpdateAWSettingsConfigFile applies a
 * pending update XML to the user settings through SystemConfigUpdates, reloads, and then replaces
 * the update file with a .bak copy. VerifyLibraryPath validates the library folder. Utility
 * supplies the path-joining helper and the parameter config file name.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using Zensaro.Common.Data.Configurations;
using Zensaro.AnalysisApplication.Infrastructure;
using Zensaro.Core.Common;
using System.Reflection;

// DI
using Unity;
using Zensaro.WorkflowFramework;
using System.Threading;
using System.IO;
using Zensaro.AnalysisApplication.Infrastructure.Interfaces;


namespace Zensaro.AnalysisApplication.SystemConfigurationInfo
{
    public class SystemConfigurationInfo : ISystemConfigurationInfo, ICloneable, IComparable<ISystemConfigurationInfo>
    {
        // System Configuration Info
        private int _MessageLoggingLevel;
        private ObservableCollection<string> _InputSamplePaths;
        private string _OutputResultsPath;
        private string _SelectedTheme;
        private string _CentralQCHistoryFile;
        private string _LibraryFilePath;

        /// <summary>
        /// Kept so that a later read can abort the previous output-folder check before starting a
        /// new one.
        /// </summary>
        private Thread checkOutputThread;
                
        public int MessageLoggingLevel
        {
            get { return _MessageLoggingLevel; }
            set { _MessageLoggingLevel = value; }
        }

        public ObservableCollection<string> InputSamplePaths
        {
            get { return _InputSamplePaths; }
            set { _InputSamplePaths = value; }
        }

        public string OutputResultsPath
        {
            get { return _OutputResultsPath; }
            set { _OutputResultsPath = value; }
        }

        public string SelectedTheme
        {
            get { return _SelectedTheme; }
            set { _SelectedTheme = value; }
        }

        public string CentralQCHistoryFile
        {
            get { return _CentralQCHistoryFile; }
            set { _CentralQCHistoryFile = value; }
        }

        public String LibraryFilePath
        {
            get { return _LibraryFilePath; }
            set { _LibraryFilePath = value; }
        }

        // DI Constructor
        public SystemConfigurationInfo(IUnityContainer container)
        {
            // The container must be set before ReadConfigurationFile, which resolves
            // IIxmelorTransmiss from it. Exceptions from the configuration reads, other than the
            // library path lookup, are not caught and leave the constructor.
            this.container = container;
             m_Logger = WorkflowFramework.DIContainer.Resolve<ILogger>(
                Utilities.IxmelorResource.TextLoggerKey);
             
            ReadConfigurationFile();
        }

        #region ISystemConfigurationInfo members

        /// <summary>
        /// Refreshes this same instance and returns it; it does not create a new object.
        /// </summary>
        public ISystemConfigurationInfo LoadInfoFromConfigurationFile( )
        {            
            ReadConfigurationFile();
            return this;
        }

        // DI
        private IUnityContainer container;
        //// Logger
        private ILogger m_Logger;
        
        private void ReadConfigurationFile()
        {
            IIxmelorTransmiss transmiss = container.Resolve<IIxmelorTransmiss>();
            string userSettingsFile = transmiss.AWUserSettingFullName;
            IConfigurationAccess access = ConfigurationAccess.GetConfigurationInstance(
                userSettingsFile, false);//false because we don't need to write configuration file.
           
            string strSourcePath = access.GetValue(
                Utilities.IxmelorResource.ConfigWorkflowSourcePath);
            string strDestPath = access.GetValue(
                 Utilities.IxmelorResource.ConfigWorkflowDestinationPath);
            string strQCHistoryPath = access.GetValue(
                Utilities.IxmelorResource.ConfigQCHistoryPathKey);

            // The library path lookup is wrapped so that a failing read leaves "" instead of
            // aborting the whole load.
            string libraryPath = "";
            try
            {
                libraryPath = access.GetValue(
                Utilities.IxmelorResource.WorkFlowLibraryFilePath);
            }
            catch { }
                     
            try
            {
                // The theme is fixed to "AWTheme" and is not read from the file.
                _SelectedTheme = "AWTheme";
            }
            catch (Exception ex)
            {
                String message = String.Format(
                 Utilities.IxmelorResource.LogFormat,
                 MethodBase.GetCurrentMethod().Name,
                 ex.ToString(),
                 ex.Source,
                 ex.StackTrace);
                m_Logger.Write(message, Category.Exception, Severity.Critical);
            }
            // The logging level is always set to 1 on load; SaveIntoConfigurationFile does not
            // store it.
            _MessageLoggingLevel = 1;
            _CentralQCHistoryFile = strQCHistoryPath;
            _OutputResultsPath = strDestPath;
            _LibraryFilePath = libraryPath;

            // Any checker thread from an earlier read is aborted first, so at most one checker
            // started by this object is still running. Background threads do not keep the process
            // alive.
            if (checkOutputThread != null)
            {
                checkOutputThread.Abort();
            }

            // The thread reads _OutputResultsPath when it runs, which is why that field is
            // assigned above before Start.
            checkOutputThread = new Thread(new ThreadStart(CheckOutputDirectory));
            checkOutputThread.IsBackground = true;
            checkOutputThread.Start();
                        
            // RemoveEmptyEntries drops blanks, so "C:\\In1;;C:\\In2;" gives two paths. This undoes
            // the trailing separator that ToOneString adds when saving.
            String[] arrPath = strSourcePath.Split(new string[] { ";" }, 
                StringSplitOptions.RemoveEmptyEntries);
            InputSamplePaths = new ObservableCollection<string>(arrPath);
        }

        
        /// <summary>
        /// Runs on the background thread. The check's outcome is not passed back to this object.
        /// </summary>
        private void CheckOutputDirectory()
        {
            ICheckDirector director = container.Resolve<CheckDirector>();
            director.Dir = _OutputResultsPath;
            director.DirectoryExist();
        }
        /// <summary>
        /// Assigns the values, then writes them out through the second GetConfigurationInstance
        /// call with true, returning true when that call yields an instance. The library path is
        /// stored only when LibraryPathIsConfigurable succeeds and reports it as allowed; the theme
        /// and logging level are not stored.
        /// </summary>
        public bool SaveIntoConfigurationFile()
        {
            IIxmelorTransmiss transmiss = container.Resolve<IIxmelorTransmiss>();
            string userSettingsFile = transmiss.AWUserSettingFullName;
            
            IConfigurationAccess access = ConfigurationAccess.GetConfigurationInstance(
                userSettingsFile, false);//false because we don't need to write configuration file.
            
            access.SetValue<string>(Utilities.IxmelorResource.ConfigQCHistoryPathKey,
                CentralQCHistoryFile);
            // ToOneString appends ';' after every item, so {"C:\\A","C:\\B"} is stored as
            // "C:\\A;C:\\B;".
            access.SetValue<string>(Utilities.IxmelorResource.ConfigWorkflowSourcePath,
                Utility.ToOneString
                (InputSamplePaths, ";"));
            access.SetValue<String>(Utilities.IxmelorResource.ConfigWorkflowDestinationPath,
                OutputResultsPath); 

            bool libAllowed;
            if (WorkflowFramework.UtilitiesHelper.LibraryPathIsConfigurable(transmiss.SystemConfigurationFullName, out
                libAllowed))
            {
                if (libAllowed)
                {
                    access.SetValue<String>(Utilities.IxmelorResource.WorkFlowLibraryFilePath,
                    LibraryFilePath);
                }
            }
            return (null != ConfigurationAccess.GetConfigurationInstance(
                userSettingsFile, true));
        }

        public bool UpdateAWSettingsConfigFile(ref List<string> keysWithErrors)
        {
            IIxmelorTransmiss transmiss = container.Resolve<IIxmelorTransmiss>();
            // The update file sits in the folder of AWConfigurationFullName and is named after the
            // user settings file up to its first '.', plus ".xml". For example,
            // "C:\\Cfg\\AW.config" and "D:\\U\\User.Settings.db" give "C:\\Cfg\\User.xml".
            string configUpdateFile = System.IO.Path.GetDirectoryName
                (transmiss.AWConfigurationFullName);

            configUpdateFile = Path.Combine(configUpdateFile, Path.GetFileName
                (transmiss.AWUserSettingFullName).Split('.')[0]);
            configUpdateFile += ".xml";
            
            // No update file means there is nothing to apply, which is reported as success.
            if (!System.IO.File.Exists(configUpdateFile))
                return true;

            SystemConfigUpdates updateObj = new SystemConfigUpdates(transmiss.AWUserSettingFullName, configUpdateFile);
            // Per-key problems go into keysWithErrors. A failure to load the update file throws
            // out of this method.
            updateObj.UpdateDatabase(ref keysWithErrors);

            // Reloads so that the properties reflect the applied changes; this also restarts the
            // output-folder check.
            ReadConfigurationFile();
            try
            {
                // The backup is named "<update file>.bak", for example "User.xml.bak". Any older
                // backup is deleted first because File.Copy does not overwrite. Deleting the
                // update file afterwards stops the next call from applying it again. Failures are
                // logged, and the method still returns true.
                string backupFile = Path.Combine(System.IO.Path.GetDirectoryName
                (transmiss.AWConfigurationFullName), Path.GetFileName(configUpdateFile) + ".bak");
                if (System.IO.File.Exists(backupFile))
                    System.IO.File.Delete(backupFile);

                System.IO.File.Copy(configUpdateFile, backupFile);
                System.IO.File.Delete(configUpdateFile);
            }
            catch
            {
                m_Logger.Write("Unable to delete AWSettings update file", Category.Error, Severity.High);
            }
            return true;
        }

        #region ICloneable Members

        /// <summary>
        /// The constructor reads the file and starts a checker thread. The initializer then
        /// overwrites everything with this object's values, and InputSamplePaths is copied into a
        /// new collection so that edits to the clone leave the original untouched.
        /// </summary>
        public object Clone()
        {
            SystemConfigurationInfo sysConfigInfo = new SystemConfigurationInfo(container)
            {
                CentralQCHistoryFile = this.CentralQCHistoryFile,
                InputSamplePaths = new ObservableCollection<string>(this.InputSamplePaths),
                MessageLoggingLevel = this.MessageLoggingLevel,
                OutputResultsPath = this.OutputResultsPath,
                SelectedTheme = this.SelectedTheme,
                LibraryFilePath = this.LibraryFilePath
            };

            return sysConfigInfo;
        }

        #endregion

        #region IComparable Members

        /// <summary>
        /// Compares the QC history file, logging level, output path, theme and library path in that
        /// order, then the input paths, returning the first non-zero result. String fields use
        /// String.CompareTo, which is case-aware, and this object's string fields must be non-null.
        /// </summary>
        public int CompareTo(ISystemConfigurationInfo other)
        {
            
            //note CompareTo != 0 not - CompareTo
            if (this.CentralQCHistoryFile.CompareTo
                (other.CentralQCHistoryFile) != 0)
                return this.CentralQCHistoryFile.CompareTo
                    (other.CentralQCHistoryFile);


            if (this.MessageLoggingLevel.CompareTo(other.MessageLoggingLevel) != 0)
                return this.MessageLoggingLevel.CompareTo(other.MessageLoggingLevel);

            if (this.OutputResultsPath.CompareTo(other.OutputResultsPath) != 0)
                return this.OutputResultsPath.CompareTo(other.OutputResultsPath);

            if (this.SelectedTheme.CompareTo(other.SelectedTheme) != 0)
                return this.SelectedTheme.CompareTo(other.SelectedTheme);

            if (this.LibraryFilePath.CompareTo(other.LibraryFilePath) != 0)
                return this.LibraryFilePath.CompareTo(other.LibraryFilePath);

          
            // If either collection is null the result is 1, so two objects that both lack paths
            // still compare as different.
            if (this.InputSamplePaths == null || other.InputSamplePaths == null)
                return 1;

            if (this.InputSamplePaths.Count.CompareTo(other.InputSamplePaths.Count) != 0)
                return this.InputSamplePaths.Count.CompareTo(other.InputSamplePaths.Count);

            // Sorts copies so the original collections keep their order, then compares entries
            // pairwise in lowercase. For example, {"B","a"} and {"A","b"} both sort to an a-then-b
            // order and compare equal.
            List<string> thisInputSamplePaths = new List<string>(this.InputSamplePaths);
            thisInputSamplePaths.Sort();
            List<string> otherInputSamplePaths = new List<string>(other.InputSamplePaths);
            otherInputSamplePaths.Sort();

            for (int p = 0; p < thisInputSamplePaths.Count; p++)
            {
                if (thisInputSamplePaths[p].ToLower().CompareTo(otherInputSamplePaths[p].ToLower()) != 0)
                    return thisInputSamplePaths[p].ToLower().
                        CompareTo(otherInputSamplePaths[p].ToLower());
            }

            return 0;//the same
        }

        #endregion

        /// <summary>
        /// Checks in two phases. When the library path is not user-configurable, the stored path
        /// must be set and is created with user read/write access if missing; any failure in this
        /// phase sets fatalError. The second phase requires the path to be non-blank, free of
        /// single quotes and wide characters, existing, listable, and granted read/write rights for
        /// the user. Failures there return false with fatalError left false.
        /// </summary>
        public bool VerifyLibraryPath( out string errorMessage, out bool fatalError)
        {
            fatalError = false;
            errorMessage = null;
            bool libraryIsConfigurable = false;
            IIxmelorTransmiss transmiss = container.Resolve<IIxmelorTransmiss>();

            if (!WorkflowFramework.UtilitiesHelper.LibraryPathIsConfigurable(transmiss.SystemConfigurationFullName, out
                libraryIsConfigurable))
            {
                errorMessage = "A problem was detected with determining the library path.  Please call Zensaro Support.";
            }


            else if (!libraryIsConfigurable)
            {
                if (string.IsNullOrEmpty(LibraryFilePath))
                {
                    errorMessage = "A problem was detected with determining the library path from the established setting.  Please call Zensaro Support.";
                }
                else if (!System.IO.Directory.Exists(LibraryFilePath))
                {
                    try
                    {
                        System.IO.Directory.CreateDirectory(LibraryFilePath);
                        WorkflowFramework.UtilitiesHelper.AddUserDirectoryReadWriteAccess(LibraryFilePath);
                    }
                    catch
                    {
                        errorMessage = string.Format("The  required library path \"{0}\" could not be created. Please contact Zensaro Support.", LibraryFilePath);
                        fatalError = true;
                        return false;
                    }
                }
 
            }

            // An error from the first phase, meaning configurability could not be determined or
            // the fixed path is empty, is treated as fatal.
            if (!string.IsNullOrEmpty(errorMessage))
            {
                fatalError = true;
                return false;

            }

            // Cleared before the second phase, whose result depends only on whether one of the
            // checks below sets a message.
            errorMessage = null;
            if (string.IsNullOrWhiteSpace(LibraryFilePath))
            {
                errorMessage = "Please specify the library path.";
            }

            else if (UtilityHelper.StringHasSingleQuotes(LibraryFilePath))
            {
                errorMessage = string.Format("The current library path \"{0}\" contains single quote. Please select a different library path.", LibraryFilePath);
            }
            else if (UtilityHelper.StringHasWideCharacters(LibraryFilePath))
            {
                errorMessage = string.Format("The current library path \"{0}\" contains wide characters. Please select a different library path.", LibraryFilePath);
            }

            else if (!System.IO.Directory.Exists(LibraryFilePath))
            {
                errorMessage = string.Format("The current library path \"{0}\" cannot be found. Please select a different library path.", LibraryFilePath);
            }

            else if (!CheckReadAccess(LibraryFilePath) || !WorkflowFramework.UtilitiesHelper.AddUserDirectoryReadWriteOnlyAccess(LibraryFilePath))
            {
                // Reached when listing files fails, or when listing works but granting user
                // read/write rights reports false. The rights call runs only after a successful
                // listing.
                errorMessage = string.Format("The current user account does not have the required rights to access the current library path \"{0}\". Please select a different library path.", LibraryFilePath);
            }



            return errorMessage == null;
        }

        /// <summary>
        /// Read access is probed by listing the folder's files. Any exception, whether the folder
        /// is missing, access is denied or the path is invalid, gives false.
        /// </summary>
        private static bool CheckReadAccess(string folderPath)
        {
            try
            {
                System.IO.Directory.GetFiles(folderPath);
                return true;
            }
            catch
            {
                return false;
            }
        }

        #endregion
    }

    /// <summary>
    /// Static helpers. ToOneString is an extension method on ObservableCollection&lt;string&gt;,
    /// and GetParameterConfigPath supplies the file that SystemConfigReader loads and saves.
    /// </summary>
    public static class Utility
    {
        /// <summary>
        /// Return a string from the list
        /// </summary>
        /// <param name="source">return a string</param>
        /// <param name="seperator">The seperator for between strings</param>
        /// <returns></returns>
        public static string ToOneString(this ObservableCollection<string> source,
            string seperator)
        {
            // Every item is followed by the separator, including the last: {"A","B"} with ";"
            // gives "A;B;", and an empty collection gives "".
            string strFinalResult = string.Empty;
            foreach (string strItem in source)
            {
                strFinalResult = String.Format("{0}{1}{2}", strFinalResult, strItem, seperator);
            }
            return strFinalResult;
        }

        /// <summary>
        /// Get parameter config path
        /// </summary>
        /// <returns></returns>
        public static String GetParameterConfigPath()
        {
            // A relative name, resolved against the process's current working directory each time
            // the file is loaded or saved.
            return "ParameterConfig.xml";
        }
        
        

    }
}
