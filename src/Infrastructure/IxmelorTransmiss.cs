/*
 * Carries the full names of the user settings file, the application config and the system
 * configuration file, so the settings classes can resolve them from a container instead of knowing
 * them.
 */
namespace Zensaro.AnalysisApplication.Infrastructure
{
    /// <summary>
    /// Holds the settings file names; the program registers one in its container.
    /// </summary>
    public class IxmelorTransmiss : IIxmelorTransmiss
    {
        private string _AWUserSettingFullName;
        private string _AWConfigurationFullName;
        private string _SystemConfigurationFullName;

        /// <summary>
        /// The names are stored exactly as given, with no check for null, relative paths or whether
        /// the files exist.
        /// </summary>
        public IxmelorTransmiss(string awUserSettingFullName, string awConfigurationFullName,
            string systemConfigurationFullName)
        {
            _AWUserSettingFullName = awUserSettingFullName;
            _AWConfigurationFullName = awConfigurationFullName;
            _SystemConfigurationFullName = systemConfigurationFullName;
        }

        public string AWUserSettingFullName
        {
            get { return _AWUserSettingFullName; }
        }

        public string AWConfigurationFullName
        {
            get { return _AWConfigurationFullName; }
        }

        public string SystemConfigurationFullName
        {
            get { return _SystemConfigurationFullName; }
        }
    }
}
