/*
 * Holds the description of a Windows-folder storage location: device type, device label and a path
 * kept in two forms. Deserialize fills the fields from a database row and expands relative path
 * prefixes against folders taken from the persist context. Serialize writes the stored relative
 * form as the <basedir> of the same storagelocation XML shape that CWinFSAdaptor.Mount reads. The
 * interface properties and the public properties share the same fields.
 */
using System;
using dmsHelper;
using System.Data;
using System.IO;

namespace renvevex
{    
    public class CWinFSStorage : IStorageLocation, dmsHelper.ISerializable
    {
        private const string PATH_SEPERATOR = "\\";

        private CPropertyBag moProperties;
        private string msDeviceLabel = string.Empty;
        private string msDeviceType = string.Empty;
        private string msPath = string.Empty;
        private string msRelativePath = string.Empty;

        public CWinFSStorage()
        {                        
            moProperties = new CPropertyBag();
        }

        #region DmsHelper.ISerializable Implementation
        
        void dmsHelper.ISerializable.Deserialize(IArguments poArgument)
        {
            if (poArgument is CLoadFromDataset)
            {
                CLoadFromDataset loArgs = (CLoadFromDataset)poArgument;
                DataRow loDataRow = loArgs.Fields;
                
                msDeviceType = Convert.ToString(loDataRow["DeviceType"]);
                msDeviceLabel = Convert.ToString(loDataRow["DeviceLabel"]);
                msRelativePath = Convert.ToString(loDataRow["FileStorePath"]);

                // Associated locations keep the stored path exactly as it is, with no prefix
                // expansion and no use of the persist context.
                if (loDataRow["IsAssociated"] != DBNull.Value)
                {
                    msPath = msRelativePath;
                    return;
                }

                CDB loDb = (CDB)(loArgs.PersistContext);

                // "..\" is replaced before ".\" because every "..\" contains ".\"; the other order
                // would turn "..\" into a dot followed by the root folder. Both replacements apply
                // anywhere in the string, and the substituted folders are lowercased. For example,
                // with ConfigFolder "C:\Cfg\", "..\Store" becomes "c:\cfg\Store".
                msPath = msRelativePath.Replace("..\\", loDb.Session.ConfigFolder.ToLower());                
                msPath = msPath.Replace(".\\", loDb.RootFileStoreFolder.ToLower());
            }
            else if (poArgument is CLoadIDArg)
            {
                // An ID argument only sets the relative path. Device type, label and the expanded
                // path keep their current values.
                CLoadIDArg loArgs = (CLoadIDArg)poArgument;
                msRelativePath = loArgs.ID;
            }
        }

        string dmsHelper.ISerializable.Serialize()
        {
            // Each value goes through XmlEncodeString before it is placed between tags. The
            // property bag is always written as an empty element, whatever moProperties holds.
            DbGenericEncoder oEncoder = new DbGenericEncoder();
            
            string lsSerialized = string.Empty;
            lsSerialized = lsSerialized + "<storagelocation>";
            lsSerialized = lsSerialized + "<devicetype>" + oEncoder.XmlEncodeString(msDeviceType) + "</devicetype>";
            lsSerialized = lsSerialized + "<devicelabel>" + oEncoder.XmlEncodeString(msDeviceLabel) + "</devicelabel>";
            lsSerialized = lsSerialized + "<basedir>" + oEncoder.XmlEncodeString(msRelativePath) + "</basedir>";			
			lsSerialized = lsSerialized + "<propertybag />";
            lsSerialized = lsSerialized + "</storagelocation>";
            return lsSerialized;
        }

        #endregion                        
        
        #region Properties

        string IStorageLocation.DeviceLabel
        {
            get
            {
                return msDeviceLabel;
            }
            set
            {
                msDeviceLabel = value.Trim();
            }
        }

        string IStorageLocation.DeviceType
        {
            get
            {
                return msDeviceType;
            }
            set
            {
                msDeviceType = value.Trim();
            }
        }

        string IStorageLocation.Path
        {
            get
            {
                return msPath;
            }
            set
            {
                // The trimmed value goes through StripPathSeperatorFromRight, and the relative
                // path is overwritten with the same text. After a set, both forms are equal until
                // the next Deserialize.
                msPath = basFileManagement.StripPathSeperatorFromRight(value.Trim(), PATH_SEPERATOR);
                msRelativePath = msPath;
            }
        }
        string IStorageLocation.PathSeperator
        {
            get
            {
                return PATH_SEPERATOR;
            }
        }

        string IStorageLocation.RelativePath
        {
            get
            {
                return msRelativePath;
            }
        }

        CPropertyBag IStorageLocation.Properties
        {
            get
            {
                return moProperties;
            }
        }

        FileSystemEnum IStorageLocation.Protocol
        {
            get
            {
                return FileSystemEnum.fsWindows;
            }
        }

        #endregion

        bool IStorageLocation.IsFeatureSupported(FileStoreFeatureEnum peFeature)
        {
            bool lbIsSupported = false;

            // Exactly these four features report true; every other FileStoreFeatureEnum value
            // gives false.
            if (peFeature == FileStoreFeatureEnum.sfCreateDirectories || peFeature == FileStoreFeatureEnum.stCreateSubDirectories
                 || peFeature == FileStoreFeatureEnum.stCanBeAssociated || peFeature == FileStoreFeatureEnum.stDirectFileAccess)
            {
                lbIsSupported = true;
            }
            else
            {
                lbIsSupported = false;
            }

            return lbIsSupported;
        }

        bool IStorageLocation.StorageLocationExists()
        {            
            // Uses ThrowException mode, unlike the IgnoreAndContinue checks in CWinFSAdaptor.
            return basFileManagement.CheckIfFileExists(msPath, FileAttribute.Directory, ErrorModeEnum.ThrowException);
        }


        #region dmOI interfaced properties
        public string DeviceLabel
        {
            get { return msDeviceLabel; }
            // Unlike the IStorageLocation setters, the public label and type setters store the
            // value untrimmed. The public Path setter behaves the same as the interface one.
            set { msDeviceLabel = value; }
        }

        public string DeviceType
        {
            get { return msDeviceType; }
            set { msDeviceType = value; }
        }

        public string Path
        {
            get { return msPath; }
            set 
            { 
                msPath = basFileManagement.StripPathSeperatorFromRight(value.Trim(), PATH_SEPERATOR); 
                msRelativePath = msPath;
            }
        }

        public string RelativePath
        {
            get { return msRelativePath; }
        }
        #endregion


    }
}
