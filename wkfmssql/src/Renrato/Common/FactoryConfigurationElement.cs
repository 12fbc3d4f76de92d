/*
 * Defines one configuration element describing a data provider factory: its name, the factory type
 * string, a database type and whether it is the default. Values live in the ConfigurationElement
 * property bag under the lowercase attribute names given in the attributes.
 */
using System.Configuration;

namespace Renrato.Common
{
    class FactoryConfigurationElement : ConfigurationElement
    {
        /// <summary>
        /// The configuration system needs a parameterless constructor to create the element before
        /// filling it from XML.
        /// </summary>
        public FactoryConfigurationElement()
        {
        }

        public FactoryConfigurationElement(string factoryName)
        {
            this.Name = factoryName;
        }

        public FactoryConfigurationElement(
            string factoryName,
            string factoryType,
            AdoFactoryManager.DatabaseType databasetype,
            bool isDefault)
        {
            this.Name = factoryName;
            this.FactoryType = factoryType;
            this.IsDefault = isDefault;
            this.DatabaseType = databasetype;
        }

        /// <summary>
        /// IsKey marks name as the element's identity, and IsRequired makes a missing name
        /// attribute a configuration error.
        /// </summary>
        [ConfigurationProperty("name", IsRequired = true, IsKey = true)]
        public string Name
        {
            get
            {
                return (string)this["name"];
            }
            set
            {
                this["name"] = value;
            }
        }

        [ConfigurationProperty("factorytype", IsRequired = true)]
        public string FactoryType
        {
            get
            {
                return (string)this["factorytype"];
            }
            set
            {
                this["factorytype"] = value;
            }
        }

        /// <summary>
        /// The attribute text is converted to the AdoFactoryManager.DatabaseType enum when the
        /// configuration is read.
        /// </summary>
        [ConfigurationProperty("databasetype", IsRequired = true)]
        public AdoFactoryManager.DatabaseType DatabaseType
        {
            get
            {
                return (AdoFactoryManager.DatabaseType)this["databasetype"];
            }
            set
            {
                this["databasetype"] = value;
            }
        }

        /// <summary>
        /// The DefaultValue false is what the getter returns before the property is set.
        /// </summary>
        [ConfigurationProperty("isdefault", IsRequired = true, DefaultValue = false)]
        public bool IsDefault
        {
            get
            {
                return (bool)this["isdefault"];
            }
            set
            {
                this["isdefault"] = value;
            }
        }
    }
}
