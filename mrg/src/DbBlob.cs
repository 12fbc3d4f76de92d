/*
 * Holds either a text value or a byte array. Whichever setter ran last decides IsBinary and size,
 * and the value stored by the other setter is left in place.
 */
namespace mrg
{
	public class DbBlob
	{
		private enum BlobTypeEnum
		{
			btNone,
			btText,
			btBinary
		};

		private string msText = string.Empty;

		byte[] mBytes;
		int mlSize = 0;
		BlobTypeEnum meBlobType = BlobTypeEnum.btNone;

		public bool IsBinary
		{
			get
			{
				return meBlobType == BlobTypeEnum.btBinary;
			}
		}

		public int size
		{
			get
			{
				return mlSize;
			}
		}

		public string text
		{
			set
			{
				string sTemp = string.Empty;
				// A null string throws here before any field changes. For text, size counts
				// characters.
				mlSize = value.Length;
				
				if (mlSize == 0)
					sTemp = "";
				else
					sTemp = value;
				msText = sTemp;
				meBlobType = BlobTypeEnum.btText;
			}
			get
			{

				// Text reads as empty whenever size is zero, which includes after a null byte
				// array was assigned.
				if (mlSize != 0)
					return msText;
				else
					return string.Empty;
			}
		}

		public byte[] DataBytes
		{
			set {
				mBytes = value; 

				// A null array is accepted: size becomes 0 and the blob is still marked binary.
				if (mBytes == null)
					mlSize = 0;
				else
					mlSize = mBytes.Length; 

				meBlobType = BlobTypeEnum.btBinary;
			}
			get {
				return mBytes;
			}
		}
	}
}
