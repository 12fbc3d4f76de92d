/*
 * Iterator over no data: the move methods and CurrentItem return null, Count is zero and IsDone
 * always returns false.
 */
namespace LibDmsSvr20
{
	internal class IIterator_CoClass : IIterator
	{
		public object MoveFirst()
		{
			return null;
		}
		public object MoveNext()
		{
			return null;
		}
		public bool IsDone()
		{
			return false;
		}
		public object CurrentItem()
		{
			return null;
		}
		public int Count
		{
			get
			{
				return 0;
			}
		}
		public IIterator_CoClass()
		{
		}
	}
}
