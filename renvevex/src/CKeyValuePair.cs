/*
 * One key and its value, as CKeyValueList.Add takes it.
 */
namespace renvevex
{
    public class CKeyValuePair
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
