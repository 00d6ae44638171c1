/*
 * Tests SystemConfigurationInfo against a TestFolder whose user settings hold the four path keys.
 * The tests cover loading, saving with the library path depending on the system configuration,
 * applying an AWSettings.xml update file, the checks of VerifyLibraryPath, and Clone with
 * CompareTo. Each test builds its own folder and container, so no settings file is shared between
 * tests.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading;
using Unity;
using Xunit;
using Zensaro.AnalysisApplication.Infrastructure;
using Zensaro.AnalysisApplication.SystemConfigurationInfo;

namespace SystemConfigurationTests
{
    public class SystemConfigurationInfoTests
    {
        /// <summary>
        /// "In1;;In2;" has an empty part and a trailing separator. Both are expected to be dropped
        /// on load, giving {"In1", "In2"}.
        /// </summary>
        private const string Settings =
            "<Parameter key=\"WorkflowSourcePath\" value=\"In1;;In2;\" />" +
            "<Parameter key=\"WorkflowDestinationPath\" value=\"Out\" />" +
            "<Parameter key=\"QCHistoryPath\" value=\"QC\" />" +
            "<Parameter key=\"WorkFlowLibraryFilePath\" value=\"Lib\" />";

        [Fact]
        public void LoadsTheSettingsAndChecksTheOutputFolder()
        {
            TestFolder folder = new TestFolder(Settings);
            CheckDirector director = new CheckDirector();
            // When the container holds a CheckDirector, the loaded output folder is expected to
            // end up in its Dir.
            folder.Container.RegisterInstance(director);

            SystemConfigurationInfo info = new SystemConfigurationInfo(folder.Container);
            info.LoadInfoFromConfigurationFile();

            Assert.Equal(new[] { "In1", "In2" }, info.InputSamplePaths);
            Assert.Equal("Out", info.OutputResultsPath);
            Assert.Equal("QC", info.CentralQCHistoryFile);
            Assert.Equal("Lib", info.LibraryFilePath);
            // There is no ParameterConfig.xml in the folder, so the theme is expected to fall back
            // to "AWTheme".
            Assert.Equal("AWTheme", info.SelectedTheme);
            // Dir may be set after the load returns, so this polls up to 100 times at 50 ms, about
            // 5 s, before asserting.
            for (int wait = 0; wait < 100 && director.Dir == null; wait++)
                Thread.Sleep(50);
            Assert.Equal("Out", director.Dir);

            // A missing library key reads as an empty path.
            TestFolder noLibrary = new TestFolder(Settings.Replace("WorkFlowLibraryFilePath", "Other"));
            Assert.Equal("", new SystemConfigurationInfo(noLibrary.Container).LibraryFilePath);
        }

        [Fact]
        public void SavesTheLibraryPathOnlyWhenConfigurable()
        {
            foreach (bool configurable in new[] { true, false })
            {
                // The second argument writes LibraryPathIsConfigurable into
                // SystemConfiguration.cfg, and the loop runs the same save once with true and once
                // with false.
                TestFolder folder = new TestFolder(Settings, configurable);
                SystemConfigurationInfo info = new SystemConfigurationInfo(folder.Container);
                info.InputSamplePaths = new ObservableCollection<string> { "A", "B" };
                info.OutputResultsPath = "NewOut";
                info.CentralQCHistoryFile = "NewQC";
                info.LibraryFilePath = "NewLib";

                Assert.True(info.SaveIntoConfigurationFile());

                // The input folders are expected joined with a ';' after each entry, so {"A", "B"}
                // is stored as "A;B;".
                Assert.Equal("A;B;", folder.StoredValue("WorkflowSourcePath"));
                Assert.Equal("NewOut", folder.StoredValue("WorkflowDestinationPath"));
                Assert.Equal("NewQC", folder.StoredValue("QCHistoryPath"));
                // When the path is not configurable, the save is expected to keep the stored "Lib"
                // and ignore the new value.
                Assert.Equal(configurable ? "NewLib" : "Lib", folder.StoredValue("WorkFlowLibraryFilePath"));
            }
        }

        [Fact]
        public void AppliesTheUpdateFileBesideTheSettings()
        {
            TestFolder folder = new TestFolder(Settings);
            // The test relies on the folder name having a '.', which the 8.3 form from
            // Path.GetRandomFileName gives.
            Assert.Contains(".", Path.GetFileName(folder.Dir));
            // Each entry has a type: insert adds only an absent key, update changes only a present
            // key, and an entry with no type is expected to be ignored.
            File.WriteAllText(folder.PathOf("AWSettings.xml"), "<Updates>" +
                "<Parameter key=\"NewKey\" value=\"New\" type=\"insert\" />" +
                "<Parameter key=\"QCHistoryPath\" value=\"X\" type=\"insert\" />" +
                "<Parameter key=\"WorkflowDestinationPath\" value=\"Updated\" type=\"update\" />" +
                "<Parameter key=\"Missing\" value=\"X\" type=\"update\" />" +
                "<Parameter key=\"Untyped\" value=\"X\" />" +
                "</Updates>");
            SystemConfigurationInfo info = new SystemConfigurationInfo(folder.Container);
            List<string> keysWithErrors = new List<string>();

            // The method is expected to return true even though two entries failed. It reports
            // them only through the list.
            Assert.True(info.UpdateAWSettingsConfigFile(ref keysWithErrors));

            // Inserting the existing QCHistoryPath and updating the absent Missing give these two
            // messages, in file order.
            Assert.Equal(new[] {
                "Parameter record found for the key QCHistoryPath",
                "The value of the parameter Missing could not be updated" }, keysWithErrors);
            // The updated value is expected in the object itself at once, with no reload.
            Assert.Equal("Updated", info.OutputResultsPath);
            Assert.Equal("New", folder.StoredValue("NewKey"));
            Assert.Equal("Updated", folder.StoredValue("WorkflowDestinationPath"));
            Assert.Equal("QC", folder.StoredValue("QCHistoryPath"));
            Assert.Null(folder.StoredValue("Untyped"));
            // Once applied, the update file is expected to be renamed to AWSettings.xml.bak, so it
            // is not applied twice.
            Assert.False(File.Exists(folder.PathOf("AWSettings.xml")));
            Assert.True(File.Exists(folder.PathOf("AWSettings.xml.bak")));
        }

        [Fact]
        public void VerifyLibraryPathReportsSettingProblemsAsFatal()
        {
            // false writes LibraryPathIsConfigurable as False, so the library path is not the
            // user's to choose.
            TestFolder folder = new TestFolder(Settings, false);
            SystemConfigurationInfo info = new SystemConfigurationInfo(folder.Container);
            string message;
            bool fatal;

            info.LibraryFilePath = "";
            // An empty library path counts as a broken setting, so fatal is expected to be true.
            Assert.False(info.VerifyLibraryPath(out message, out fatal));
            Assert.True(fatal);

            // Not configurable: the folder of the setting is created.
            info.LibraryFilePath = folder.PathOf("Library");
            Assert.True(info.VerifyLibraryPath(out message, out fatal));
            Assert.True(Directory.Exists(folder.PathOf("Library")));

            TestFolder unreadable = new TestFolder(Settings);
            // Without SystemConfiguration.cfg, UtilitiesHelper.LibraryPathIsConfigurable returns
            // false, so the check can't tell whether the path is configurable and is expected to
            // report this as fatal.
            File.Delete(unreadable.PathOf("SystemConfiguration.cfg"));
            info = new SystemConfigurationInfo(unreadable.Container);
            Assert.False(info.VerifyLibraryPath(out message, out fatal));
            Assert.True(fatal);
            Assert.Contains("determining the library path", message);
        }

        [Fact]
        public void VerifyLibraryPathReportsTheUsersChoice()
        {
            // The default libraryConfigurable is true, so each path below is the user's choice and
            // no failure is fatal.
            TestFolder folder = new TestFolder(Settings);
            SystemConfigurationInfo info = new SystemConfigurationInfo(folder.Container);
            string message;
            bool fatal;
            Directory.CreateDirectory(folder.PathOf("Library"));
            // Each pair is a path and a text the message must contain; null means the path is
            // expected to be accepted with a null message. The cases are whitespace only, a quote,
            // a character above 0xFF, a missing folder and the existing "Library".
            string[][] cases = {
                new[] { " ", "Please specify the library path." },
                new[] { "it's", "contains single quote" },
                new[] { "Bibliothek\u4e66", "contains wide characters" },
                new[] { folder.PathOf("Missing"), "cannot be found" },
                new[] { folder.PathOf("Library"), null } };

            foreach (string[] test in cases)
            {
                info.LibraryFilePath = test[0];
                Assert.Equal(test[1] == null, info.VerifyLibraryPath(out message, out fatal));
                Assert.False(fatal);
                if (test[1] == null)
                    Assert.Null(message);
                else
                    Assert.Contains(test[1], message);
            }
        }

        [Fact]
        public void CloneAndCompareToDetectEdits()
        {
            TestFolder folder = new TestFolder(Settings);
            SystemConfigurationInfo info = new SystemConfigurationInfo(folder.Container);
            // Clone is expected to give an object that compares equal to its source.
            SystemConfigurationInfo copy = (SystemConfigurationInfo)info.Clone();
            Assert.Equal(0, info.CompareTo(copy));

            // The stored inputs are "In1" and "In2", so CompareTo is expected to ignore both the
            // order and the case of the input folders.
            copy.InputSamplePaths = new ObservableCollection<string> { "in2", "IN1" };
            Assert.Equal(0, info.CompareTo(copy));

            // A third folder makes the lists differ in length, which must count as a change.
            copy.InputSamplePaths.Add("In3");
            Assert.NotEqual(0, info.CompareTo(copy));

            copy = (SystemConfigurationInfo)info.Clone();
            // A fresh clone is taken so that only the output path differs.
            copy.OutputResultsPath = "Elsewhere";
            Assert.NotEqual(0, info.CompareTo(copy));
        }
    }
}
