namespace LibDmsSvr20
{
    public enum AttributeDataTypeEnum
    {
        adtNumeric = 5,
        adtDateTime = 7,
        adtYesNo = 11,
        adtSmallText = 200,
        adtLargeText = 201,
        adtLookup = 12,
        adtPicklist = 14,
        adtEnumerator = 24
    }
}
