/*
 * Tests ProxyInfo against a user settings file holding the five proxy keys. The tests check the
 * password decoding on load, the encoding on save, Clone with CompareTo, and the logging of an
 * unreadable file. Each TestFolder is a new random folder, so ConfigurationAccess, which keeps one
 * instance per full file name, loads a fresh file in each test.
 */
using System;
using System.IO;
using System.Text;
using Xunit;
using Zensaro.AnalysisApplication.SystemConfigurationInfo;
using Zensaro.WorkflowFramework;

namespace SystemConfigurationTests
{
    public class ProxyInfoTests
    {
        /// <summary>
        /// storedPassword is put into the XML unescaped; Base64 text and "" need no escaping.
        /// </summary>
        private static string Settings(string storedPassword)
        {
            return "<Parameter key=\"ProxyEnable\" value=\"True\" />" +
                "<Parameter key=\"ProxyAddress\" value=\"proxy.local\" />" +
                "<Parameter key=\"ProxyPort\" value=\"8080\" />" +
                "<Parameter key=\"ProxyUser\" value=\"user\" />" +
                String.Format("<Parameter key=\"ProxyPassword\" value=\"{0}\" />", storedPassword);
        }

        [Fact]
        public void LoadsTheProxyWithTheDecryptedPassword()
        {
            // The stored form is expected to be the Base64 of the UTF-8 bytes of the
            // Encryption.Encrypt output, which is itself Base64. LoadProxy must undo both layers
            // before Decrypt to get "secret".
            string stored = Convert.ToBase64String(Encoding.UTF8.GetBytes(Encryption.Encrypt("secret")));
            TestFolder folder = new TestFolder(Settings(stored));

            ProxyInfo proxy = new ProxyInfo(folder.Container);
            proxy.LoadProxy();

            Assert.True(proxy.ProxyEnable);
            Assert.Equal("proxy.local", proxy.ProxyAddress);
            Assert.Equal("8080", proxy.ProxyPort);
            Assert.Equal("user", proxy.ProxyUser);
            Assert.Equal("secret", proxy.ProxyPassword);
        }

        [Fact]
        public void SavesThePasswordEncrypted()
        {
            // The password starts empty, so anything stored after SaveProxy comes from the save.
            TestFolder folder = new TestFolder(Settings(""));
            ProxyInfo proxy = new ProxyInfo(folder.Container);
            proxy.ProxyEnable = false;
            proxy.ProxyPort = "3128";
            proxy.ProxyPassword = "secret";

            Assert.True(proxy.SaveProxy());

            // The flag is expected as lowercase "false", not as Convert.ToString's "False".
            Assert.Equal("false", folder.StoredValue("ProxyEnable"));
            Assert.Equal("3128", folder.StoredValue("ProxyPort"));
            string stored = folder.StoredValue("ProxyPassword");
            Assert.DoesNotContain("secret", stored);
            Assert.NotEqual("", stored);
            // A new ProxyInfo, with no LoadProxy call, is expected to read and decode the saved
            // password in its constructor.
            Assert.Equal("secret", new ProxyInfo(folder.Container).ProxyPassword);
        }

        [Fact]
        public void CloneAndCompareToDetectEdits()
        {
            TestFolder folder = new TestFolder(Settings(""));
            ProxyInfo proxy = new ProxyInfo(folder.Container);
            proxy.ProxyPassword = "";
            ProxyInfo copy = (ProxyInfo)proxy.Clone();
            // CompareTo returns 0 for equal settings, and a changed port is enough to make it
            // nonzero.
            Assert.Equal(0, proxy.CompareTo(copy));

            copy.ProxyPort = "9090";
            Assert.NotEqual(0, proxy.CompareTo(copy));
        }

        [Fact]
        public void AnUnreadableSettingsFileIsLogged()
        {
            TestFolder folder = new TestFolder(Settings(""));
            // Overwriting the settings file with text that isn't XML makes XDocument.Load throw.
            File.WriteAllText(folder.PathOf("AWSettings.cfg"), "not xml");

            // Only the constructor runs, and it is expected to catch the failure and log it under
            // "ReadConfigurationFile" instead of throwing.
            string logged = TestFolder.LoggedDuring(() => new ProxyInfo(folder.Container));

            Assert.Contains("ReadConfigurationFile", logged);
        }
    }
}
