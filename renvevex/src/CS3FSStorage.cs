using System;
using System.Collections.Generic;
using System.Data;

using Amazon;
using Amazon.S3;
using Amazon.S3.IO;
using Amazon.S3.Model;

using Newtonsoft.Json;

using dmsHelper;

namespace renvevex
{
	/// <summary>
	/// AWS S3 Storage creates a device for which users can specify arbitrary AWS S3 Bucket authentication information and directory.
	/// </summary> 
	public class CS3FSStorage : IStorageLocation, ISerializable
	{
		//member variables
		private CPropertyBag moProperties;
		private string msDeviceLabel = string.Empty;
		private string msDeviceType = string.Empty;
		private const int SUCCESSFUL = 1;
		/// <summary>
		/// S3 keys use "/"; it is stripped from the right of incoming paths and reported as
		/// PathSeperator.
		/// </summary>
		private const string PATH_SEPERATOR = "/";
		private const int DEFAULT_FTP_PORT = 21;
		private const int DEFAULT_FTP_TIMEOUT = 60;
		
		public CS3FSStorage()
		{
			// Every key is seeded with an empty string so GetValue and GetPath have values before
			// any configuration. The secret key is stored with the same extra argument 1 that the
			// Password setter uses.
			moProperties = new CPropertyBag();
			moProperties.SetValue("region", "");
			moProperties.SetValue("bucket", "");
			moProperties.SetValue("rootdirectory", "");
			moProperties.SetValue("awsAccessKeyId", "");
			moProperties.SetValue("awsSecretAccessKey", "", 1);
		}

		#region Properties for GUI
		/// <summary>
		/// Set/Get AWS Region
		/// </summary> 
		public string AWSRegion
		{
			get { return moProperties.GetValue("region"); }
			set { moProperties.SetValue("region", value); }
		}

		/// <summary>
		/// Set/Get bucket name
		/// </summary> 
		public string ServerName
		{
			get { return moProperties.GetValue("bucket"); }
			set
			{
				// The bucket is joined with the current root directory and split again. Bucket
				// "docs/" with root "a/b" becomes "docs/a/b", which is stored as bucket "docs" and
				// root "a/b". A value holding a slash, such as "docs/x", puts "x" in front of the
				// root.
				SetPath(basFileManagement.StripPathSeperatorFromRight(value, PATH_SEPERATOR)
					+ PATH_SEPERATOR + moProperties.GetValue("rootdirectory"));
			}
		}
		
		/// <summary>
		/// Set/Get root directory
		/// </summary> 
		public string RootDirectory
		{
			get { return moProperties.GetValue("rootdirectory"); }
			set
			{
				value = basFileManagement.StripPathSeperatorFromRight(value, PATH_SEPERATOR);
				if (System.Text.RegularExpressions.Regex.IsMatch(value, "^/+"))
				{
					value = value.TrimStart('/');
				}
				moProperties.SetValue("rootdirectory", value);
			}
		}
		
		/// <summary>
		/// Set/Get user name
		/// </summary> 
		public string UserName
		{
			get { return moProperties.GetValue("awsAccessKeyId"); }
			set { moProperties.SetValue("awsAccessKeyId", value); }
		}

		/// <summary>
		/// Set secret key
		/// </summary> 
		public string Password
		{
			get { return moProperties.GetValue("awsSecretAccessKey"); }
			set { moProperties.SetValue("awsSecretAccessKey", value, 1); }
		}
		#endregion

		/// <summary>
		/// Set/Get device Label
		/// </summary> 
		public string DeviceLabel
		{
			get { return msDeviceLabel; }
			set { msDeviceLabel = value; }
		}

		/// <summary>
		/// Set/Get device type
		/// </summary> 
		public string DeviceType
		{
			get { return msDeviceType; }
			set { msDeviceType = value; }
		}

		/// <summary>
		/// Set/Get path of S3 Bucket
		/// </summary> 
		public string Path
		{
			get { return GetPath(); }
			set { SetPath(basFileManagement.StripPathSeperatorFromRight(value, PATH_SEPERATOR)); }
		}

		/// <summary>
		/// Get path of S3 Bucket
		/// </summary> 
		public string RelativePath
		{
			get { return GetPath(); }
		}

