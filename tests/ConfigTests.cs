/*
 * Checks how Config reads name=value lines from a file. Each test writes text into a fresh temp
 * folder, reads it through a new Config and asserts what GetSetting returns, including the
 * fallback for absent names and the exception for a missing file. SetUp and TearDown give every
 * test its own folder and delete it, with its contents, afterwards.
 */
using System.IO;
using NUnit.Framework;
using SABnzbdMonitor.Properties;

namespace SABnzbdMonitor.Tests
{
    [TestFixture]
    public class ConfigTests
    {
        string _folder;

        [SetUp]
        public void SetUp()
        {
            _folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(_folder);
        }

        [TearDown]
        public void TearDown()
        {
            Directory.Delete(_folder, true);
        }

        Config ReadConfig(string text)
        {
            string configFile = Path.Combine(_folder, "sabnzbdmonitor.cfg");
            File.WriteAllText(configFile, text);
            Config config = new Config();
            config.ReadConfig(configFile);
            return config;
        }

        [Test]
        public void ReadsNameValueLinesIgnoringCaseAndSkippingOthers()
        {
            // The input mixes a comment line, leading spaces, spaces around "=" and one name given
            // twice in different case; the asserts expect names matched without regard to case,
            // the later value (250) to win and the comment line not to become a setting.
            Config config = ReadConfig("# a note\n  SABnzbdAddress = http://localhost:9090/\npollinterval=5000\nPollInterval=250\n");

            Assert.AreEqual("http://localhost:9090/", config.GetSetting("sabnzbdaddress"));
            Assert.AreEqual("250", config.GetSetting("POLLINTERVAL", "5000"));
            // An unset name gives "" when no fallback is passed, and the fallback when one is.
            Assert.AreEqual("", config.GetSetting("# a note"));
            Assert.AreEqual("fallback", config.GetSetting("ToolTipIdle", "fallback"));
        }

        [Test]
        public void MissingFileThrowsWithItsPath()
        {
            string configFile = Path.Combine(_folder, "missing.cfg");

            // The message is expected to be exactly the path that was asked for.
            ConfigNotFoundException exception = Assert.Throws<ConfigNotFoundException>(delegate { new Config().ReadConfig(configFile); });
            Assert.AreEqual(configFile, exception.Message);
        }

        [Test]
        public void DefaultConfigWrittenOnFirstStartAsksForTheApiKey()
        {
            // TrayTests expects the file written on first start to equal this resource, so reading
            // it back checks the settings a new user begins with.
            Config config = ReadConfig(Resources.DEFAULT_CONFIG);

            Assert.AreEqual("", config.GetSetting("SABnzbdAPIKey"));
            Assert.AreEqual("5000", config.GetSetting("pollinterval"));
            Assert.AreEqual("http://localhost:8080/", config.GetSetting("SABnzbdAddress"));
            Assert.AreEqual("SABnzbd is not running", config.GetSetting("ToolTipNotRunning"));
            Assert.AreEqual("", config.GetSetting("default_config;"));
        }
    }
}
