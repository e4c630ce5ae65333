/*
 * Reads a custom configuration section whose ScriptProviderCollection child holds a list of script
 * entries. The collection creates a ScriptProviderBase for each entry while the configuration
 * system parses the file, and keys each entry by its required script attribute.
 */
using System.Configuration;


namespace OBUpdater
{
    /// <summary>
    /// Configuration settings for script providers
    /// </summary>
    public class ScriptConfigurationSection : ConfigurationSection
    {
        public const string SectionName = "ScriptConfigurationSection";
        const string scriptProviders = "ScriptProviderCollection";

        [ConfigurationProperty(scriptProviders)]
        public ScriptProviderCollection ScriptProviders
        {
            get { return (ScriptProviderCollection)base[scriptProviders]; }
        }
    }

    /// <summary>
    /// Collection of script providers
    /// </summary>
    public class ScriptProviderCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new ScriptProviderBase();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            // Entries are told apart only by their Script text, which serves as the collection
            // key.
            return ((ScriptProviderBase)element).Script;
        }
    }

    /// <summary>
    /// Script provider configuration node.
    /// </summary>
    public class ScriptProviderBase : ConfigurationElement
    {
        /// <summary>
        /// CreateNewElement needs this parameterless constructor to make an empty element, which
        /// the configuration system then fills from the entry's attributes.
        /// </summary>
        public ScriptProviderBase() { }

        public ScriptProviderBase(string script)
        {
            Script = script;
        }

        const string _Script = "script";

        [ConfigurationProperty(_Script, IsRequired = true)]
        public string Script
        {
            get { return (string)base[_Script]; }
            set { base[_Script] = value; }
        }
    }
}
