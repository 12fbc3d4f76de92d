/*
 * Represents one filter test on an attribute: an operator, a value and the kind of value it is,
 * plus the attribute's field type. It is a leaf of the condition tree and reports itself to a
 * visitor through Visit. Serialize writes the settings as attributes and the value as element
 * text, tagged with a valuedatatype that GetVarType takes from the value's runtime type.
 * Deserialize uses that tag in DecodeValue to rebuild a value of the same kind, and mbIsNull
 * follows every assignment of the value.
 */
namespace renvevex
{
	using System;
	using System.Xml;
	using dmsHelper;

	public class Condition:ILeaf,IXMLSerializer
	{
		ConditionOperatorEnum meOperator=ConditionOperatorEnum.dcoEqualto;
		string msAttributeName = string.Empty;	   
		object mvValue;
		DBFieldTypeEnum meAttributeType;
		ConditionFieldValueTypeEnum meValueType;
		/// <summary>
		/// True while there is no value; kept in step by the Value setter and by Deserialize.
		/// </summary>
		bool mbIsNull;

		public ConditionOperatorEnum Operator
		{
			get
			{
				return meOperator;
			}
			set
			{
				meOperator=value;
			}
		}

		public string AttributeName
		{
			get
			{
				return msAttributeName;
			}
			set
			{
				msAttributeName=value;
			}
		}

		public ConditionFieldValueTypeEnum ValueType
		{
			get
			{
				return meValueType;
			}
			set
			{
				meValueType=value;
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
				if(value==null)
				{
					mbIsNull=true;
					mvValue=null;
				}
				else
				{
					SetValue(value );
					mbIsNull = false;
				}
			}
		}

		public bool IsNullValue
		{
			get
			{
				return mbIsNull;
			}
		}



		public DBFieldTypeEnum AttributeType
		{
			get
			{
				return meAttributeType;
			}
			set
			{
				// Only the first change away from ftUnknown re-applies a held non-null value
				// through SetValue, which runs before the new type is stored. Later type changes
				// store the type alone.
				if((meAttributeType==DBFieldTypeEnum.ftUnknown) && (value != DBFieldTypeEnum.ftUnknown))
				{
				  	if(!mbIsNull)
						SetValue(mvValue);
				}
				meAttributeType=value;
			}
		}

