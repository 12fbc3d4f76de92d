/*
 * Text attribute capped at 255 characters that tracks a null state separately from its text. It
 * starts null and becomes non-null once any value is assigned, and the interface members forward
 * to the public ones.
 */
using System.Reflection;

namespace LibDmsSvr20
{
		[DefaultMember("Value")]
	public class CSmallTextAttribute : IAttribute
	{
		private const int ST_MAX_LENGTH = 255;
		private bool mbIsNull;
		private string  msKey = string.Empty;
		private string msName = string.Empty;
		private string  msValue  = string.Empty;
		public CSmallTextAttribute()
		{
			Init();
		}
		void Init()
		{
			msName = "";
			msValue = "";
			mbIsNull = true;
		}
		
		public string Name
		{
			get
			{
				return msName;
			}
			set
			{
				msName = value;
			}
		}
		public string Value
		{
			get
			{
				return msValue;
			}
			set
			{
				// Longer text is cut, not rejected: a 300-character string keeps its first 255
				// characters.
				if (value.Length > CSmallTextAttribute.ST_MAX_LENGTH)
				{
					msValue = value.Substring(0, CSmallTextAttribute.ST_MAX_LENGTH);
				}
				else
				{
					msValue = value;
				}
				mbIsNull = false;
			}
		}
		public bool IsNullValue
		{
			get
			{
				return mbIsNull;
			}
			set
			{
				mbIsNull = value;
				// Setting the flag to true clears the text; setting it to false leaves the text as
				// it was.
				if (value == true)
				{
					msValue = "";
				}
			}
		}
		public string KeyName
		{
			get
			{
				return msKey;
			}
			set
			{
				msKey = value;
			}
		}
		string IAttribute.KeyName
		{
			get
			{
				return KeyName;
			}
			set
			{
				KeyName = value;
			}
		}
		public AttributeDataTypeEnum DataType
		{
			get
			{
				return AttributeDataTypeEnum.adtSmallText;
			}
		}
		string IAttribute.Name
		{
			get
			{
				return Name;
			}
			set
			{
				Name = value;
			}
		}
		object IAttribute.Value
		{
			get
			{
				return msValue;
			}
			set
			{
				// A null object marks the attribute null, and any object that is not a string
				// fails the cast with InvalidCastException.
				if (value == null)
				{
					IsNullValue = true;
					return;
				}
				Value = (string) value;
			}
		}
		bool IAttribute.IsNullValue
		{
			get
			{
				return mbIsNull;
			}
			set
			{
				IsNullValue = value;
			}
		}
	}
}
