/*
 * Tests the static FilesRepository, which keeps per-dialog folder history in ParameterConfig.xml
 * in the current folder. Each test creates a new TestFolder, which makes a fresh temporary folder
 * current, so the tests share no history. Each dialog is an element named after it, with
 * DefaultPath and CurrentPath attributes. The tests check reading, writing, the fallback to the
 * default, the creation of missing folders and the splitting of the input list.
 */
using System;
using System.IO;
using System.Xml.Linq;
using Xunit;
using Zensaro.AnalysisApplication.SystemConfigurationInfo;

namespace SystemConfigurationTests
{
    /// <summary>
    /// ParameterConfig.xml is read from the current folder, which TestFolder sets.
    /// </summary>
    public class FilesRepositoryTests
    {
        /// <summary>
        /// entries is placed inside the root unchecked, so a test can write a malformed file on
        /// purpose.
        /// </summary>
        private static TestFolder WithParameterConfig(string entries)
        {
            // The settings text is empty because only the current folder and its
            // ParameterConfig.xml matter here.
            TestFolder folder = new TestFolder("");
            File.WriteAllText(folder.PathOf("ParameterConfig.xml"),
                String.Format("<ParameterConfig>{0}</ParameterConfig>", entries));
            return folder;
        }

        [Fact]
        public void RemembersTheCurrentFolder()
        {
            TestFolder folder = new TestFolder("");
            Assert.False(File.Exists(folder.PathOf("ParameterConfig.xml")));

            // Saving with no ParameterConfig.xml is expected to create the file, not to fail.
            FilesRepository.SaveCurrentPath(DialogHistroyPath.OutputResultsPath, "Chosen");

            SystemConfigReader reader = new SystemConfigReader();
            Assert.Equal("Chosen", reader.ReadHistoryPath(DialogHistroyPath.OutputResultsPath, "CurrentPath"));
            Assert.Equal("Chosen", reader.ReadParameter(DialogHistroyPath.OutputResultsPath, "CurrentPath"));
            // A dialog with no element reads as "", not null.
            Assert.Equal("", reader.ReadHistoryPath(DialogHistroyPath.InputSamplePath, "CurrentPath"));

            // Writing DefaultPath must leave the CurrentPath attribute of the same element
            // untouched.
            reader.WriteHistoryPath(DialogHistroyPath.OutputResultsPath, "DefaultPath", "Default");
            Assert.Equal("Chosen", reader.ReadHistoryPath(DialogHistroyPath.OutputResultsPath, "CurrentPath"));
            Assert.Equal("Default", reader.ReadHistoryPath(DialogHistroyPath.OutputResultsPath, "DefaultPath"));
        }

        [Fact]
        public void ACorruptParameterConfigIsReplacedOnTheNextWrite()
        {
            // "<broken" inside the root makes the whole file malformed XML; the next save is
            // expected to start over with a new document.
            TestFolder folder = WithParameterConfig("<broken");

            FilesRepository.SaveCurrentPath(DialogHistroyPath.InputSamplePath, "Chosen");

            XElement root = XDocument.Load(folder.PathOf("ParameterConfig.xml")).Root;
            Assert.Equal("Chosen", (string)root.Element("InputSamplePath").Attribute("CurrentPath"));
        }

        [Fact]
        public void ResolvesEachDialogFolder()
        {
            TestFolder folder = WithParameterConfig(
                "<OutputResultsPath DefaultPath=\"Out\" CurrentPath=\"Current\" />" +
                "<SampleOutputFileFolder DefaultPath=\"Samples\" />" +
                "<CalibrationOutputFileFolder DefaultPath=\"Calibration\" />" +
                "<CentralQCHistoryFilePath DefaultPath=\"QC\" />");
            // CurrentPath is used only while its folder exists, so it is created here first.
            Directory.CreateDirectory(folder.PathOf("Current"));

            Assert.Equal("Current", FilesRepository.GetOutputFilePath());
            Assert.Equal("Samples", FilesRepository.GetSampleOutputFileFolder());
            Assert.Equal("Calibration", FilesRepository.GetCalibrationOutputFileFolder());
            Assert.Equal("QC", FilesRepository.GetCentralQCHistoryFilePath());
            // Resolving a folder is expected to create the folder it returns when it is missing.
            Assert.True(Directory.Exists(folder.PathOf("QC")));

            // A current folder that no longer exists falls back to the default, which is created.
            Directory.Delete(folder.PathOf("Current"));
            Assert.Equal("Out", FilesRepository.GetOutputFilePath());
            Assert.True(Directory.Exists(folder.PathOf("Out")));

            // A dialog with neither path stored gives "" instead of throwing.
            WithParameterConfig("");
            Assert.Equal("", FilesRepository.GetCalibrationOutputFileFolder());
        }

        [Fact]
        public void ListsTheInputFoldersLeavingOutThoseThatCantBeMade()
        {
            // The list is split on ';'. "NotAFolder" is written as a file, so "NotAFolder/B" can't
            // be created; it is expected to be dropped, leaving {"A", "C"}, and to be logged under
            // the method's name.
            TestFolder folder = WithParameterConfig("<InputSamplePath CurrentPath=\"A;NotAFolder/B;C\" />");
            File.WriteAllText(folder.PathOf("NotAFolder"), "");

            string logged = TestFolder.LoggedDuring(() =>
                Assert.Equal(new[] { "A", "C" }, FilesRepository.GetInputSamplePathList()));

            Assert.True(Directory.Exists(folder.PathOf("A")));
            Assert.Contains("GetInputSamplePathList", logged);
            // The first entry of the same filtered list is expected here, so "A".
            Assert.Equal("A", FilesRepository.GetFirstInputSamplePathList());
        }

        [Fact]
        public void ReadsTheSelectedTheme()
        {
            TestFolder folder = WithParameterConfig("<SelectedTheme DefaultPath=\"AWTheme\" />");
            Assert.Equal("AWTheme", FilesRepository.GetSelectedTheme());

            // A saved CurrentPath for the theme overrides its DefaultPath, so "Dark" is read back.
            FilesRepository.SaveCurrentPath(DialogHistroyPath.SelectedTheme, "Dark");
            Assert.Equal("Dark", FilesRepository.GetSelectedTheme());
        }
    }
}