		/// <summary>
		/// Whatever the value kind, attribute type and operator, pvValue is stored as given with no
		/// conversion. The CLR type the caller passes is therefore the one GetVarType reports at
		/// serialization.
		/// </summary>
		private void SetValue(object pvValue)
		{
			if(meValueType == ConditionFieldValueTypeEnum.dcfvtValue)  
			{
				switch(meAttributeType)
				{
					case DBFieldTypeEnum.ftUnknown:
						mvValue=pvValue;    // value wil be anything
						break;
					case DBFieldTypeEnum.ftPicklist:
					case DBFieldTypeEnum.ftInteger:
					case DBFieldTypeEnum.ftLookup:
					case DBFieldTypeEnum.ftIdentity:
					case DBFieldTypeEnum.ftOwner:
					case DBFieldTypeEnum.ftCreator:
					case DBFieldTypeEnum.ftEditor:
					case DBFieldTypeEnum.ftEnumerator:
					case DBFieldTypeEnum.ftBitMask:
						if(meOperator ==ConditionOperatorEnum.dcoIn)
							mvValue=pvValue;    
						else
							mvValue=pvValue;    
						break;
					case DBFieldTypeEnum.ftDouble:
						mvValue=pvValue;    
						break;
					case DBFieldTypeEnum.ftDate:
						if (meOperator == ConditionOperatorEnum.dcoLastXDays || meOperator == ConditionOperatorEnum.dcoLastXMonths ||
										meOperator == ConditionOperatorEnum.dcoLastXWeeks || meOperator == ConditionOperatorEnum.dcoLastXYears)
							mvValue=pvValue;    
						else if (meOperator == ConditionOperatorEnum.dcoNextXDays || meOperator == ConditionOperatorEnum.dcoNextXMonths ||
												meOperator == ConditionOperatorEnum.dcoNextXWeeks || meOperator == ConditionOperatorEnum.dcoNextXYears)
							mvValue=pvValue;    
						else if (meOperator == ConditionOperatorEnum.dcoOnOrBeforeXDays || meOperator == ConditionOperatorEnum.dcoOnOrBeforeXWeeks  ||
												meOperator == ConditionOperatorEnum.dcoOnOrBeforeXMonths || meOperator == ConditionOperatorEnum.dcoOnOrBeforeXYears ||
												meOperator == ConditionOperatorEnum.dcoOnOrBeforeXHours )
							mvValue=pvValue;   
						else if (meOperator == ConditionOperatorEnum.dcoOnOrAfterXDays || meOperator == ConditionOperatorEnum.dcoOnOrAfterXWeeks ||
												meOperator == ConditionOperatorEnum.dcoOnOrAfterXMonths || meOperator == ConditionOperatorEnum.dcoOnOrAfterXYears ||
												meOperator == ConditionOperatorEnum.dcoOnOrAfterXHours)
							mvValue=pvValue;    
						else
							mvValue=pvValue;    
						break;
					case DBFieldTypeEnum.ftTime:
						if (meOperator == ConditionOperatorEnum.dcoLastXHours || meOperator == ConditionOperatorEnum.dcoNextXHours)
							mvValue=pvValue;  
						else
							mvValue=pvValue;   
						break;
					case DBFieldTypeEnum.ftDateTime:
						if (meOperator == ConditionOperatorEnum.dcoLastXDays || meOperator == ConditionOperatorEnum.dcoLastXMonths ||
										meOperator == ConditionOperatorEnum.dcoLastXWeeks || meOperator == ConditionOperatorEnum.dcoLastXYears)
							mvValue=pvValue;    
						else if (meOperator == ConditionOperatorEnum.dcoNextXDays || meOperator == ConditionOperatorEnum.dcoNextXMonths ||
												meOperator == ConditionOperatorEnum.dcoNextXWeeks || meOperator == ConditionOperatorEnum.dcoNextXYears)
							mvValue=pvValue;    
						else if (meOperator == ConditionOperatorEnum.dcoOnOrBeforeXDays || meOperator == ConditionOperatorEnum.dcoOnOrBeforeXWeeks ||
												meOperator == ConditionOperatorEnum.dcoOnOrBeforeXMonths || meOperator == ConditionOperatorEnum.dcoOnOrBeforeXYears ||
												meOperator == ConditionOperatorEnum.dcoOnOrBeforeXHours )
							mvValue=pvValue;   
						else if (meOperator == ConditionOperatorEnum.dcoOnOrAfterXDays || meOperator == ConditionOperatorEnum.dcoOnOrAfterXWeeks ||
												meOperator == ConditionOperatorEnum.dcoOnOrAfterXMonths || meOperator == ConditionOperatorEnum.dcoOnOrAfterXYears ||
												meOperator == ConditionOperatorEnum.dcoOnOrAfterXHours)
							mvValue=pvValue;   
						else
							mvValue=pvValue;    
						break;
					case DBFieldTypeEnum.ftYesNo:
						mvValue=pvValue;    
						break;
					case DBFieldTypeEnum.ftCurrency:
						mvValue=pvValue;    
						break;
					case  DBFieldTypeEnum.ftSmallText:
					case  DBFieldTypeEnum.ftNormalText:
					case  DBFieldTypeEnum.ftLargeText:
					case  DBFieldTypeEnum.ftMemoText:
					case  DBFieldTypeEnum.ftExtraLargeText:
						mvValue=pvValue;    
						break;
				}
			}
			else
				mvValue=pvValue;    
		}


		#region IComposite Members

		bool ILeaf.Accept(IVisitor poVisitor) 
		{
			// Returns the visitor's answer, so a false here stops the parent expression's loop
			// over its conditions.
			return poVisitor.Visit((ILeaf)this);
		}


		#endregion
		#region IXMLSerializer Members

