/*
 * Prints the script of each provider in the script configuration section, then stores a key and
 * value and a connection string through UserSettingsUtility and prints what each reads back.
 */
using System;
using System.Configuration;

namespace OBUpdater
{
    // Usage: Example.exe <key> <value> <connection string>
    static class Program
    {
        static void Main(string[] args)
        {
            ScriptConfigurationSection section = (ScriptConfigurationSection)ConfigurationManager.GetSection(ScriptConfigurationSection.SectionName);
            foreach (ScriptProviderBase provider in section.ScriptProviders)
                Console.WriteLine("Script: " + provider.Script);

            // All three arguments are needed; with fewer, an argument lookup here or below throws.
            UserSettingsUtility.Set(args[0], args[1]);
            Console.WriteLine(args[0] + ": " + UserSettingsUtility.Get(args[0], ""));

            UserSettingsUtility.SetConnectionString(args[2]);
            Console.WriteLine("ConnectionString: " + UserSettingsUtility.GetConnectionString());
        }
    }
}
