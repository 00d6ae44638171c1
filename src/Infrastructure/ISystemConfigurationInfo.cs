/*
 * The paths and theme the application keeps in its settings, with calls to load, save and update
 * them and to check the library path.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Zensaro.AnalysisApplication.Infrastructure
{
    public interface ISystemConfigurationInfo
    {
        int MessageLoggingLevel { get; set; }
        ObservableCollection<string> InputSamplePaths { get; set; }
        string OutputResultsPath { get; set; }
        string SelectedTheme { get; set; }
        string CentralQCHistoryFile { get; set; }
        string LibraryFilePath { get; set; }

        ISystemConfigurationInfo LoadInfoFromConfigurationFile();
        bool SaveIntoConfigurationFile();
        /// <summary>
        /// Messages for the keys that failed are appended to the caller's list, and the other keys
        /// are still applied.
        /// </summary>
        bool UpdateAWSettingsConfigFile(ref List<string> keysWithErrors);
        /// <summary>
        /// errorMessage explains a rejection, and fatalError separates a broken setting from an
        /// unacceptable path the user chose.
        /// </summary>
        bool VerifyLibraryPath(out string errorMessage, out bool fatalError);
    }
}