		public Condition()
		{
			// Starting at ftUnknown lets the first AttributeType assignment trigger the re-apply
			// in its setter.
			meAttributeType = DBFieldTypeEnum.ftUnknown;
			meOperator = ConditionOperatorEnum.dcoEqualto;
			mbIsNull=true;
			mvValue=null;
		}

		void IXMLSerializer.Deserialize(string psXML)
		{
			if(string.IsNullOrEmpty(psXML) || psXML.Trim().Length==0)
				return;
	
			System.Xml.XmlDocument lxMLDoc = new System.Xml.XmlDocument();
			lxMLDoc.LoadXml(psXML);
			XmlNode lxMLNode = lxMLDoc.SelectSingleNode("/condition");
			msAttributeName = lxMLNode.Attributes.GetNamedItem("attributename").InnerText;
			// All five attributes are required, and each enum is stored as its integer value.
			meAttributeType=(DBFieldTypeEnum) System.Convert.ToInt32(lxMLNode.Attributes.GetNamedItem("attributetype").InnerText);
			meOperator=(ConditionOperatorEnum)System.Convert.ToInt32(lxMLNode.Attributes.GetNamedItem("operator").InnerText);
			meValueType=(ConditionFieldValueTypeEnum)System.Convert.ToInt32(lxMLNode.Attributes.GetNamedItem("valuetype").InnerText);
			VariantType leVauleDataType =(VariantType)System.Convert.ToInt32(lxMLNode.Attributes.GetNamedItem("valuedatatype").InnerText);
			// The element text is decoded by the stored data tag; for example, an Integer tag with
			// text 5 gives a boxed Int32 5. A null result, such as from an empty string, sets
			// IsNullValue.
			mvValue=DecodeValue(meOperator,meValueType,leVauleDataType,lxMLNode.InnerText);
			mbIsNull=(mvValue==null);		
		}

		string IXMLSerializer.Serialize()
		{
			// The valuedatatype comes from the value itself, not from AttributeType, so a null
			// value writes VariantType.Null with empty text and reloads as null.
			return "<condition attributename="+"\"" + System.Security.SecurityElement.Escape(msAttributeName) +"\""+ 
										" attributetype= "+"\"" + ((int)meAttributeType).ToString()+"\"" + 
										" operator="+"\""+((int)meOperator).ToString()+"\"" +
										" valuetype="+"\""+((int)meValueType).ToString()+"\"" +
										" valuedatatype = "+"\""+((int)this.GetVarType(mvValue)).ToString()+"\"" +
										" >"+this.EncodeValue(meOperator, meValueType,  mvValue) +
										"</condition>";
		}



		private object DecodeValue(ConditionOperatorEnum peOperator, ConditionFieldValueTypeEnum peValueType, VariantType peVauleDataType,string psEncodedValue)
		{
			object lvRetVal=null;
			string sString=string.Empty;

			lvRetVal = null;
			// Any value kind other than dcfvtValue returns the raw element text as a string, with
			// no decoding.
			if (peValueType != ConditionFieldValueTypeEnum.dcfvtValue)
			{
				lvRetVal = psEncodedValue;
				return lvRetVal;
			}
			
			// This range check depends on the enum's numeric order. Every operator declared
			// between dcoLastXDays and dcoOnOrBeforeXHours has its value dropped here and in
			// EncodeValue, so reordering ConditionOperatorEnum changes which operators keep a
			// value.
			if ((peOperator >= ConditionOperatorEnum.dcoLastXDays && peOperator <= ConditionOperatorEnum.dcoOnOrBeforeXHours))
			{
				lvRetVal = null;    
				return lvRetVal;
			}

