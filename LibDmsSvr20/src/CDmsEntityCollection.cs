/*
 * Presents iterator rows as CDmsEntity objects, using a fill strategy to copy each row into the
 * template entity passed to Init, which must run before any other member. The collection is its
 * own enumerator, so loops over it share one position. The indexer and the loop both refill the
 * same entity object instead of creating new ones.
 */
using System.Collections;

namespace LibDmsSvr20
{
		public class CDmsEntityCollection : IEnumerator, IEnumerable
	{
		IIterator moIterator;
		IFillStrategy moFillStrategy;
		ITemplate moTemplate;
		ITemplate moTemplateInit;
		
		public CDmsEntityCollection()
		{
		}
		
		internal void Init(IIterator piIterator, IFillStrategy piFillStrategy, ITemplate pidmsObjTemplate)
		{
			moIterator = piIterator;
			moFillStrategy = piFillStrategy;
			moTemplate = pidmsObjTemplate;
			moTemplateInit = pidmsObjTemplate;
		}
		
		public object this[object pvIndexKey]
		{
			get
			{
				moIterator.MoveFirst();
				// The key is converted to an int and counts steps from the first row: key 2 fills
				// the third row, and zero or negative keys give the first.
				for (int i = 0; i < System.Convert.ToInt32(pvIndexKey); i++)
					moIterator.MoveNext();
				if (moIterator.IsDone())
					return null;
				moFillStrategy.FillObject(moIterator.CurrentItem(), (CDmsEntity)moTemplateInit);
				return moTemplateInit;
			}
		}
		
		public int Count
		{
			get
			{
				return moIterator.Count;
			}
		}
		
		public IEnumerator GetEnumerator()
		{
			moIterator.MoveFirst();
			((IEnumerator)this).Reset();
			return this;
		}
		object IEnumerator.Current
		{
			get
			{
				return moTemplate;
			}
		}
		bool IEnumerator.MoveNext()
		{
            int liResult = -1;
            
			if ((!moIterator.IsDone()))
			{
				// The row is filled before the iterator advances, so Current is the row that was
				// current when MoveNext was called. At the end Current becomes null until Reset
				// restores the template.
				moFillStrategy.FillObject(moIterator.CurrentItem(), (CDmsEntity)moTemplate);
				moIterator.MoveNext();
				liResult = 1;
            }
			else
			{
				moTemplate = null;
				liResult = -1;
            }
			
			if (liResult != -1)
			{
				return true;
            }
			else
			{
				return false;
			}
		}
		
		void IEnumerator.Reset()
		{
			moIterator.MoveFirst();
			moTemplate = moTemplateInit;
		}
	}
}
