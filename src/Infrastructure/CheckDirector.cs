using Zensaro.AnalysisApplication.Infrastructure.Interfaces;

namespace Zensaro.AnalysisApplication.Infrastructure
{
    /// <summary>
    /// Checks whether the folder in Dir exists.
    /// </summary>
    public class CheckDirector : ICheckDirector
    {
        public string Dir { get; set; }

        public bool DirectoryExist()
        {
            return System.IO.Directory.Exists(Dir);
        }
    }
}