		/// <summary>
		/// Set/Get device Label
		/// </summary> 
		string IStorageLocation.DeviceLabel
		{
			get { return msDeviceLabel; }
			// Through the interface the label is trimmed, while the public DeviceLabel property
			// stores it as given; a null value throws here.
			set { msDeviceLabel = value.Trim(); }
		}

		/// <summary>
		/// Set/Get device type
		/// </summary> 
		string IStorageLocation.DeviceType
		{
			get { return msDeviceType; }
			set { msDeviceType = value.Trim(); }
		}
		
		/// <summary>
		///  Set/Get root directory of S3 Bucket
		/// </summary> 
		string IStorageLocation.Path
		{
			get { return GetPath(); }
			set { SetPath(basFileManagement.StripPathSeperatorFromRight(value, PATH_SEPERATOR)); }
		}
		
		/// <summary>
		/// Get path seperator
		/// </summary> 
		string IStorageLocation.PathSeperator
		{
			get { return PATH_SEPERATOR; }
		}
		
		/// <summary>
		/// Get root directory of S3 Bucket
		/// </summary> 
		string IStorageLocation.RelativePath
		{
			get { return GetPath(); }
		}
		
		/// <summary>
		/// Get property bag
		/// </summary> 
		CPropertyBag IStorageLocation.Properties
		{
			get { return moProperties; }
		}
		
		/// <summary>
		/// Get file system type
		/// </summary> 
		FileSystemEnum IStorageLocation.Protocol
		{
			get { return FileSystemEnum.fsAWSS3; }
		}
		
		/// <summary>
		/// Check if S3 Storage Object supports a given operation
		/// </summary>
		bool IStorageLocation.IsFeatureSupported(FileStoreFeatureEnum peFeature)
		{
			bool bStatus = false;
			
			// Only the two directory-creation features are reported as supported; every other
			// feature gets false.
			if (peFeature == FileStoreFeatureEnum.sfCreateDirectories || 
				peFeature == FileStoreFeatureEnum.stCreateSubDirectories)
			{
				bStatus = true;
			}
			else
			{
				bStatus = false;
			}
			
			return bStatus;
		}
		
		/// <summary>
		/// Check that a test file can be written to the S3 Bucket
		/// </summary> 
		bool IStorageLocation.StorageLocationExists()
		{
			// The client is built from the stored region, access key and secret on each call, so
			// the check uses the bag's current values.
			RegionEndpoint oRegion = RegionEndpoint.GetBySystemName(AWSRegion);
			AmazonS3Client oS3Client = (moProperties.Exist("serviceurl") && moProperties.GetValue("serviceurl").Length > 0) ?
				new AmazonS3Client(UserName, Password, new AmazonS3Config { ServiceURL = moProperties.GetValue("serviceurl"), ForcePathStyle = true }) :
				new AmazonS3Client(UserName, Password, oRegion);
			
			S3DirectoryInfo oS3BucketObj = new S3DirectoryInfo(oS3Client, ServerName, "");
			
			//Create a temp file in the Windows temp folder.
			string sFileName = "gdx-test-" + System.DateTime.Now.ToString("yyyy-MM-ddTHHmmss") + ".tmp";
			string windowsTempFolderPath = basFileManagement.GetWindowsTempFolder("");
			string sTempFilePath = windowsTempFolderPath + sFileName;
			System.IO.File.WriteAllText(sTempFilePath, "test");
			
			//Upload the temp file to S3, then delete
			S3FileInfo uploadTest = new S3FileInfo(oS3Client, ServerName, sFileName).CopyFromLocal(sTempFilePath);
			basFileManagement.DeleteFileW(sTempFilePath, FileAttribute.Normal);
			uploadTest.Delete();
			
			return true;
		}

		/// <summary>
		/// Deserialize the object. Load the object from a variety of sources
		/// </summary> 
		void ISerializable.Deserialize(IArguments poArgument)
		{
			if (poArgument is CLoadFromDataset)
			{
				DataRow oRow = ((CLoadFromDataset) poArgument).Fields;
				// Null DeviceType or DeviceLabel columns become empty strings; bucket, root and
				// keys come only from the property bag XML.
				msDeviceType = Convert.ToString((oRow["DeviceType"] == DBNull.Value ? "" : oRow["DeviceType"])) + "";
				msDeviceLabel = Convert.ToString((oRow["DeviceLabel"] == DBNull.Value ? "" : oRow["DeviceLabel"])) + "";
				((IXMLSerializer) moProperties).Deserialize(Convert.ToString(oRow["PropertyBagXML"]) + "");
				return;
			}
			
			if (poArgument is CLoadIDArg)
			{
				CLoadIDArg oLoadArg = (CLoadIDArg) poArgument;
				// A CLoadIDArg carries a path, which goes through SetPath just as the Path setter
				// does; other argument types are ignored.
				string sID = basFileManagement.StripPathSeperatorFromRight(oLoadArg.ID, PATH_SEPERATOR);
				
				SetPath(sID);
				return;
			}
		}

