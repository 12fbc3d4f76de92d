/*
 * Iterator contract where the move calls return an item and IsDone signals the end.
 */
namespace LibDmsSvr20
{
    internal interface IIterator
    {
        object MoveFirst();
        object MoveNext();
        bool IsDone();
        object CurrentItem();
        int Count { get; }
    }
}
