/*
 * Declares a six-member enum whose members take the implicit values zero through five.
 */
namespace Zensaro.AnalysisApplication.SystemConfigurationInfo
{
    public enum DialogHistroyPath
    {
        /// <summary>
        /// Inserting or reordering members shifts every later member's number.
        /// </summary>
        OutputResultsPath,
        InputSamplePath,        
        SampleOutputFileFolder,
        CalibrationOutputFileFolder,
        CentralQCHistoryFilePath,
        SelectedTheme        
    }
}
