/*
 * The contract for a folder check: set Dir, then ask whether that folder exists.
 */
namespace Zensaro.AnalysisApplication.Infrastructure.Interfaces
{
    public interface ICheckDirector
    {
        string Dir { get; set; }
        bool DirectoryExist();
    }
}
