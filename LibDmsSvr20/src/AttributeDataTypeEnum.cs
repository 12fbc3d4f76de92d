namespace LibDmsSvr20
{
    /// <summary>
    /// Data type of an attribute. The activities spell the types several ways; each spelling shares
    /// the value of the attribute class that holds such data (every number is a CNumericAttribute,
    /// every date a CDateTimeAttribute). No attribute class holds a time of day alone.
    /// </summary>
    public enum AttributeDataTypeEnum
    {
        adtNumeric = 5,
        adtDateTime = 7,
        adtYesNo = 11,
        adtSmallText = 200,
        adtLargeText = 201,
        adtLookup = 12,
        adtPicklist = 14,
        adtEnumerator = 24,

        Integer = adtNumeric, Double = adtNumeric, IntegerAttributeType = adtNumeric, DoubleAttributeType = adtNumeric,
        FloatAttributeType = adtNumeric, enumNUMBERATTR = adtNumeric, enumCURRENCYATTR = adtNumeric,
        DateTime = adtDateTime, DatetimeAttributeType = adtDateTime, enumDATEATTR = adtDateTime,
        Boolean = adtYesNo, BooleanAttributeType = adtYesNo, enumTRUEFALSEATTR = adtYesNo,
        VarChar = adtSmallText, enumTEXTATTR = adtSmallText,
        enumLARGETEXTATTR = adtLargeText, enumFULLTEXTATTR = adtLargeText,
        EnumeratorAttributeType = adtEnumerator,
        TimeAttributeType = 134, TimeSpanAttributeType = TimeAttributeType
    }
}
