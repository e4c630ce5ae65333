/*
 * Tests UserSettingsUtility against a settings file in a throwaway temporary folder, covering
 * plain values, XML-special characters, defaults and the encrypted connection string. Both tests
 * inspect the file by searching that one folder for UserSettings.xml.
 */
using System;
using System.IO;
using Xunit;

namespace OBUpdater
{
    public class UserSettingsUtilityTests
    {
        // Runs before UserSettingsUtility is first touched, so that its file lands in a fresh folder.
        static readonly string ConfigHome = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        static UserSettingsUtilityTests()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", ConfigHome);
        }

        static string SettingsFileText()
        {
            // Subfolders are searched and the first match is taken, so this throws if no file has
            // been written yet.
            return File.ReadAllText(Directory.GetFiles(ConfigHome, "UserSettings.xml", SearchOption.AllDirectories)[0]);
        }

        [Fact]
        public void SettingsAreStoredAndReadBack()
        {
            Assert.True(UserSettingsUtility.Set("Theme", "Dark"));
            Assert.Equal("Dark", UserSettingsUtility.Get("Theme", "Light"));
            // Passing true returns the element's markup instead of its text.
            Assert.Equal("<Theme>Dark</Theme>", UserSettingsUtility.Get("Theme", "Light", true));

            // Values containing & and < must come back unchanged, and overwriting a key must
            // replace its value.
            Assert.True(UserSettingsUtility.Set("Note", "Tom & Jerry <cartoon>"));
            Assert.Equal("Tom & Jerry <cartoon>", UserSettingsUtility.Get("Note", ""));
            Assert.True(UserSettingsUtility.Set("Note", "R&D <team>"));
            Assert.Equal("R&D <team>", UserSettingsUtility.Get("Note", ""));

            Assert.Equal("dflt", UserSettingsUtility.Get("Missing", "dflt"));
            // Reading a missing key is expected to also write its default into the file.
            Assert.Contains("<Missing>dflt</Missing>", SettingsFileText());
        }

        [Fact]
        public void ConnectionStringIsStoredEncrypted()
        {
            Assert.True(UserSettingsUtility.SetConnectionString("Server=db1;Initial Catalog=Bank"));
            Assert.DoesNotContain("Server=db1", SettingsFileText());
            Assert.Equal("Server=db1;Initial Catalog=Bank", UserSettingsUtility.GetConnectionString());

            // A value stored by a plain Set under this key is still returned as it is.
            UserSettingsUtility.Set("ConnectionString", "Data Source=db1");
            Assert.Equal("Data Source=db1", UserSettingsUtility.GetConnectionString());

            Assert.Throws<ArgumentNullException>(() => UserSettingsUtility.SetConnectionString(""));
        }
    }
}
