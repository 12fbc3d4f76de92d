/*
 * Describes a storage location held in a database rather than a file system. Connection settings
 * live in a property bag. The location is loaded either from a data row or from a bare ID, and is
 * written back out as storagelocation XML. Setting Path also writes the dblocation property, so
 * the two stay the same. The same values are exposed both through IStorageLocation and as public
 * properties, but only the interface label and type setters trim their input.
 */
using System;
using System.Data;
using System.Xml.XPath;
using dmsHelper;

namespace renvevex
{
    public class CDBStorage : IStorageLocation, ISerializable
    {
        private CPropertyBag moProperties;
        private string msDeviceLabel = string.Empty;
        private string msDeviceType = string.Empty;
        private string msPath = string.Empty;
        private string msRelativePath = string.Empty;

        /// <summary>
        /// Every key is seeded, so it exists before any load. All start empty except dbversion,
        /// which starts as "1000", and only password is set with 1 as the third argument.
        /// </summary>
        public CDBStorage()
        {
            moProperties = new CPropertyBag();
            moProperties.SetValue("dbtype", "", 0);
            moProperties.SetValue("username", "", 0);
            moProperties.SetValue("password", "", 1);
            moProperties.SetValue("protocol", "", 0);
            moProperties.SetValue("port", "", 0);
            moProperties.SetValue("dblocation", "", 0);
            moProperties.SetValue("dbname", "", 0);
            moProperties.SetValue("authenticationmode", "", 0);
            moProperties.SetValue("dbversion", "1000", 0);
        }

        #region Serialization Methods
        /// <summary>
        /// A data row sets the type, the label, and the relative path from FileStorePath. The base
        /// path copies the relative path only when IsAssociated is false; otherwise it keeps its
        /// current value. The property bag is then loaded from PropertyBagXML. A CLoadIDArg uses
        /// its ID as both paths. Any other argument type changes nothing.
        /// </summary>
        void ISerializable.Deserialize(IArguments poArgument)
        {
            if (poArgument is CLoadFromDataset)
            {
                CLoadFromDataset oArgument = (CLoadFromDataset)poArgument;
                DataRow dr = oArgument.Fields;

                this.msDeviceType = Convert.ToString(dr["DeviceType"]);
                this.msDeviceLabel = Convert.ToString(dr["DeviceLabel"]);
                this.msRelativePath = Convert.ToString(dr["FileStorePath"]);

                if (!Convert.ToBoolean(dr["IsAssociated"]))
                {
                    msPath = msRelativePath;
                }

                ((IXMLSerializer)this.moProperties).Deserialize(Convert.ToString(dr["PropertyBagXML"]) ?? "");
            }
            else if (poArgument is CLoadIDArg)
            {
                CLoadIDArg loArg = (CLoadIDArg)poArgument;
                this.msRelativePath = loArg.ID;
                this.msPath = loArg.ID;
            }
        }

        /// <summary>
        /// Emits storagelocation with devicetype, devicelabel, basedir and the property bag XML.
        /// Basedir is taken from the full path, not the relative path. An empty bag serialization
        /// becomes a self-closed propertybag element. Values are XML-escaped before they are concatenated.
        /// </summary>
        string ISerializable.Serialize()
        {
            string sXML = string.Empty;

            sXML += "<storagelocation>";

            sXML += "<devicetype>" + System.Security.SecurityElement.Escape(msDeviceType) + "</devicetype>";
            sXML += "<devicelabel>" + System.Security.SecurityElement.Escape(msDeviceLabel) + "</devicelabel>";
            sXML += "<basedir>" + System.Security.SecurityElement.Escape(msPath) + "</basedir>";

            string sPropXML = ((IXMLSerializer)this.moProperties).Serialize();
            if (string.IsNullOrEmpty(sPropXML))
                sXML += "<propertybag />";
            else
            {
                sXML += "<propertybag>";
                sXML += sPropXML;
                sXML += "</propertybag>";
            }

            sXML += "</storagelocation>";

            return sXML;
        }
        #endregion

        #region IStorageLocation Members

        string IStorageLocation.DeviceLabel
        {
            get { return msDeviceLabel; }
            // Trims on set, so a null value throws NullReferenceException.
            set { msDeviceLabel = value.Trim(); }
        }

        string IStorageLocation.DeviceType
        {
            get { return msDeviceType; }
            set { msDeviceType = value.Trim(); }
        }

        string IStorageLocation.Path
        {
            get
            {
                return msPath;
            }
            set
            {
                // The trimmed value is stored as the dblocation property. Whatever SetValue
                // returns, converted with ToString, becomes both the path and the relative path.
                msPath = moProperties.SetValue("dblocation", value.Trim(), 0).ToString();
                msRelativePath = msPath;
            }
        }

        string IStorageLocation.PathSeperator
        {
            get
            {
                // A database location has no path separator, so this is an empty string.
                return @"";
            }
        }

        string IStorageLocation.RelativePath
        {
            get { return this.msRelativePath; }
        }

        CPropertyBag IStorageLocation.Properties
        {
            get { return moProperties; }
        }

        FileSystemEnum IStorageLocation.Protocol
        {
            get { return FileSystemEnum.fsDB; }
        }

        bool IStorageLocation.IsFeatureSupported(FileStoreFeatureEnum peFeature)
        {
            // Only directory and subdirectory creation are reported as supported; every other
            // feature gives false.
            return peFeature == FileStoreFeatureEnum.sfCreateDirectories || peFeature == FileStoreFeatureEnum.stCreateSubDirectories;
        }

        bool IStorageLocation.StorageLocationExists()
        {
            // Always reports false, whatever the path or properties hold.
            return false;
        }
        #endregion

        #region "Public Methods"

        /// <summary>
        /// Unlike the interface versions, the public DeviceLabel and DeviceType setters store the
        /// value untrimmed.
        /// </summary>
        public string DeviceLabel
        {
            get
            {
                return msDeviceLabel;
            }
            set
            {
                msDeviceLabel = value;
            }
        }

        public string DeviceType
        {
            get
            {
                return msDeviceType;
            }
            set
            {
                msDeviceType = value;
            }
        }

        public string Path
        {
            get
            {
                return msPath;
            }
            set
            {
                // Same as the interface Path setter: dblocation, the path and the relative path
                // are updated together.
                msPath = moProperties.SetValue("dblocation", value.Trim(), 0).ToString();
                msRelativePath = msPath;
            }
        }

        public string RelativePath
        {
            get
            {
                return this.msRelativePath;
            }
        }

        #endregion
    }
}
