namespace Zensaro.AnalysisApplication.SystemConfigurationInfo.Utilities
{
    /// <summary>
    /// Names of the settings keys, the logger's registration name and the log message format.
    /// </summary>
    public static class IxmelorResource
    {
        public const string TextLoggerKey = "TextLogger";

        /// <summary>
        /// {0} method, {1} message, {2} source, {3} stack trace.
        /// </summary>
        public const string LogFormat = "Method: {0}; Message: {1}; Source: {2}; Stack trace: {3}";

        public const string ConfigProxyEnable = "ProxyEnable";
        public const string ConfigProxyAddress = "ProxyAddress";
        public const string ConfigProxyPort = "ProxyPort";
        public const string ConfigProxyUser = "ProxyUser";
        public const string ConfigProxyPassword = "ProxyPassword";
        public const string ConfigWorkflowSourcePath = "WorkflowSourcePath";
        public const string ConfigWorkflowDestinationPath = "WorkflowDestinationPath";
        public const string ConfigQCHistoryPathKey = "QCHistoryPath";
        public const string WorkFlowLibraryFilePath = "WorkFlowLibraryFilePath";
    }
}
