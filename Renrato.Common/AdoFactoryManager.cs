using System;
using System.Configuration;
using System.Data.Common;
using System.Reflection;

namespace Renrato.Common
{
    /// <summary>
    /// Hands out the ADO.NET provider factory registered under a name ("MySQL", "SQLServer", "Access")
    /// in the program's .config section "adoFactories"; without that section the plain defaults below apply.
    /// </summary>
    public static class AdoFactoryManager
    {
        public enum DatabaseType { MySQL = 0, SQLServer = 1, Access = 2 }

        public const string SectionName = "adoFactories";
        const string SystemData = "System.Data, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089";

        static readonly FactoryConfigurationElement[] maDefaults =
        {
            new FactoryConfigurationElement("MySQL", "System.Data.Odbc.OdbcFactory, " + SystemData, DatabaseType.MySQL, true),
            new FactoryConfigurationElement("SQLServer", "System.Data.OleDb.OleDbFactory, " + SystemData, DatabaseType.SQLServer, false),
            new FactoryConfigurationElement("Access", "System.Data.OleDb.OleDbFactory, " + SystemData, DatabaseType.Access, false),
        };

        public static DbProviderFactory GetFactory(string psName)
        {
            FactoryConfigurationElement loEntry = Find(psName);
            if (loEntry == null)
                throw new ArgumentException("No ADO.NET factory is configured under the name " + psName, nameof(psName));
            Type loType = Type.GetType(loEntry.FactoryType, false);
            if (loType != null)
                return (DbProviderFactory)loType.GetField("Instance", BindingFlags.Public | BindingFlags.Static).GetValue(null);
            return DbProviderFactories.GetFactory(loEntry.FactoryType);
        }

        static FactoryConfigurationElement Find(string psName)
        {
            var loSection = ConfigurationManager.GetSection(SectionName) as FactoryConfigurationSection;
            if (loSection != null)
                foreach (FactoryConfigurationElement loEntry in loSection.Factories)
                    if (string.Equals(loEntry.Name, psName, StringComparison.OrdinalIgnoreCase) || (string.IsNullOrEmpty(psName) && loEntry.IsDefault))
                        return loEntry;
            foreach (FactoryConfigurationElement loEntry in maDefaults)
                if (string.Equals(loEntry.Name, psName, StringComparison.OrdinalIgnoreCase) || (string.IsNullOrEmpty(psName) && loEntry.IsDefault))
                    return loEntry;
            return null;
        }
    }

    /// <summary>The .config section that lists the factories: &lt;adoFactories&gt;&lt;factories&gt;&lt;add name= factorytype= databasetype= isdefault= /&gt;</summary>
    public class FactoryConfigurationSection : ConfigurationSection
    {
        [ConfigurationProperty("factories", IsDefaultCollection = false)]
        [ConfigurationCollection(typeof(FactoryConfigurationCollection))]
        public FactoryConfigurationCollection Factories => (FactoryConfigurationCollection)base["factories"];
    }

    public class FactoryConfigurationCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement() => new FactoryConfigurationElement();
        protected override object GetElementKey(ConfigurationElement element) => ((FactoryConfigurationElement)element).Name;
    }
}
