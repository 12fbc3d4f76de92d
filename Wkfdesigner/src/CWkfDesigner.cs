/*
 * Wraps two data providers, one from the caller's connector for workflow definitions and one from
 * a CATConnector for activity templates and categories, behind designer operations. Mount or
 * MountEx has to run first, because the other methods cast and call through moProvider and
 * moTemplateProvider. ImportWorkflowDefinition turns workflow XML into a new definition. It
 * rebuilds each activity from its template, gives every element a fresh GUID, and rewrites the
 * layout and transition endpoints to those GUIDs. ExportWorkflowDefinition writes the same element
 * names back out. Definitions and categories are cached on first read, and saves or deletes set
 * the cache to null so the next read reloads it.
 */
using System;
using Wkfdesigner;
using wkflib;
using WkfHelper;
using System.Collections.Generic;
using System.Xml;
using System.Text.RegularExpressions;
using System.Collections;


namespace Wkfdesigner
{
    /// <summary>
    /// Holds no state beyond the two providers and two lazily loaded collections, so one instance
    /// serves one mounted connection at a time.
    /// </summary>
    public class CWkfDesigner 
    {
        /// <summary>
        /// Category cache filled by ActivityCategories. SaveActivityCategory,
        /// DeleteActivityCategory and Unmount reset it to null so the next call reads it from the
        /// template provider again.
        /// </summary>
        CActivityCategoryCollection mcolActivityCategory;
        /// <summary>
        /// Definition cache filled by WorkflowDefinitions. SaveWorkflowDefinition,
        /// DeleteWorkflowDefinition and Unmount reset it to null.
        /// </summary>
        CWkfDefinitionCollection mcolWkfDefinitions;
        /// <summary>
        /// Provider built from the caller's connector. Definitions, activities built from
        /// templates, saves, publishes and definition deletes all go through it.
        /// </summary>
        IDataProvider moProvider;
        /// <summary>
        /// Provider built from a new CATConnector. Activity templates and activity categories are
        /// read, saved and deleted through it.
        /// </summary>
        IDataProvider moTemplateProvider;