			DbGenericDecoder loDecoder = new DbGenericDecoder();
			// Tags not listed here, including VariantType.Null, leave the result null.
			switch (peVauleDataType)
			{
				case VariantType.Short:
				case VariantType.Integer:
					// Short and Integer both come back as Int32, so an Int16 of 7 reloads as the
					// int 7 and is tagged Integer on the next save.
					lvRetVal = System.Convert.ToInt32(psEncodedValue);
					break;
				case VariantType.String:    
					// An empty string decodes to null, so a condition saved with an empty string
					// value reloads with IsNullValue true.
					if(string.IsNullOrEmpty(psEncodedValue))
						return lvRetVal;

					sString = psEncodedValue;
					// Escape sequences in the text are turned back by three DecodeString passes in
					// this fixed order, with the doubled backslash handled last.
					sString = loDecoder.DecodeString(sString,"\\n","\r");
					sString = loDecoder.DecodeString(sString,"\\t","\t");
					sString = loDecoder.DecodeString(sString,"\\\\","\\");
					lvRetVal = sString ;
					break;
				case VariantType.Boolean:
					lvRetVal=loDecoder.DecodeBoolean(psEncodedValue);
					break;
				case VariantType.Date:
					lvRetVal=loDecoder.DecodeDate (psEncodedValue);
					break;
				case VariantType.Decimal:
					lvRetVal=loDecoder.DecodeDecimal(psEncodedValue);
					break;
				case VariantType.Currency:
					lvRetVal=loDecoder.DecodeCurrency(psEncodedValue);
					break;
				case VariantType.Double:
					lvRetVal=loDecoder.DecodeDouble(psEncodedValue);
					break;
				case VariantType.Single:
					lvRetVal=loDecoder.DecodeSingle(psEncodedValue);
					break;
			}
			return lvRetVal;
		}


		private string EncodeValue(ConditionOperatorEnum peOperator, ConditionFieldValueTypeEnum peValueType,
						object pvValue)
		{
			string lsRetVal = String.Empty;    

			// Values for operators in this range are never written; the element text is left
			// empty.
			if ((peOperator >= ConditionOperatorEnum.dcoLastXDays && peOperator <= ConditionOperatorEnum.dcoOnOrBeforeXHours))
				return "";

			DbGenericEncoder encoder = new DbGenericEncoder();
			// Encoding follows the runtime type, not peValueType or AttributeType. A value of a
			// type GetVarType does not recognise, such as Int64, matches no case and writes empty
			// text.
			switch (this.GetVarType(pvValue))
			{
				case VariantType.Short:
				case VariantType.Integer:
					lsRetVal = System.Convert.ToInt32(pvValue).ToString();
					break;
				case VariantType.String:    
					lsRetVal = encoder.XmlEncodeString((string)pvValue);
					break;
				case VariantType.Boolean:
					lsRetVal=encoder.EncodeBoolean((bool)pvValue);
					break;
				case VariantType.Date:
					lsRetVal=encoder.EncodeDate((DateTime)pvValue);
					break;
				case VariantType.Decimal:
					lsRetVal=encoder.EncodeDecimal(pvValue);
					break;
				case VariantType.Currency:
					lsRetVal=encoder.EncodeCurrency((decimal)(pvValue));
					break;
				case VariantType.Double:
					lsRetVal=encoder.EncodeDouble((double)pvValue);
					break;
				case VariantType.Single:
					lsRetVal=encoder.EncodeSingle((float)pvValue);
					break;
			}
			return lsRetVal;
		}

		/// <summary>
		/// Maps the value's CLR type to a VariantType tag, checking types in a fixed order. Null
		/// and any type not listed give VariantType.Null, and Currency is never returned, so
		/// decimals are always tagged Decimal.
		/// </summary>
		private VariantType GetVarType(Object  pvValue)
		{
			VariantType lsRetVal = VariantType.Null;
			if(pvValue is System.Int16)
			{
				lsRetVal=VariantType.Short;
			}
			else if (pvValue is System.Int32)
			{
				lsRetVal=VariantType.Integer;
			}
			else if (pvValue is System.String)
			{
				lsRetVal=VariantType.String;
			}
			else if (pvValue is System.Boolean)
			{
				lsRetVal=VariantType.Boolean;
			}
			else if (pvValue is System.DateTime)
			{
				lsRetVal=VariantType.Date;
			}
			else if (pvValue is System.Decimal)
			{
				lsRetVal=VariantType.Decimal;
			}
			else if (pvValue is System.Double)
			{
				lsRetVal=VariantType.Double;
			}
			else if (pvValue is System.Single)
			{
				lsRetVal=VariantType.Single;
			}
			return lsRetVal;
		}
		#endregion
	}
}
