/*
 * Maps string keys to EventManager objects in insertion order. A lookup by key returns null when
 * the key is absent, and enumeration yields the managers themselves in the order they were added.
 * Adding an existing key throws ArgumentException.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using WkfHelper;

namespace wkfeng
{
	/// <summary>
	/// Summary description for EventManagerCollection.
	/// </summary>
	public class EventManagerCollection : IEnumerable
	{
		OrderedDictionary mcolEventMgr;

		public EventManagerCollection()
		{
			this.mcolEventMgr = new OrderedDictionary();
		}

		public void Add(EventManager poEventManager, string psKey)
		{
			mcolEventMgr.Add(psKey, poEventManager);
		}

		public void Add(EventManager poEventManager)
		{
			// The fresh GUID key means such an entry is in practice reachable only through
			// enumeration or Count.
			this.Add(poEventManager, Guid.NewGuid().ToString());
		}
	
		public bool Exist (string psKey)
		{
			return mcolEventMgr.Contains(psKey);
		}

		public EventManager Item (string psKey)
		{
			return (EventManager) mcolEventMgr[psKey];
		}
		
		public int Count
		{
			get 
			{
				return mcolEventMgr.Count;
			}
		}

		public IEnumerator GetEnumerator()
		{
			return mcolEventMgr.Values.GetEnumerator();
		}

		public void Remove(string psIndexKey)
		{
			mcolEventMgr.Remove(psIndexKey);
		}
	}
}