        #region Administration
        /// <summary>
        /// Sets the error-handling locale only when psLocale is non-empty; an empty string keeps
        /// the current locale. The Length check means psLocale must not be null. Calling it again
        /// replaces both providers but leaves any cached collections in place.
        /// </summary>
        public void MountEx(IDPConnector poDPConnector, string psLocale)
        {
            if (psLocale.Length != 0)
            {
                Renrato.Common.modErrorHandling.SetLocale(psLocale);
            }
            wkfdp.CDataProvideClassFactory oFactory = new wkfdp.CDataProvideClassFactory();
            moProvider = oFactory.GetDataProvider(poDPConnector);
            CATConnector oConnector = new CATConnector();
            // The template provider comes from the same factory but is always bound to a fresh
            // CATConnector, whatever connector the caller passed.
            moTemplateProvider = oFactory.GetDataProvider(oConnector);
            oConnector = null;
            oFactory = null;
        }
        public void Mount(IDPConnector poDPConnector)
        {
            // Mount is MountEx with the locale fixed to "en-US".
            MountEx(poDPConnector, "en-US");
        }
        /// <summary>
        /// Drops both providers and both caches. Any method that calls through a provider
        /// afterwards fails until Mount or MountEx runs again.
        /// </summary>
        public void Unmount()
        {
            moProvider = null;
            moTemplateProvider = null;
            mcolActivityCategory = null;
            mcolWkfDefinitions = null;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Returns null when the text is not well-formed XML. Otherwise it builds the definition in
        /// a fixed order: header fields, parameters, activities, switches, then transitions.
        /// Transitions must come last because their from and to ids are resolved through the id map
        /// that activities and switches fill. Missing optional elements leave the definition's
        /// defaults. A present element with a missing attribute or non-numeric text throws instead.
        /// </summary>
        public CWkfDefinition ImportWorkflowDefinition(string psWkfDefinitionXML)
        {
            CWkfDefinition oWkfDefinition = null;
            CActivity oActivity = null;
            CSwitch oSwitch = null;
            CTransition oTransition = null;
            CParameter oParam = null;
            wkfDataTypeEnum enPropType = 0;
            string sValue = string.Empty;
            string sCondition = string.Empty;

            // Decodes stored property text for boolean, date and number property types.
            DbGenericDecoder oDecoder = new DbGenericDecoder();
            // Maps each element's XML id, lowercased, to the GUID of the object created for it.
            // Activities, switches and transitions share this one map, so two elements whose ids
            // differ only in case make Add throw ArgumentException. Looking up a key that is not
            // in the map returns null.
            System.Collections.Specialized.OrderedDictionary colMapGUID = new System.Collections.Specialized.OrderedDictionary();
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, external DTDs and entities are not fetched while the document
            // loads.
            xmlDoc.XmlResolver = null;
            bool bIsParsing = false;

	        try
	        {			
		        // Any load exception is swallowed; the flag below turns it into a null return.
		        xmlDoc.LoadXml(psWkfDefinitionXML); 
		        bIsParsing =true;   
            }
	        catch( Exception )
	        {			
		        bIsParsing =false;
	        }
	        if( !bIsParsing )
	        {
		        return oWkfDefinition;			
	        }

            // Create worklow deifnition
            CWkfDefinition oDef = new CWkfDefinition();

            // The leading // finds the first workflow/name anywhere in the document, so the
            // workflow element need not be the root.
            XmlNode oNode = xmlDoc.SelectSingleNode("//workflow/name");
            if (oNode!=null)
            {
                oDef.Name = oNode.InnerText;
            }
	        oNode = xmlDoc.SelectSingleNode("//workflow/description");
            if (oNode!=null)
            {
		        oDef.Description = oNode.InnerText;
            }
	        oNode= xmlDoc.SelectSingleNode("//workflow/duration");
            if (oNode!=null)
            {
                // When a duration element is present it needs a numeric durationtype attribute.
                // Without one, GetNamedItem returns null and reading InnerText throws.
                oDef.SetDuration(Convert.ToInt32(oNode.InnerText), (wkfDurationUnitsEnum)(Convert.ToInt32(oNode.Attributes.GetNamedItem("durationtype").InnerText)));
            }
	        oNode= xmlDoc.SelectSingleNode("//workflow/accesslevel");
            if (oNode!=null)
            {
		        // Access level and the other enum fields are cast from integers without range
		        // checks, so an undefined number is stored as is.
		        oDef.AccessLevel = (wkfAccessLevelEnum)(Convert.ToInt32(oNode.InnerText));
            }
	        oNode = xmlDoc.SelectSingleNode("//workflow/creator");
            if (oNode!=null)
            {
                oDef.CreatorName = oNode.InnerText;
		        // A creator element must carry both creatortype and id attributes, for the same
		        // reason as durationtype above.
		        oDef.CreatorType = oNode.Attributes.GetNamedItem("creatortype").InnerText;
		        oDef.CreatorID = oNode.Attributes.GetNamedItem("id").InnerText;
            }
            oNode = xmlDoc.SelectSingleNode("//workflow/layout");
            if (oNode!=null)
            {
                oDef.Layout = oNode.InnerText;
            }

            // Working copy of the layout. Each activity, switch and transition replaces its XML id
            // here with its new GUID, and the result is written back at the end.
            string sLayout = oDef.Layout;

	        //*****************************************
	        //*
	        //*	Setup Parameters
	        //*
	        //*****************************************
	        XmlNodeList oNodeList= xmlDoc.SelectNodes("//workflow/parameters/parameter");
            if (oNodeList!=null)
            {
		        int count = oNodeList.Count;
                string sRequired = string.Empty;

		        // One-based count with Item(i-1) visits every parameter node in document order.
		        for(int i=1;i<=count;i++)
		        {					 
                    oNode = oNodeList.Item(i-1);
			        oParam = new CParameter();

			        IEnumerator enumerator= oNode.ChildNodes.GetEnumerator();

			        // Child elements are matched by name in any order. Unknown names are ignored,
			        // and a repeated name keeps the last value.
			        while (enumerator.MoveNext())
			        {
				        XmlNode currNode= (XmlNode)(enumerator.Current);

				        switch (currNode.Name)
				        {
					        case "name":
						        oParam.Name = currNode.InnerText;
						        break;
					        case "displayname":
						        oParam.DisplayName = currNode.InnerText;
						        break;
					        case "parametertype":
						        oParam.ParameterType = (wkfParameterTypeEnum)(Convert.ToInt32(currNode.InnerText));
						        break;
					        case "datatype":
						        oParam.Datatype = (wkfDataTypeEnum)(Convert.ToInt32(currNode.InnerText));
						        break;
					        case "lookuptypecode":
						        oParam.LookupTypeCode = currNode.InnerText;					
						        break;
					        case "required":
						        sRequired = currNode.InnerText;
						        // Only the trimmed text "-1" sets Required. For example "1" or
						        // "true" both give false, so the exporter's boolean encoding must
						        // agree with this check for round trips to keep the flag.
						        oParam.Required = (sRequired.Trim() == "-1") ? true : false;						
						        break;
				        }			
			        }
			        // Each parameter element is added even when it has no name child.
			        oDef.Parameters.Add(oParam);
			        oParam = null;
		        }
	        }	
	        oNodeList = null;

	        //*****************************************
	        //*
	        //*	Setup Activities
	        //*
	        //*****************************************
	        oNodeList = xmlDoc.SelectNodes("//workflow/activities/activity");
            if (oNodeList!=null)
            {
		        int count= oNodeList.Count;
		        for (int i=1;i<=count;i++)
		        {
                    oNode = oNodeList.Item(i-1);
			        // The activity is created from the template whose id is the classid attribute,
			        // so its property set comes from that template. The attribute is also copied
			        // to ClassID because export writes it back from there.
			        oActivity= CreateActivity(oNode.Attributes.GetNamedItem("classid").InnerText);
			        oActivity.ClassID = oNode.Attributes.GetNamedItem("classid").InnerText;

			        IEnumerator enumerator = oNode.ChildNodes.GetEnumerator();
			
			        while (enumerator.MoveNext())
			        {
				        XmlNode childNode= ((XmlNode)(enumerator.Current));
				        switch (childNode.Name)
				        {
					        case "activitypositionmask":
						        oActivity.ActivityPositionMask = Convert.ToInt32(childNode.InnerText);
						        break;
                            case "displayname":
						        oActivity.DisplayName = childNode.InnerText;
						        break;
					        case "description":
						        oActivity.Description = childNode.InnerText;
						        break;
					        case "subject":
						        oActivity.Subject = childNode.InnerText;
						        break;
				            case "note":
						        oActivity.Note = childNode.InnerText;
						        break;
					        case "priority":
						        oActivity.Priority = (wkfPriorityEnum)(Convert.ToInt32(childNode.InnerText));
						        break;
					        case "duration":
						        // Duration, start time and timeout each need their unit attribute
						        // (durationtype, starttimetype, timeouttype) as an integer unit
						        // code.
						        oActivity.SetDuration(Convert.ToInt32(childNode.InnerText), (wkfDurationUnitsEnum)(Convert.ToInt32(childNode.Attributes.GetNamedItem("durationtype").InnerText)));
						        break;
					        case "starttime":
						        oActivity.SetStartTime(Convert.ToInt32(childNode.InnerText), (wkfDurationUnitsEnum)(Convert.ToInt32(childNode.Attributes.GetNamedItem("starttimetype").InnerText)));
						        break;
    				        case "timeout":
						        oActivity.SetTimeout(Convert.ToInt32(childNode.InnerText), (wkfDurationUnitsEnum)(Convert.ToInt32(childNode.Attributes.GetNamedItem("timeouttype").InnerText)));
						        break;
					        case "properties":
						        
                                // Each property element must carry numeric propertytype and name
                                // attributes. propertytype is read before the name is checked, so
                                // a bad type throws even for a property the activity lacks.
                                IEnumerator propern = childNode.ChildNodes.GetEnumerator();
						        while (propern.MoveNext())
						        {
							        XmlNode xmlPropNode= (XmlNode)(propern.Current);
							        enPropType = (wkfDataTypeEnum)(Convert.ToInt32(xmlPropNode.Attributes.GetNamedItem("propertytype").InnerText));
							        sValue = xmlPropNode.InnerText;
								
							        // Only properties the template already defined are set. A
							        // property name the template lacks is silently dropped.
							        if(oActivity.Properties.Exist(xmlPropNode.Attributes.GetNamedItem("name").InnerText))
							        {
							           switch(enPropType)
							           {
								        case wkfDataTypeEnum.dtBoolean:
                                            // An empty value keeps the template's value rather
                                            // than clearing it. The same holds for dates, numbers
                                            // and integers, but not for text.
                                            if (sValue.Length != 0)
                                            {
									           oActivity.Properties.Item(xmlPropNode.Attributes.GetNamedItem("name").InnerText).Value = oDecoder.DecodeBoolean(sValue);
                                            }
                                                break;
							            case wkfDataTypeEnum.dtDate:
							            case wkfDataTypeEnum.dtTime:
                                            if (sValue.Length != 0)
                                            {
    									       oActivity.Properties.Item(xmlPropNode.Attributes.GetNamedItem("name").InnerText).Value = oDecoder.DecodeDate(sValue);
                                            }
        								    break;
							            // Date-time goes through the same DecodeDate as date and
							            // time.
							            case wkfDataTypeEnum.dtDateTime:
                                            if (sValue.Length != 0)
                                            {
     									       oActivity.Properties.Item(xmlPropNode.Attributes.GetNamedItem("name").InnerText).Value = oDecoder.DecodeDate(sValue);
                                            }
							                break;
							            case wkfDataTypeEnum.dtText:
							            case wkfDataTypeEnum.dtLookup:
								            // Turns the four-character literal \r\n back into a
								            // real line break, reversing what export does. Empty
								            // text is assigned, so it overwrites the template
								            // value.
								            sValue = sValue.Replace("\\r\\n", System.Environment.NewLine);
									        oActivity.Properties.Item(xmlPropNode.Attributes.GetNamedItem("name").InnerText).Value = sValue;
									        break;
    							        case wkfDataTypeEnum.dtNumber:
                                            if (sValue.Length != 0)
                                            {
                                                double dVal = 0;
                                                // Text that parses as a number in the current
                                                // culture is stored through DecodeDouble, which
                                                // decodes the original string rather than dVal. Text
                                                // that does not parse is stored as the raw string.
                                                // For example, "abc" becomes the string "abc".
                                                if (Double.TryParse(sValue, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.CurrentCulture.NumberFormat, out dVal))
                                                {
                                                    oActivity.Properties.Item(xmlPropNode.Attributes.GetNamedItem("name").InnerText).Value = oDecoder.DecodeDouble(sValue);
                                                }
                                                else
                                                {
                                                    oActivity.Properties.Item(xmlPropNode.Attributes.GetNamedItem("name").InnerText).Value = sValue;
                                                }
                                            }
							                break;
    							        case wkfDataTypeEnum.dtInteger:
                                            if (sValue.Length != 0)
                                            {
     
                                                double dVal = 0;
                                                // Integers are parsed as double in the current
                                                // culture and then rounded by Convert.ToInt32 to the
                                                // nearest even number. For example, "2.5" gives 2
                                                // and "3.5" gives 4, and a value outside the Int32
                                                // range throws OverflowException. Text that does not
                                                // parse is stored as the raw string.
                                                if (Double.TryParse(sValue, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.CurrentCulture.NumberFormat, out dVal))
                                                {
                                                    oActivity.Properties.Item(xmlPropNode.Attributes.GetNamedItem("name").InnerText).Value = Convert.ToInt32(dVal);
                                                }
                                                else
                                                {
                                                    oActivity.Properties.Item(xmlPropNode.Attributes.GetNamedItem("name").InnerText).Value = sValue;
                                                }
                                            }
									        break;
								        default:
								            // Any other property type is handled like text.
								            sValue = sValue.Replace("\\r\\n", System.Environment.NewLine);
									        oActivity.Properties.Item(xmlPropNode.Attributes.GetNamedItem("name").InnerText).Value = sValue;
									        break;
							        }
						        }
						        }
						        break;
				        }
			        }
			        oDef.Activities.Add(oActivity);
			       
			        // The key is lowercased, so transition endpoints match ids regardless of case.
			        colMapGUID.Add(oNode.Attributes.GetNamedItem("id").InnerText.ToLower(), oActivity.GUID);

			        // Replace is case-sensitive and replaces every occurrence of the id text
			        // anywhere in the layout string, not just whole ids.
			        sLayout  = sLayout.Replace(oNode.Attributes.GetNamedItem("id").InnerText, oActivity.GUID);		   
			        oActivity = null;
		        }
	        }	

	        //*****************************************
	        //*
	        //*	Setup Switches
	        //*
	        //*****************************************
	         oNodeList = xmlDoc.SelectNodes("//workflow/switches/switch");
            if (oNodeList!=null)
            {
		        int count= oNodeList.Count;
		        for (int i=1;i<=count;i++)
		        {
                    oNode = oNodeList.Item(i-1);
			        // Switches take only displayname and switchtype from their children; other
			        // children are ignored.
			        oSwitch = new CSwitch();
			
			        IEnumerator enumerator = oNode.ChildNodes.GetEnumerator();
			        while (enumerator.MoveNext())
			        {
				        XmlNode childNode= (XmlNode)(enumerator.Current);
                         switch (childNode.Name)
                        {
					        case "displayname":
						        oSwitch.DisplayName = childNode.InnerText;
                                break;
					        case "switchtype":
						        oSwitch.SwitchType = (CSwitch.EnumSwitchType)(Convert.ToInt32(childNode.InnerText));
                                break;
				        }
			        }

			        oDef.Switches.Add(oSwitch);

			        // Switch ids go into the same map as activity ids, so a switch id equal to an
			        // activity id, ignoring case, throws here.
			        colMapGUID.Add(oNode.Attributes.GetNamedItem("id").InnerText.ToLower(), oSwitch.GUID);

			        sLayout  = sLayout.Replace(oNode.Attributes.GetNamedItem("id").InnerText, oSwitch.GUID);
			
			        oSwitch = null;
                }
            }


	        //*****************************************
	        //*
	        //*	Setup Transitions
	        //*
	        //*****************************************

	        oNodeList = xmlDoc.SelectNodes("//workflow/transitions/transition");
            if (oNodeList!=null)
            {
		        int count= oNodeList.Count;
		        for (int i=1;i<=count;i++)
		        {
                    oNode = oNodeList.Item(i-1);
			        oTransition = new CTransition();
			        // Reset for each transition, so one without a condition element gets an empty
			        // condition instead of the previous transition's.
			        sCondition = string.Empty;
			
			        IEnumerator enumerator = oNode.ChildNodes.GetEnumerator();
			        while (enumerator.MoveNext())
			        {
				        XmlNode childNode= (XmlNode)(enumerator.Current);
                        switch (childNode.Name)
                        {
					        case "from":
						        // The endpoint id is resolved through the map. An id not mapped so
						        // far yields a null GUID instead of an error. The nodetype
						        // attribute is required and numeric.
						        oTransition.SetFromNode((string)(colMapGUID[(childNode.InnerText.ToLower())]), (WkfHelper.EnumNodeType)(Convert.ToInt32(childNode.Attributes.GetNamedItem("nodetype").InnerText)));
						        break;
					        case "to":
						        oTransition.SetToNode((string)(colMapGUID[(childNode.InnerText.ToLower())]), (WkfHelper.EnumNodeType)(Convert.ToInt32(childNode.Attributes.GetNamedItem("nodetype").InnerText)));
						        break;
					        case "condition":
						        sCondition = childNode.InnerText;
						        break;
				        }
			        }

			        oDef.Transitions.Add(oTransition);
			        oTransition.Condition= sCondition;

			        // Transition ids are mapped and replaced in the layout too, so layout
			        // references to transitions point at the new GUIDs.
			        colMapGUID.Add(oNode.Attributes.GetNamedItem("id").InnerText.ToLower(), oTransition.GUID);
			        sLayout  = sLayout.Replace(oNode.Attributes.GetNamedItem("id").InnerText, oTransition.GUID);			        

			        oTransition = null;
		        }
            }

	        // Writes the layout back with every replaced id now pointing at a new GUID.
	        oDef.Layout = sLayout;

	        return (oDef);
        }
        /// <summary>
        /// Returns null, not an empty string, for a null definition or one with unsaved changes, so
        /// a definition must be saved before export. Ids are written as current GUIDs. Import maps
        /// these to fresh GUIDs, so reimporting makes a copy with new identities. Text fields go
        /// into CDATA sections; creator fields and property values are entity-escaped.
        /// </summary>
        public string ExportWorkflowDefinition(CWkfDefinition poWkfDefinition)
        {
            string sXmlDefinition = string.Empty;
            string sPropVal = string.Empty;
            // Overrides the empty-string start so both early returns give null.
            sXmlDefinition = null;

            if (poWkfDefinition == null)
            {
                return sXmlDefinition;
            }

            if (poWkfDefinition.IsDirty)
            {
                return sXmlDefinition;
            }

            DbGenericEncoder oEncoder = new DbGenericEncoder();
            System.Text.StringBuilder strXMLDef = new System.Text.StringBuilder();

            strXMLDef.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>" + System.Environment.NewLine);
	        // The version attribute is written here, but import does not read it.
	        strXMLDef.Append("<workflow version=\"2.0\">" + System.Environment.NewLine);
    	
	        strXMLDef.Append("<name><![CDATA[" + poWkfDefinition.Name + "]]></name>" + System.Environment.NewLine);
	        strXMLDef.Append("<description><![CDATA[" + poWkfDefinition.Description + "]]></description>" + System.Environment.NewLine);
	        strXMLDef.Append("<duration durationtype=\"" + ((int)poWkfDefinition.DurationUnit).ToString() + "\" >" + (poWkfDefinition.Duration) + "</duration>");
            strXMLDef.Append("<accesslevel>" + ((int)(poWkfDefinition.AccessLevel)).ToString() + "</accesslevel>");
	        // SecurityElement.Escape replaces <, >, &, " and ' with entities, so these values are
	        // safe inside attributes and text.
	        strXMLDef.Append("<creator id=\"" + System.Security.SecurityElement.Escape(poWkfDefinition.CreatorID) + "\" creatortype=\"" + System.Security.SecurityElement.Escape(poWkfDefinition.CreatorType) + "\" >" + System.Security.SecurityElement.Escape(poWkfDefinition.CreatorName) + "</creator>");
                        
	        strXMLDef.Append("<layout><![CDATA[" + poWkfDefinition.Layout + "]]></layout>" + System.Environment.NewLine);
    	
	        //***************************************************************
	        //*
	        //*	Add Parameters
	        //*
	        //***************************************************************
	        strXMLDef.Append("<parameters>" + System.Environment.NewLine);
	        foreach(CParameter currParam in poWkfDefinition.Parameters)
	        {
		        strXMLDef.Append("<parameter>" + System.Environment.NewLine);
		        strXMLDef.Append("<name><![CDATA[" + currParam.Name + "]]></name>" + System.Environment.NewLine);
		        strXMLDef.Append("<displayname><![CDATA[" + currParam.DisplayName + "]]></displayname>" + System.Environment.NewLine);
		        strXMLDef.Append("<parametertype>" + ((int)(currParam.ParameterType)).ToString() + "</parametertype>" + System.Environment.NewLine);
		        strXMLDef.Append("<datatype>" + ((int)(currParam.Datatype)).ToString() + "</datatype>" + System.Environment.NewLine);
                strXMLDef.Append("<lookuptypecode>" + currParam.LookupTypeCode + "</lookuptypecode>" + System.Environment.NewLine);
                // Import treats only "-1" as true, so this encoder's true value must be "-1" for
                // Required to survive a round trip.
                strXMLDef.Append("<required>" + oEncoder.EncodeBoolean(currParam.Required) + "</required>" + System.Environment.NewLine);
		        strXMLDef.Append("</parameter>" + System.Environment.NewLine);
	        }
	        strXMLDef.Append("</parameters>" + System.Environment.NewLine);

	        //***************************************************************
	        //*
	        //*	Add Activities
	        //*
	        //***************************************************************
	        strXMLDef.Append("<activities>" + System.Environment.NewLine);
	        foreach(CActivity currActivity in poWkfDefinition.Activities)
	        {
		        // classid lets import rebuild the activity from the same template, and the GUID
		        // becomes the id that layout and transitions refer to.
		        strXMLDef.Append("<activity classid=\"" + currActivity.ClassID +  "\" id=\"" + currActivity.GUID + "\" >" + System.Environment.NewLine);
                strXMLDef.Append("<activitypositionmask>" + (currActivity.ActivityPositionMask).ToString() + "</activitypositionmask>");
                // Import has no case for activitytype, so this value is not read back.
                strXMLDef.Append("<activitytype>" + ((int)currActivity.ActivityType).ToString() + "</activitytype>");
		        strXMLDef.Append("<description><![CDATA[" + currActivity.Description + "]]></description>" + System.Environment.NewLine);
		        strXMLDef.Append("<displayname><![CDATA[" + currActivity.DisplayName + "]]></displayname>" + System.Environment.NewLine);
		        strXMLDef.Append("<subject><![CDATA[" + currActivity.Subject + "]]></subject>" + System.Environment.NewLine);
                strXMLDef.Append("<note><![CDATA[" + currActivity.Note + "]]></note>" + System.Environment.NewLine);
		        strXMLDef.Append("<priority>" + ((int)(currActivity.Priority)).ToString() + "</priority>" + System.Environment.NewLine);
		        strXMLDef.Append("<duration durationtype=\"" + ((int)(currActivity.DurationUnit)).ToString() + "\" >" + currActivity.Duration + "</duration>" + System.Environment.NewLine);
		        strXMLDef.Append("<starttime starttimetype=\"" + ((int)(currActivity.StartTimeUnit)).ToString() + "\" >" + currActivity.StartTime + "</starttime>" + System.Environment.NewLine);
		        strXMLDef.Append("<timeout timeouttype=\"" + ((int)(currActivity.TimeoutUnit)).ToString() + "\" >" + currActivity.Timeout + "</timeout>" + System.Environment.NewLine);
		        strXMLDef.Append("<properties>");
		
                // Each property is encoded by its declared data type, which is written as
                // propertytype so import can pick the matching decoder.
                foreach (CActivityProperty oProp in currActivity.Properties)
                {
                    switch (oProp.Datatype)
                    {
                        case wkfDataTypeEnum.dtBoolean:
                            // A null value gives false through Convert.ToBoolean.
                            sPropVal= oEncoder.EncodeBoolean(Convert.ToBoolean(oProp.Value));
                            break;
                            
                        case wkfDataTypeEnum.dtDate:
                            // Dates go through a string and are parsed with the current culture. A
                            // null value becomes an empty string, which DateTime.Parse rejects
                            // with FormatException.
                            sPropVal = oEncoder.EncodeDate(DateTime.Parse(Convert.ToString(oProp.Value)));
                            break;
                            
                        case wkfDataTypeEnum.dtTime:
                        case wkfDataTypeEnum.dtDateTime:
                            // Time and date-time values are converted directly; a null value
                            // becomes DateTime.MinValue.
                            sPropVal = oEncoder.EncodeDate(Convert.ToDateTime(oProp.Value));
					        break;
					        
                        case wkfDataTypeEnum.dtText:
								// Line breaks become the literal \r\n so the value stays on one
								// line; import turns them back.
								sPropVal = Convert.ToString(oProp.Value).Replace(System.Environment.NewLine, "\\r\\n");
					            break;
					           
                        case wkfDataTypeEnum.dtLookup:
								sPropVal = Convert.ToString(oProp.Value).Replace(System.Environment.NewLine, "\\r\\n");
					            break;
					           
                        case wkfDataTypeEnum.dtNumber:
								sPropVal = oEncoder.EncodeDouble(Convert.ToDouble(oProp.Value));
					            break;
					           
                        case wkfDataTypeEnum.dtInteger:
								// Integers are written in plain ToString form, which import parses
								// back with the current culture.
								sPropVal = Convert.ToString(oProp.Value);
					            break;
					           
                        default:
								sPropVal = Convert.ToString(oProp.Value).Replace(System.Environment.NewLine, "\\r\\n");
					            break;    
                    }
                    // The encoded value is escaped here, after encoding, while the property name
                    // is written into its attribute unchanged.
                    strXMLDef.Append("<property name=\"" + oProp.Name + "\" propertytype=\"" + ((int)oProp.Datatype).ToString() + "\" >" + System.Security.SecurityElement.Escape(sPropVal) + "</property>" + System.Environment.NewLine);   
                }
		        strXMLDef.Append("</properties>" + System.Environment.NewLine);
		        
		        strXMLDef.Append("</activity>" + System.Environment.NewLine);

	        }
	        strXMLDef.Append("</activities>" + System.Environment.NewLine);

	        //***************************************************************
	        //*
	        //*	Add Switches
	        //*
	        //***************************************************************
	        strXMLDef.Append("<switches>" + System.Environment.NewLine);
	        foreach(CSwitch currSwitch in poWkfDefinition.Switches)
	        {			
		        // Switch ids are their GUIDs, matching what transitions write in from and to.
		        strXMLDef.Append("<switch id=\"" + currSwitch.GUID + "\">" + System.Environment.NewLine);
		        strXMLDef.Append("<displayname><![CDATA[" + currSwitch.DisplayName  + "]]></displayname>" + System.Environment.NewLine);
		        strXMLDef.Append("<switchtype>" + ((int)(currSwitch.SwitchType)).ToString() + "</switchtype>" + System.Environment.NewLine);
		        strXMLDef.Append("</switch>" + System.Environment.NewLine);
	        }
	        strXMLDef.Append("</switches>" + System.Environment.NewLine);


	        //***************************************************************
	        //*
	        //*	Add Transitions
	        //*
	        //***************************************************************
	        strXMLDef.Append("<transitions>" + System.Environment.NewLine);
	        foreach(CTransition currTransition in poWkfDefinition.Transitions)
	        {			
		        strXMLDef.Append("<transition id=\"" + currTransition.GUID+  "\">" + System.Environment.NewLine);
		        // Endpoints are written as GUIDs. On import these match the activity and switch
		        // ids exported above and resolve through the id map.
		        strXMLDef.Append("<from nodetype=\"" + ((int)(currTransition.FromNodeType)).ToString() + "\"><![CDATA[" + currTransition.FromNodeGUID + "]]></from>" + System.Environment.NewLine);
		        strXMLDef.Append("<to nodetype=\"" + ((int)(currTransition.ToNodeType)).ToString() + "\"><![CDATA[" + currTransition.ToNodeGUID + "]]></to>" + System.Environment.NewLine);
		        strXMLDef.Append("<condition><![CDATA[" + currTransition.Condition + "]]></condition>" + System.Environment.NewLine);
		        strXMLDef.Append("</transition>" + System.Environment.NewLine);
	        }

	        strXMLDef.Append("</transitions>" + System.Environment.NewLine);

	        strXMLDef.Append("</workflow>");

            return strXMLDef.ToString();
        }
        /// <summary>
        /// Loads all definitions on the first call, with an empty query, and returns the cached
        /// collection after that until a save or delete resets it.
        /// </summary>
        public CWkfDefinitionCollection WorkflowDefinitions()
        {
            CLoadFilterArg olf = null;
            if (mcolWkfDefinitions == null)
            {
                mcolWkfDefinitions = new CWkfDefinitionCollection();
                olf = new CLoadFilterArg();
                olf.Query = new CQuery();
                ((WkfHelper.ISerializable)mcolWkfDefinitions).Deserialize((WkfHelper.IWkfDataHandler)moProvider, olf);
                olf = null;
            }
            return (mcolWkfDefinitions);
        }
        /// <summary>
        /// Loaded from the template provider with a filter that has no query set, and cached until
        /// a category save or delete.
        /// </summary>
        public CActivityCategoryCollection ActivityCategories()
        {
            CLoadFilterArg olf = null;
	        if (mcolActivityCategory == null)
	        {
                mcolActivityCategory = new CActivityCategoryCollection();
            	olf = new CLoadFilterArg();
		        ((WkfHelper.ISerializable)mcolActivityCategory).Deserialize((WkfHelper.IWkfDataHandler)moTemplateProvider, olf);
		        olf = null;
	        }
	        return(mcolActivityCategory);
        }
        /// <summary>
        /// Looks up the template by id, moves to its first row and loads it read-only from the
        /// template provider. It then builds a new activity through the main provider from that
        /// template. Unlike ActivityTemplateByID, this method has no check for a missing row.
        /// </summary>
        public CActivity CreateActivity(string psActivityTemplate)
        {
            WkfHelper.IListIterator olist = ((WkfHelper.IActivityTemplateDP)((WkfHelper.IWkfDataHandler)moTemplateProvider).GetDataSource(WkfHelper.DataSourceEnum.dsActivityTemplate)).GetTemplateByID(psActivityTemplate);

	        // Reset then GetNext positions the iterator on the first row before CurrentItem reads
	        // it.
	        olist.Reset();
	        olist.GetNext();

            CLoadFromDataset oldfd = new CLoadFromDataset();
	        oldfd.EditMode = wkfEditModeEnum.emReadOnly;
	        oldfd.ListItem = olist.CurrentItem();

	        CActivityTemplate tmpTemplate = new CActivityTemplate();
	        ((WkfHelper.ISerializable)tmpTemplate).Deserialize((WkfHelper.IWkfDataHandler)moTemplateProvider, oldfd);
	        oldfd = null;
            

            //CActivity
            CLoadFromTemplate oTemplateArg = new CLoadFromTemplate();
	        oTemplateArg.Template = tmpTemplate;
	        tmpTemplate = null;

	        CActivity oActivity = new CActivity();
	        ((WkfHelper.ISerializable)oActivity).Deserialize((WkfHelper.IWkfDataHandler)moProvider, oTemplateArg);
	        oTemplateArg = null;

            return (oActivity);
            
        }

        /// <summary>
        /// Saves the category and resets the category cache. The return value is the category's
        /// Name, not an id.
        /// </summary>
        public string SaveActivityCategory(CActivityCategory pCategory)
        {
            ((WkfHelper.ISerializable)pCategory).Serialize((WkfHelper.IWkfDataHandler)moTemplateProvider, true);
	        mcolActivityCategory = null;
	        return (pCategory.Name);
        }
        public bool DeleteActivityCategory(string psCategoryID)
        {
            // The cache is reset whatever Delete returns.
            bool b = ((WkfHelper.IActivityCategoryDP)((WkfHelper.IWkfDataHandler)moTemplateProvider).GetDataSource(WkfHelper.DataSourceEnum.dsActivityCategory)).Delete(psCategoryID);
	        mcolActivityCategory = null;
            return (b);
        }
        /// <summary>
        /// Loads every template matching the id into a collection and returns the first one, or
        /// null when none match.
        /// </summary>
        public CActivityTemplate ActivityTemplateByID(string psClassID)
        {
            CActivityTemplateCollection oColl = new CActivityTemplateCollection();
            CLoadFromList oCollArg = new CLoadFromList();
            WkfHelper.IActivityTemplateDP otmp = null;
            CActivityTemplate oTemplate = null;

            otmp = (WkfHelper.IActivityTemplateDP)(((WkfHelper.IWkfDataHandler)moTemplateProvider).GetDataSource(WkfHelper.DataSourceEnum.dsActivityTemplate));
	        oCollArg.List = otmp.GetTemplateByID(psClassID);

	        ((WkfHelper.ISerializable)oColl).Deserialize((WkfHelper.IWkfDataHandler)moTemplateProvider, oCollArg);
	        oCollArg = null;
	        otmp = null;
            if (oColl.Count > 0)
            {
                oTemplate = (oColl.Item(0));
            }
	        return (oTemplate);
        }
        /// <summary>
        /// Returns a fresh, uncached collection of the templates in the given category on every
        /// call.
        /// </summary>
        public CActivityTemplateCollection ActivityTemplates(string psCategoryID)
        {
            CActivityTemplateCollection oCollection = new CActivityTemplateCollection();

            WkfHelper.IActivityTemplateDP oDP = null;
            CLoadFromList oLoad = new CLoadFromList();

            oDP = (WkfHelper.IActivityTemplateDP)(((WkfHelper.IWkfDataHandler)moTemplateProvider).GetDataSource(WkfHelper.DataSourceEnum.dsActivityTemplate));
            oLoad.List = oDP.GetTemplateByCategory(psCategoryID);
            ((WkfHelper.ISerializable)oCollection).Deserialize((WkfHelper.IWkfDataHandler)moTemplateProvider, oLoad);

            return (oCollection);
        }
        /// <summary>
        /// No template cache exists, so nothing needs resetting after the save; the template's Name
        /// is returned.
        /// </summary>
        public string SaveActivityTemplate(CActivityTemplate pActivityTemplate)
        {
            ((WkfHelper.ISerializable)pActivityTemplate).Serialize((WkfHelper.IWkfDataHandler)moTemplateProvider, true);
	        return (pActivityTemplate.Name);
        }
        public bool DeleteActivityTemplate(string psActivityTemplateID)
        {
            return (((WkfHelper.IActivityTemplateDP)((WkfHelper.IWkfDataHandler)moTemplateProvider).GetDataSource(WkfHelper.DataSourceEnum.dsActivityTemplate)).Delete(psActivityTemplateID));
        }
        /// <summary>
        /// Serializes inside a provider session. On any exception the session ends with false and
        /// the same exception is rethrown. Only after success does it end with true and reset the
        /// definitions cache. The same instance that was passed in is returned.
        /// </summary>
        public CWkfDefinition SaveWorkflowDefinition(CWkfDefinition pWkfDefinition)
        {
            WkfHelper.IWkfDataHandler oSA = null;
            WkfHelper.ISerializable oSersble = pWkfDefinition;
	        oSA = (WkfHelper.IWkfDataHandler)(moProvider);
	        oSA.StartSession();
	        try
	        {
	            oSersble.Serialize((WkfHelper.IWkfDataHandler)moProvider, true);
	        }
	        catch
	        {
	            oSA.EndSession(false);
	            throw;
	        }
	        oSA.EndSession(true);
            CWkfDefinition oDef = (pWkfDefinition);
            oSersble = null;
            mcolWkfDefinitions = null;
            return (oDef);
        }

        /// <summary>
        /// Each check below calls RaiseError with a code and then returns false. A definition with
        /// no activities is first saved in the testing state and then rejected. Composite
        /// activities need THRESHOLD, MAX_RESOURCE_TO_BE_ALLOCATED, MIN_RESPONSE_TO_RECEIVE and
        /// ROLE. Atomic activities need ROLE only when TRIGGER exists and equals 0. Other activity
        /// types are not checked. The first failing activity stops the loop. Only when every check
        /// passes is the state set to published and the definition serialized, without the session
        /// wrapper SaveWorkflowDefinition uses.
        /// </summary>
        public bool PublishWkfDefinition(CWkfDefinition pWkfDefinition)
        {
            bool b = false;
            int threshold = 0;
            int minResponse = 0;
            int maxResponse = 0;
            WkfHelper.ISerializable oSerial = pWkfDefinition;

	        if (oSerial.IsDirty) 
	        {
		        oSerial = null;
                Renrato.Common.modErrorHandling.RaiseError(8227, "CWkfDesigner:PublishWkfDefinition Function");
        		return b;
	        }
            
            if (pWkfDefinition.Activities.Count == 0)
	        {
		        // This save happens before the error is raised, so the testing state is stored
		        // even though publishing fails.
		        pWkfDefinition.State = wkfWorkflowStateEnum.wsTesting;			
		        oSerial.Serialize((WkfHelper.IWkfDataHandler)moProvider, true);
                Renrato.Common.modErrorHandling.RaiseError(8228, "CWkfDesigner:PublishWkfDefinition Function");
		        return b;
	        }


            CActivityPropertyCollection oProps = null;
            object propValue = null;

                
            foreach (CActivity oActive in pWkfDefinition.Activities)
            {
                oProps = oActive.Properties;

			    if (oActive.ActivityType == wkfActivityTypeEnum.atComposite)
			    {
				    //*****************************************
				    //*
				    //*	THRESHOLD
				    //*
				    //*****************************************					                    
                    if (oProps.Item("THRESHOLD").IsNullValue)
                    {
                        Renrato.Common.modErrorHandling.RaiseError(8221, "CWkfDesigner:PublishWkfDefinition", new string[] { oProps.Item("THRESHOLD").DisplayName, oActive.DisplayName });
                        return (b);
                    }

					propValue = System.Convert.ToString(oProps.Item("THRESHOLD").Value).Trim();

					// One to three digits followed by % are taken as the number before the sign.
					// For example, "75%" gives 75. Anything else, such as "1000%", goes to the
					// cast, which succeeds only when Value holds a boxed int; otherwise it throws
					// InvalidCastException.
					if (Regex.IsMatch((string)propValue, @"^\d{1,3}%$"))
					{
						threshold = Convert.ToInt32(((string)propValue).Substring(0, ((string)propValue).Length - 1));
					}
					else
					{
						threshold =  (int)oProps.Item("THRESHOLD").Value;
					}                    
 

				    //*****************************************
				    //*
				    //*	MAX_RESOURCE_TO_BE_ALLOCATED
				    //*
				    //*****************************************
                    if (oProps.Item("MAX_RESOURCE_TO_BE_ALLOCATED").IsNullValue)
                    {
                        Renrato.Common.modErrorHandling.RaiseError(8221, "CWkfDesigner:PublishWkfDefinition", new string[] { oProps.Item("MAX_RESOURCE_TO_BE_ALLOCATED").DisplayName, oActive.DisplayName });
                        return (b);
                    }

					propValue = System.Convert.ToString(oProps.Item("MAX_RESOURCE_TO_BE_ALLOCATED").Value).Trim();

					if (Regex.IsMatch((string)propValue, @"^\d{1,3}%$"))
					{
						maxResponse = Convert.ToInt32(((string)propValue).Substring(0, ((string)propValue).Length - 1));
					}
					else
					{
						maxResponse =  (int)oProps.Item("MAX_RESOURCE_TO_BE_ALLOCATED").Value;
					}


				    //*****************************************
				    //*
				    //*	MIN_RESPONSE_TO_RECEIVE
				    //*
				    //*****************************************					    
                    if (oProps.Item("MIN_RESPONSE_TO_RECEIVE").IsNullValue)
                    {
                        Renrato.Common.modErrorHandling.RaiseError(8221, "CWkfDesigner:PublishWkfDefinition", new string[] { oProps.Item("MIN_RESPONSE_TO_RECEIVE").DisplayName, oActive.DisplayName });
                        return (b);
                    }

					propValue = System.Convert.ToString(oProps.Item("MIN_RESPONSE_TO_RECEIVE").Value).Trim();

					if (Regex.IsMatch((string)propValue, @"^\d{1,3}%$"))
					{
						minResponse = Convert.ToInt32(((string)propValue).Substring(0, ((string)propValue).Length - 1));
					}
					else
					{
						minResponse =  (int)oProps.Item("MIN_RESPONSE_TO_RECEIVE").Value;
					}
                    
					// Percentages and plain counts are compared as bare numbers. For example, min
					// "60" with max "50%" compares 60 > 50 and fails with 8222.
					if(minResponse > maxResponse)
					{
						Renrato.Common.modErrorHandling.RaiseError(8222, "CWkfDesigner:PublishWkfDefinition", new string[] { oProps.Item("MIN_RESPONSE_TO_RECEIVE").DisplayName, oProps.Item("MAX_RESOURCE_TO_BE_ALLOCATED").DisplayName, oActive.DisplayName });
						return (b);
					}

					// Threshold must be at least the minimum response. For example, threshold 50
					// with min 60 fails with 8223.
					if(threshold <  minResponse)
					{
						Renrato.Common.modErrorHandling.RaiseError(8223, "CWkfDesigner:PublishWkfDefinition", new string[] {oProps.Item("THRESHOLD").DisplayName, oProps.Item("MIN_RESPONSE_TO_RECEIVE").DisplayName, oActive.DisplayName });
						return (b);
					}

				    //*****************************************
				    //*
				    //*	ROLE
				    //*
				    //*****************************************	
					if (oProps.Item("ROLE").IsNullValue)
					{
					    Renrato.Common.modErrorHandling.RaiseError(8229, "CWkfDesigner:PublishWkfDefinition", new string[] {oProps.Item("ROLE").DisplayName, oActive.DisplayName });
						return (b);
				    }
			    }

			    if (oActive.ActivityType == wkfActivityTypeEnum.atAtomic)
			    {
                    if (oProps.Exist("TRIGGER"))
					{
						// The cast requires TRIGGER to hold a boxed int. Any nonzero trigger skips
						// the ROLE check.
						if ((int)oProps.Item("TRIGGER").Value == 0)
						{
				            //*****************************************
				            //*
				            //*	ROLE
				            //*
				            //*****************************************	
							if (oProps.Item("ROLE").IsNullValue)
							{
								Renrato.Common.modErrorHandling.RaiseError(8229, "CWkfDesigner:PublishWkfDefinition", new string[] {oProps.Item("ROLE").DisplayName, oActive.DisplayName});
						        return (b);
						    }
						}
					}
			    }
            }



	        // State is set before serialization, so the stored record carries the published state.
	        pWkfDefinition.State = wkfWorkflowStateEnum.wsPublish;			
	        oSerial.Serialize((WkfHelper.IWkfDataHandler)moProvider, true);
	        oSerial = null;

	        return (true);
        }
        public bool DeleteWorkflowDefinition(int pWkfDefinitionID)
        {
	        // Deletes by numeric id and resets the definitions cache whatever the result.
	        bool b = ((WkfHelper.IWkfDefinitionsDP)((WkfHelper.IWkfDataHandler)moProvider).GetDataSource(WkfHelper.DataSourceEnum.dsWkfDefinition)).Delete(pWkfDefinitionID);			
	        mcolWkfDefinitions = null;

	        return (b);
        }
        #endregion
    }
}
