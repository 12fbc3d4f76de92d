/*
 * Keeps objects under case-insensitive string keys in insertion order, folding each key to lower
 * case before every lookup, add or removal.
 */
using System;
using System.Collections.Specialized;

namespace renvevex
{
	[System.Reflection.DefaultMember("Item")]
	public class CGenericCache : dmsHelper.ICacheItem
	{
		private OrderedDictionary moCache;
		private string msKey = string.Empty;

		public CGenericCache()
		{
			moCache = new OrderedDictionary();
		}

		public bool Exist(string psKey)
		{
			return moCache.Contains(psKey.ToLower());
		}

		/// <summary>
		/// A missing key gives null rather than an exception.
		/// </summary>
		public object Item(string psKey)
		{
			return moCache[psKey.ToLower()];
		}

		public void Remove(string psKey)
		{
			if(moCache.Contains(psKey.ToLower()))
			{
				moCache.Remove(psKey.ToLower());
			}
			return;
		}

		public void Reset()
		{
			moCache.Clear();
			return;
		}

		/// <summary>
		/// Adding an existing key replaces its value in place and keeps its original position.
		/// </summary>
		public void Add(object pvObject, string psKey)
		{
			if(moCache.Contains(psKey.ToLower()))
			{
				moCache[psKey.ToLower()] = pvObject;
			}
			else
			{
				moCache.Add(psKey.ToLower(), pvObject);
			}

			return;
		}

		/// <summary>
		/// A label for the cache itself, unrelated to the entry keys.
		/// </summary>
		string dmsHelper.ICacheItem.Key
		{
			set
			{
				msKey = value;
			}
			get
			{
				return msKey;
			}
		}

	}
}
