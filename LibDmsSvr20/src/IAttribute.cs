/*
 * Contract for a named, typed value with a separate null flag and a read-only data type.
 */
namespace LibDmsSvr20
{
    public interface IAttribute
    {
        string KeyName { get; set; }
        string Name { get; set; }
        object Value { get; set; }
        bool IsNullValue { get; set; }
        AttributeDataTypeEnum DataType { get; }
    }
}