		/// <summary>
		/// Serialize the object and return the internal state as a string
		/// </summary> 	
		string ISerializable.Serialize()
		{
			DbGenericEncoder oEncoder = new DbGenericEncoder();
			string sXML = string.Empty;
			sXML += "<storagelocation>";
			sXML = sXML + "<devicetype>" + oEncoder.XmlEncodeString(msDeviceType) + "</devicetype>";
			sXML = sXML + "<devicelabel>" + oEncoder.XmlEncodeString(msDeviceLabel) + "</devicelabel>";
			// basedir is built from the bag's bucket and root, so it always agrees with the
			// property bag that follows it.
			sXML = sXML + "<basedir>" + oEncoder.XmlEncodeString(GetPath()) + "</basedir>";
			string x = ((IXMLSerializer) moProperties).Serialize();
			
			// An empty bag serialization is replaced by an empty propertybag element, so the outer
			// element keeps the same shape.
			if (string.IsNullOrEmpty(x))
			{
				sXML += "<propertybag />";
			}
			else
			{
				sXML += x;
			}

			sXML += "</storagelocation>";
			return sXML;
		}
		/// <summary>
		/// Method to split a path in the format s3://[Bucket]/[RootDirectory] into bucket and root directory.
		/// The s3:// prefix may be left out.
		/// </summary>
		private void SetPath(string psPath)
		{
			string s1Temp;
			string s2Temp;
			string s3Temp;
			s1Temp = string.Empty;
			s2Temp = string.Empty;
			s3Temp = string.Empty;
			int lStart = psPath.IndexOf("s3://", System.StringComparison.CurrentCultureIgnoreCase) + 1;
			if (lStart > 0)
			{
				s1Temp = psPath.Substring(lStart + 4);
			}
			else
			{
				s1Temp = psPath;
			}

			// The first segment becomes the bucket and the rest are rejoined with "/", dropping
			// empty segments before the first non-empty one. "docs//a" gives bucket "docs" and
			// root "a", while "docs/a//b" keeps root "a//b".
			string[] vArray = s1Temp.Split(new string[] { "/" }, StringSplitOptions.None);
			for (int i = vArray.GetLowerBound(0); i <= vArray.GetUpperBound(0); i++)
			{
				if (i == vArray.GetLowerBound(0))
				{
					s2Temp = vArray[i];
				}
				else if (string.IsNullOrEmpty(s3Temp))
				{
					s3Temp = vArray[i];
				}
				else
				{
					s3Temp = s3Temp + "/" + vArray[i];
				}
			}
			moProperties.SetValue("bucket", s2Temp);
			moProperties.SetValue("rootdirectory", s3Temp);
		}
		
		/// <summary>
		/// Method to return the path
		/// </summary>
		private string GetPath()
		{
			string sPath = "s3://" + moProperties.GetValue("bucket");
			if (moProperties.GetValue("rootdirectory").Length > 0)
			{
				sPath = sPath + "/" + moProperties.GetValue("rootdirectory");
			}

			return sPath;
		}

		/// <summary>
		/// Get the list of AWS Regions
		/// </summary>
		/// <returns> The list of regions</returns>
		public static Dictionary<string, string> GetAWSRegions()
		{
			Dictionary<string, string> regions = new Dictionary<string, string>();
			var endpoints = RegionEndpoint.EnumerableAllRegions;

			IEnumerator<RegionEndpoint> iterator = endpoints.GetEnumerator();
			iterator.Reset();
			while (iterator.MoveNext())
			{
				// Maps each region's system name to its display name; Add throws if the SDK lists
				// a system name twice.
				regions.Add(iterator.Current.SystemName, iterator.Current.DisplayName);
			}

			return regions;
		}
    }
}
