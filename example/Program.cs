/*
 * Wires the settings classes to three settings files in the current folder and prints what they
 * hold, as a console demonstration. The logger goes into the shared DIContainer, while the file
 * names go into a separate local container that is handed to each settings object.
 * SystemConfigurationInfo first applies any pending updates to the user settings, then loads them
 * and checks the library path. ProxyInfo reads the proxy keys from the same files. Last, the
 * static FilesRepository getters print the dialog folders, which are kept in ParameterConfig.xml
 * in the current folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Unity;
using Zensaro.AnalysisApplication.Infrastructure;
using Zensaro.AnalysisApplication.SystemConfigurationInfo;
using Zensaro.AnalysisApplication.SystemConfigurationInfo.Utilities;
using Zensaro.Core.Common;
using Zensaro.WorkflowFramework;

namespace Example
{
    /// <summary>
    /// Does the application's start-up part for the settings library, then runs its jobs on the
    /// settings files of the current folder.
    /// </summary>
    public class Program
    {
        public static void Main()
        {
            // The logger is registered under IxmelorResource.TextLoggerKey before any settings
            // object exists, as TestFolder does too, because the classes write their caught errors
            // to it.
            DIContainer.Container.RegisterInstance<ILogger>(IxmelorResource.TextLoggerKey,
                new TextLogger(Path.GetFullPath("Example.log")));
            IUnityContainer container = new UnityContainer();
            // Path.GetFullPath resolves each name against the current folder, so the program must
            // run where its settings files lie.
            container.RegisterInstance<IIxmelorTransmiss>(new IxmelorTransmiss(
                Path.GetFullPath("AWSettings.cfg"), Path.GetFullPath("Example.exe.config"),
                Path.GetFullPath("SystemConfiguration.cfg")));

            SystemConfigurationInfo info = new SystemConfigurationInfo(container);
            List<string> keysWithErrors = new List<string>();
            // The updates are applied before loading, so the values printed below already include
            // them. Keys that failed are added to keysWithErrors as messages; an empty list prints
            // as nothing.
            info.UpdateAWSettingsConfigFile(ref keysWithErrors);
            Console.WriteLine("Update errors: {0}", String.Join(" | ", keysWithErrors));

            info.LoadInfoFromConfigurationFile();
            Console.WriteLine("Input folders: {0}", String.Join(", ", info.InputSamplePaths));
            Console.WriteLine("Output folder: {0}", info.OutputResultsPath);
            Console.WriteLine("QC history: {0}", info.CentralQCHistoryFile);
            Console.WriteLine("Library path: {0}", info.LibraryFilePath);
            Console.WriteLine("Theme: {0}", info.SelectedTheme);

            string message;
            bool fatal;
            // When fatal is true, a setting itself is broken or unreadable. When it is false and
            // verified is false, the path the user chose is not acceptable.
            bool verified = info.VerifyLibraryPath(out message, out fatal);
            Console.WriteLine("Library path verified: {0}, fatal: {1}, message: {2}", verified, fatal, message);

            ProxyInfo proxy = new ProxyInfo(container);
            proxy.LoadProxy();
            Console.WriteLine("Proxy: enabled {0}, address {1}, port {2}, user {3}",
                proxy.ProxyEnable, proxy.ProxyAddress, proxy.ProxyPort, proxy.ProxyUser);

            // These static calls read ParameterConfig.xml from the current folder, not from the
            // container.
            Console.WriteLine("Output files: {0}", FilesRepository.GetOutputFilePath());
            Console.WriteLine("Sample output files: {0}", FilesRepository.GetSampleOutputFileFolder());
            Console.WriteLine("Calibration files: {0}", FilesRepository.GetCalibrationOutputFileFolder());
            Console.WriteLine("QC history files: {0}", FilesRepository.GetCentralQCHistoryFilePath());
            Console.WriteLine("Input sample folders: {0}", String.Join(", ", FilesRepository.GetInputSamplePathList()));
            Console.WriteLine("Selected theme: {0}", FilesRepository.GetSelectedTheme());
        }
    }
}
