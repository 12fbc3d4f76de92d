/*
 * Describes one named query parameter: its field type, an optional enumerator name, a referenced
 * entity type code, and a current value and a default value, each with a null flag. Deserialize
 * sets both the default and the current value from the element's defaultvalue and isnullvalue
 * attributes, and ResetValue later copies the default back. Serialize writes the current value
 * into the defaultvalue slot, so a saved parameter reloads with its value as the new default.
 * Values pass through GetEncodedValue and GetDecodedValue, which choose a conversion by
 * ParameterType.
 */
using dmsHelper;
namespace renvevex
{
	using System;
	using System.Xml;

	public class CParameter:IXMLSerializer
	{
		string msName=String.Empty;
		string msDisplayName=String.Empty;
		DBFieldTypeEnum meParameterType;
		/// <summary>
		/// Set only by the constructor and Deserialize, and restored by ResetValue; it stays null
		/// unless isnullvalue was false in the loaded XML.
		/// </summary>
		object mvDefaultValue;
		object mvValue;
		int mlReferencedEntityTypeCode;
		string msEnumerator=String.Empty;
		bool mbIsNull;
		bool mbIsDefaultValueNull;

		public string Name
		{
			get
			{
				return msName;
			}
			set
			{
				msName=value;
			}
		}

		public string DisplayName
		{
			get
			{
				return msDisplayName;
			}
			set
			{
				msDisplayName=value;
			}
		}

		public object Value
		{
			get
			{
				return mvValue;
			}
			set
			{
				mvValue=value;
				// Keeps the null flag in step with the value, so assigning null also marks the
				// parameter as null.
				mbIsNull = (mvValue==null);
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
				// Only true takes effect, and it clears the value. False is ignored; the flag is
				// cleared only by assigning a non-null Value.
				if(value)
				{
					mbIsNull=value;
					mvValue=null;
				}
			}
		}

		public DBFieldTypeEnum ParameterType
		{
			get
			{
				return meParameterType;
			}
			set
			{
				meParameterType=value;
			}
		}
		public int ReferencedEntityTypeCode
		{
			get
			{
				return mlReferencedEntityTypeCode;
			}
			set
			{
				mlReferencedEntityTypeCode=value;
			}
		}

		public string Enumerator
		{
			get
			{
				return msEnumerator;
			}
			set
			{
				msEnumerator=value;
			}
		}
		
		public void ResetValue()
		{
			// Returns to the state left by the last Deserialize or by the constructor, restoring
			// value and null flag together.
			mvValue = mvDefaultValue;
			mbIsNull=mbIsDefaultValueNull;
		}

		#region IXMLSerializer Members
		public CParameter()
		{
			meParameterType=DBFieldTypeEnum.ftSmallText;
			mvDefaultValue=null;
			mvValue=mvDefaultValue;
			mbIsDefaultValueNull=true;
			mbIsNull=mbIsDefaultValueNull;
			mlReferencedEntityTypeCode=0;
			msEnumerator=string.Empty;
		}

		void IXMLSerializer.Deserialize(string psXML)
		{
			if(string.IsNullOrEmpty(psXML) || psXML.Trim().Length==0)
				return;
	
			System.Xml.XmlDocument lxMLDoc = new System.Xml.XmlDocument();
			lxMLDoc.LoadXml(psXML);
			XmlNode lxMLNode = lxMLDoc.SelectSingleNode("/parameter");
			DbGenericDecoder loDecoder=new DbGenericDecoder();
		
			msName = loDecoder.XmlDecodeString(lxMLNode.Attributes.GetNamedItem("name").InnerText);
			msDisplayName = loDecoder.XmlDecodeString(lxMLNode.Attributes.GetNamedItem("displayname").InnerText);		

			XmlNode lxMLAttr =lxMLNode.Attributes.GetNamedItem("enumerator");
			// The enumerator attribute is optional and falls back to empty; name, displayname and
			// isnullvalue must be present.
			if(!(lxMLAttr==null))
				msEnumerator = loDecoder.XmlDecodeString(lxMLAttr.InnerText);
			else
				msEnumerator="";
			
			mbIsDefaultValueNull  =loDecoder.DecodeBoolean(lxMLNode.Attributes.GetNamedItem("isnullvalue").InnerText);
			lxMLAttr =lxMLNode.Attributes.GetNamedItem("parametertype");
			// Without a parametertype attribute, the type already held is kept (ftSmallText after
			// construction) and is used to decode the default.
			if(!(lxMLAttr==null))
				meParameterType=(DBFieldTypeEnum)System.Convert.ToInt32(lxMLAttr.InnerText);
			lxMLAttr =lxMLNode.Attributes.GetNamedItem("referencedentitytypecode");
			if(!(lxMLAttr==null))
				mlReferencedEntityTypeCode=System.Convert.ToInt32(lxMLAttr.InnerText);

		
			// The defaultvalue attribute is parsed only when isnullvalue is false; for example,
			// ftInteger with defaultvalue 42 yields a boxed int 42.
			if(!mbIsDefaultValueNull)
				mvDefaultValue = GetDecodedValue(loDecoder ,lxMLNode.Attributes.GetNamedItem("defaultvalue").InnerText, meParameterType);
			else
				mvDefaultValue = null;

			mbIsNull = mbIsDefaultValueNull;
			mvValue = mvDefaultValue;
		}


