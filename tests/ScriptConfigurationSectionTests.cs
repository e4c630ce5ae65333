/*
 * Checks that the script configuration section returns its providers' scripts in the order they
 * are configured.
 */
using System.Configuration;
using System.Linq;
using Xunit;

namespace OBUpdater
{
    public class ScriptConfigurationSectionTests
    {
        [Fact]
        public void SectionListsItsScriptsInOrder()
        {
            ScriptConfigurationSection section = (ScriptConfigurationSection)ConfigurationManager.GetSection(ScriptConfigurationSection.SectionName);

            // Assert.Equal compares element by element, so any reordering fails.
            Assert.Equal(new[] { "first.sql", "second.sql" }, section.ScriptProviders.Cast<ScriptProviderBase>().Select(p => p.Script));
        }
    }
}
