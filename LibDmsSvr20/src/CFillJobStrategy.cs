namespace LibDmsSvr20
{
    internal class CFillJobStrategy : IFillStrategy
    {
        public void FillObject(object poMainObj, CDmsEntity poProxyObj)
        {
            string[] loMethodParam = null;

            if (!(poMainObj is renvevex.CJob))
            {
                //Raise Incompatible Type Error.
                loMethodParam = new string[2];
                loMethodParam[0] = "CJob";
                loMethodParam[1] = poMainObj.GetType().Name;
                modErrorHandling.RaiseError(modErrorNumbers.ERR_TYPE_MISSMATCH_2, "CFillJobStrategy: IFillStrategy_FillObject Sub", loMethodParam);
                return;
            }

            renvevex.CJob oJob = (renvevex.CJob)poMainObj;

            //'******************************************************
            //'Set the object Id
            //'******************************************************
            poProxyObj.Id = oJob.OID;

            //'******************************************************
            //'Fill the Entity Object Attributes
            //'******************************************************
            CAttributesCollection oAttributes = poProxyObj.Attributes;
            oAttributes["Job Type"].Value = oJob.JobType.Value;
            oAttributes["Status"].Value = oJob.JobStatus.Value;

            CEnumeratorAttribute oEnumValue = (CEnumeratorAttribute)oAttributes["State"];
            oEnumValue.Value = oJob.JobState.Value;
            oEnumValue.Label = oJob.JobState.Label;

            oAttributes["Priority"].Value = oJob.Priority.Value;
            oAttributes["CreatorType"].Value = oJob.CreatorType.Value;
            oAttributes["DBGuid"].Value = oJob.DBGUID;

            CLookupAttribute oLookupValue = null;
            if (oJob.CreatorObject != null)
            {
                oLookupValue = (CLookupAttribute)oAttributes["CreatorObject"];
                oLookupValue.Name = oJob.CreatorObject.EntityIDName;
                oLookupValue.EntityID = oJob.CreatorObject.EntityID;
                oLookupValue.EntityTypeCode = oJob.CreatorObject.EntityTypeCode;
            }
            if (oJob.Schedule != null)
            {
                oLookupValue = (CLookupAttribute)oAttributes["Schedule"];
                oLookupValue.Name = oJob.Schedule.EntityIDName;
                oLookupValue.EntityID = oJob.Schedule.EntityID;
            }
            if (oJob.JobMetadata != null)
            {
                oLookupValue = (CLookupAttribute)oAttributes["JobMetadata"];
                oLookupValue.Name = oJob.JobMetadata.EntityIDName;
                oLookupValue.EntityID = oJob.JobMetadata.EntityID;
            }

            oAttributes["Start Date"].Value = oJob.StartDate;
            oAttributes["End Date"].Value = oJob.EndDate;
            oAttributes["Parameter Xml"].Value = ((renvevex.IXMLSerializer)oJob.Parameters).Serialize();
            oAttributes["Error Details"].Value = oJob.ErrorDetails;
            oAttributes["Failure Count"].Value = oJob.FailureCount;
        }
    }

    internal class CFillJobMetadataStrategy : IFillStrategy
    {
        public void FillObject(object poMainObj, CDmsEntity poProxyObj)
        {
            string[] loMethodParam = null;

            if (!(poMainObj is renvevex.CJobMetadata))
            {
                //Raise Incompatible Type Error.
                loMethodParam = new string[2];
                loMethodParam[0] = "CJobMetadata";
                loMethodParam[1] = poMainObj.GetType().Name;
                modErrorHandling.RaiseError(modErrorNumbers.ERR_TYPE_MISSMATCH_2, "CFillJobMetadataStrategy: IFillStrategy_FillObject Sub", loMethodParam);
                return;
            }

            renvevex.CJobMetadata oJobMetadata = (renvevex.CJobMetadata)poMainObj;

            //'******************************************************
            //'Set the object Id
            //'******************************************************
            poProxyObj.Id = oJobMetadata.OID;

            //'******************************************************
            //'Fill the Entity Object Attributes
            //'******************************************************
            CAttributesCollection oAttributes = poProxyObj.Attributes;
            oAttributes["Display Name"].Value = oJobMetadata.Name;
            oAttributes["Job Type Mask"].Value = (int)oJobMetadata.JobTypeMask;
            oAttributes["JobMetadata Xml"].Value = oJobMetadata.JobXML;
            if (oJobMetadata.Dispature != null)
            {
                oAttributes["Job Id"].Value = oJobMetadata.Dispature.JobID;
                oAttributes["Dispature Id"].Value = oJobMetadata.Dispature.DispatureID;
                oAttributes["Dispature Xml"].Value = oJobMetadata.Dispature.DispatureXML;
            }
        }
    }
}
