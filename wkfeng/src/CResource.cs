/*
 * Plain data holder for a recipient. ID and the four resource strings are freely settable, and the
 * explicit IResource members expose the same four strings read-only.
 */
using wkflib;

namespace wkfeng
{
	public class CResource : IResource
	{
		private string msResourceID = string.Empty;
		private string msResourceType = string.Empty;
		private string msResourceName = string.Empty;
		private string msResourceEmailID = string.Empty;

		/// <summary>
		/// Independent of ResourceID; stays -1 until a caller assigns ID.
		/// </summary>
		private int mlRecepientID;

		public CResource()
		{
			mlRecepientID = -1;
		}

		public int ID
		{
			set { mlRecepientID = value; }
			get { return mlRecepientID;  }
		}

		public string ResourceID
		{
			set { msResourceID = value;  }
			get { return msResourceID;   }
		}

		public string ResourceType
		{
			set { msResourceType = value; }
			get { return msResourceType;  }
		}

		public string ResourceName
		{
			set { msResourceName = value; }
			get { return msResourceName;  }
		}
		
		public string ResourceEmailID
		{
			set { msResourceEmailID = value; }
			get { return msResourceEmailID;  }
		}

		#region IResource Interface

		string IResource.ResourceEmailID
		{
			get { return msResourceEmailID; }
		}

		string IResource.ResourceID
		{
			get { return msResourceID; }
		}

		string IResource.ResourceName
		{
			get { return msResourceName; }
		}

		string IResource.ResourceType
		{
			get { return msResourceType; }
		}

		#endregion
	}
}
