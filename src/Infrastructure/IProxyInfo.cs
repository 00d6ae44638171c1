/*
 * The proxy settings, with LoadProxy reading them from the settings files and SaveProxy writing
 * them back.
 */
namespace Zensaro.AnalysisApplication.Infrastructure
{
    public interface IProxyInfo
    {
        bool ProxyEnable { get; set; }
        string ProxyAddress { get; set; }
        string ProxyPort { get; set; }
        string ProxyUser { get; set; }
        string ProxyPassword { get; set; }

        IProxyInfo LoadProxy();
        bool SaveProxy();
    }
}
