namespace Zensaro.AnalysisApplication.Infrastructure
{
    /// <summary>
    /// The full names of the application's settings files.
    /// </summary>
    public interface IIxmelorTransmiss
    {
        string AWUserSettingFullName { get; }
        string AWConfigurationFullName { get; }
        string SystemConfigurationFullName { get; }
    }
}
