/*
 * Holds one provider-factory entry that is read from or written to a .NET configuration file. The
 * entry has a key name, a factory type string, a database type and a default flag. Each property
 * reads and writes the base ConfigurationElement's value bag under its attribute name, so that
 * name must be the same in the getter, the setter and the attribute.
 */
using System.Configuration ;

namespace Renrato.Common
{
	/// <summary>
	/// Summary description for FactoryConfigurationElement.
	/// </summary>

	internal class FactoryConfigurationElement : ConfigurationElement
	{
		/// <summary>
		/// The configuration system creates elements through this parameterless constructor and
		/// then fills them from the file's attributes.
		/// </summary>
		public FactoryConfigurationElement()
		{
		}

		public FactoryConfigurationElement(string factoryName)
		{
			Name = factoryName;
		}

		public FactoryConfigurationElement(string factoryName, string factoryType, AdoFactoryManager.DatabaseType databasetype, bool isDefault)
		{
			Name = factoryName;
			FactoryType = factoryType;
			IsDefault = isDefault;
			DatabaseType = databasetype;
		}

        /// <summary>
        /// Name is the key, so two entries with the same name collide in a keyed collection.
        /// </summary>
        [ConfigurationProperty("name", IsRequired = true, IsKey = true)]
        public string Name       
		{
			get { return (string)base["name"] ;}
			set { base["name"] = value;}
		}
        [ConfigurationProperty("factorytype", IsRequired = true)]
        public string FactoryType
		{
			get { return (string)base["factorytype"] ;}
			set { base["factorytype"] = value;}
		}
        [ConfigurationProperty("databasetype", IsRequired = true)]
        public AdoFactoryManager.DatabaseType DatabaseType
		{
			get { return (AdoFactoryManager.DatabaseType)base["databasetype"] ;}
			set { base["databasetype"] = value;}
		}
        [ConfigurationProperty("isdefault", IsRequired = true, DefaultValue = false)]
        public bool IsDefault
		{
			get { return (bool)base["isdefault"] ;}
			set { base["isdefault"] = value;}
		}

	}
}
