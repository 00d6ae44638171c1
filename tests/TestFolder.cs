using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Unity;
using Xunit;
using Zensaro.AnalysisApplication.Infrastructure;
using Zensaro.AnalysisApplication.SystemConfigurationInfo.Utilities;
using Zensaro.Core.Common;
using Zensaro.WorkflowFramework;

// The library keeps static state (the DI container, one settings instance per file, the current
// folder for ParameterConfig.xml), so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SystemConfigurationTests
{
    /// <summary>
    /// Wires the library as the example does, on settings files in a new temporary folder whose
    /// name has a '.', which is also the current folder.
    /// </summary>
    public class TestFolder
    {
        private static readonly string logFile = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".log");

        static TestFolder()
        {
            DIContainer.Container.RegisterInstance<ILogger>(IxmelorResource.TextLoggerKey, new TextLogger(logFile));
        }

        public readonly string Dir;
        public readonly IUnityContainer Container = new UnityContainer();

        public TestFolder(string settings, bool libraryConfigurable = true)
        {
            Dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Dir);
            Environment.CurrentDirectory = Dir;
            File.WriteAllText(PathOf("AWSettings.cfg"), String.Format("<Configuration>{0}</Configuration>", settings));
            File.WriteAllText(PathOf("SystemConfiguration.cfg"), String.Format(
                "<Configuration><Parameter key=\"LibraryPathIsConfigurable\" value=\"{0}\" /></Configuration>",
                libraryConfigurable));
            Container.RegisterInstance<IIxmelorTransmiss>(new IxmelorTransmiss(
                PathOf("AWSettings.cfg"), PathOf("App.config"), PathOf("SystemConfiguration.cfg")));
        }

        public string PathOf(string name)
        {
            return Path.Combine(Dir, name);
        }

        /// <summary>
        /// The value of a key as the user settings file holds it on disk.
        /// </summary>
        public string StoredValue(string key)
        {
            return XDocument.Load(PathOf("AWSettings.cfg")).Root.Elements("Parameter")
                .Where(p => (string)p.Attribute("key") == key)
                .Select(p => (string)p.Attribute("value")).SingleOrDefault();
        }

        /// <summary>
        /// What the program's logger wrote while the action ran.
        /// </summary>
        public static string LoggedDuring(Action action)
        {
            long before = File.Exists(logFile) ? new FileInfo(logFile).Length : 0;
            action();
            return File.Exists(logFile) ? File.ReadAllText(logFile).Substring((int)before) : "";
        }
    }
}
