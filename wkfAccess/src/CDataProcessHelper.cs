namespace wll
{
    /// <summary>
    /// Data type codes of process and activity parameters: values of these types are stored in
    /// the TextValue column, all others in NumericValue.
    /// </summary>
    internal class CDataProcessHelper
    {
        internal enum EnumDataType
        {
            EDTBoolean = 1,
            EDTInteger = 6,
            EDTReal = 7,
            EDTLong = 8,
        }
    }
}
