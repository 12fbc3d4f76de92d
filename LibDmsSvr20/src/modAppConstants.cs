namespace LibDmsSvr20
{
    internal static class modAppConstants
    {
        /// <summary>
        /// The date a date/time attribute holds while it is null: the same day as FromOADate(0).
        /// </summary>
        public const string DEFAULT_DATE = "1899-12-30";

        /// <summary>
        /// The kind of attribute that AppendAttribute adds to an entity template; each kind has the
        /// number of the AttributeDataTypeEnum its attribute class reports.
        /// </summary>
        public enum AttributeTypeEnum
        {
            atNumeric = AttributeDataTypeEnum.adtNumeric,
            atDateTime = AttributeDataTypeEnum.adtDateTime,
            atBoolean = AttributeDataTypeEnum.adtYesNo,
            atSmallText = AttributeDataTypeEnum.adtSmallText,
            atLargeText = AttributeDataTypeEnum.adtLargeText,
            atLookup = AttributeDataTypeEnum.adtLookup,
            atPicklist = AttributeDataTypeEnum.adtPicklist,
            atEnumerator = AttributeDataTypeEnum.adtEnumerator
        }

        /// <summary>
        /// The entity type codes the templates carry, numbered as the DMS numbers them.
        /// </summary>
        public enum EntityTypeCodeEnum
        {
            etUsers = dmsHelper.EntityTypeCodeEnum.etUsers,
            etGroups = dmsHelper.EntityTypeCodeEnum.etGroups,
            FileStore = dmsHelper.EntityTypeCodeEnum.FileStore,
            etWorkflowInstance = dmsHelper.EntityTypeCodeEnum.etWorkflowInstance,
            etAnnotation = dmsHelper.EntityTypeCodeEnum.etAnnotation,
            etStamp = dmsHelper.EntityTypeCodeEnum.etStamp,
            etComment = dmsHelper.EntityTypeCodeEnum.etComment,
            etAuditRecord = dmsHelper.EntityTypeCodeEnum.etAuditRecord,
            etJobMetadata = dmsHelper.EntityTypeCodeEnum.etJobMetadata,
            etJob = dmsHelper.EntityTypeCodeEnum.etJob,
            etSchedule = dmsHelper.EntityTypeCodeEnum.etSchedule,
            etRetentionLabel = dmsHelper.EntityTypeCodeEnum.etRetentionLabel,
            etCalloutSubscription = dmsHelper.EntityTypeCodeEnum.etCalloutSubscription,
            etRecordSeries = dmsHelper.EntityTypeCodeEnum.etRecordSeries,
            etEntityAccessAce = dmsHelper.EntityTypeCodeEnum.etEntityAccessAce,
            etSecurityLabel = dmsHelper.EntityTypeCodeEnum.etSecurityLabel,
            etDBConnector = dmsHelper.EntityTypeCodeEnum.etDBConnector,
            etDocImage = dmsHelper.EntityTypeCodeEnum.etDocImage
        }
    }
}