		string IXMLSerializer.Serialize()
		{
			string lsValue=string.Empty;
			DbGenericEncoder loEncoder=new DbGenericEncoder();

			// A null parameter writes an empty defaultvalue and isnullvalue true, so it reloads as
			// null without parsing the empty text.
			if(!mbIsNull)
				lsValue =GetEncodedValue(loEncoder ,mvValue, meParameterType);

			return "<parameter name="+"\"" + loEncoder.XmlEncodeString(msName) +"\""+ 
										" displayname="+"\"" + loEncoder.XmlEncodeString(msDisplayName)+"\"" +
										" parametertype="+"\""+((int)meParameterType).ToString()+"\"" +
									" defaultvalue="+"\"" + lsValue +"\""+
										" isnullvalue="+"\""+loEncoder.EncodeBoolean(IsNullValue)+"\""
										+" referencedentitytypecode=\"" + mlReferencedEntityTypeCode.ToString() + "\" "
										+"enumerator=" + "\"" + loEncoder.XmlEncodeString(msEnumerator)+ "\" "
										+ " />";
		}


		/// <summary>
		/// Value must already hold the CLR type its field type implies, such as a boxed int for
		/// ftInteger or a DateTime for ftDate, because each branch casts directly. Field types not
		/// listed encode to an empty string.
		/// </summary>
		private string GetEncodedValue(DbGenericEncoder poEncoder, object pvValue , DBFieldTypeEnum peParameterType)
		{
			string lsRetVal=string.Empty;
			switch(peParameterType)
			{
				case DBFieldTypeEnum.ftInteger	:
				case DBFieldTypeEnum.ftLookup	:
				case DBFieldTypeEnum.ftIdentity	:
				case DBFieldTypeEnum.ftOwner	:
				case DBFieldTypeEnum.ftCreator	:
				case DBFieldTypeEnum.ftEditor	:
				case DBFieldTypeEnum.ftEnumerator	:
				case DBFieldTypeEnum.ftBitMask	:
					lsRetVal = ((int)pvValue).ToString();
					break;
				case DBFieldTypeEnum.ftDouble	:
					lsRetVal = poEncoder.EncodeDouble((double)pvValue);
					break;
				case DBFieldTypeEnum.ftDate:
				case DBFieldTypeEnum.ftTime	:
				case DBFieldTypeEnum.ftDateTime	:
					lsRetVal = poEncoder.EncodeDate((DateTime)pvValue);
					break;
				case DBFieldTypeEnum.ftYesNo	:
					lsRetVal = poEncoder.EncodeBoolean((bool)pvValue);
					break;
				case DBFieldTypeEnum.ftCurrency			:
					lsRetVal = poEncoder.EncodeCurrency((decimal)pvValue);
					break;
				case DBFieldTypeEnum.ftPicklist:
				case DBFieldTypeEnum.ftSmallText		:
				case DBFieldTypeEnum.ftNormalText		:
				case DBFieldTypeEnum.ftLargeText		:
				case DBFieldTypeEnum.ftMemoText			:
				case DBFieldTypeEnum.ftExtraLargeText	:
					lsRetVal = poEncoder.XmlEncodeString((string)pvValue);
					break;
			}
			return lsRetVal;
		}

		/// <summary>
		/// Mirrors GetEncodedValue per field type. ftDate, ftTime and ftDateTime all decode to a
		/// date, and a field type not listed returns the raw text unchanged.
		/// </summary>
		private object GetDecodedValue(DbGenericDecoder poDecoder, string psEncodedValue,DBFieldTypeEnum peParameterType )
		{
			object lvRetVal=null;
			switch(peParameterType)
			{
				case DBFieldTypeEnum.ftInteger	:
				case DBFieldTypeEnum.ftLookup	:
				case DBFieldTypeEnum.ftIdentity	:
				case DBFieldTypeEnum.ftOwner	:
				case DBFieldTypeEnum.ftCreator	:
				case DBFieldTypeEnum.ftEditor	:
				case DBFieldTypeEnum.ftEnumerator	:
				case DBFieldTypeEnum.ftBitMask	:
					lvRetVal = System.Convert.ToInt32(psEncodedValue);
					break;
				case DBFieldTypeEnum.ftDouble	:
					lvRetVal = poDecoder.DecodeDouble(psEncodedValue.ToString());
					break;
				case DBFieldTypeEnum.ftDate	:
					lvRetVal = poDecoder.DecodeDate(psEncodedValue);
					break;
				case DBFieldTypeEnum.ftTime	:
				case DBFieldTypeEnum.ftDateTime	:
					lvRetVal = poDecoder.DecodeDate(psEncodedValue);
					break;
				case DBFieldTypeEnum.ftYesNo	:
					lvRetVal = poDecoder.DecodeBoolean(psEncodedValue);
					break;
				case DBFieldTypeEnum.ftCurrency			:
					lvRetVal = poDecoder.DecodeCurrency(psEncodedValue);
					break;
				case DBFieldTypeEnum.ftPicklist:
				case DBFieldTypeEnum.ftSmallText		:
				case DBFieldTypeEnum.ftNormalText		:
				case DBFieldTypeEnum.ftLargeText		:
				case DBFieldTypeEnum.ftMemoText			:
				case DBFieldTypeEnum.ftExtraLargeText	:
					lvRetVal = poDecoder.XmlDecodeString(psEncodedValue);
					break;
				default:
					lvRetVal = psEncodedValue;
					break;
			}
			return lvRetVal;
		}
		#endregion IXMLSerializer Members
	}
}
