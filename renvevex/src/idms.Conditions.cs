/*
 * Holds a node's conditions in insertion order under generated numeric string keys and serializes
 * them as condition elements inside a conditions element. Deserialize builds each child as a
 * Condition and adds it through Add, so loaded conditions get fresh keys.
 */
namespace renvevex
{
	using System;
	using System.Xml;
	using System.Collections;
	using System.Collections.Specialized;

	[System.Reflection.DefaultMember("Item")] 
	public class Conditions:IXMLSerializer,IEnumerable
	{
		OrderedDictionary  mcolCondition;
		/// <summary>
		/// Counts every Add and is never decreased, so keys stay unique after removals.
		/// </summary>
		int mlCounter;

		public void Add (Condition poCondition)
		{
			mlCounter++;
			// Keys run 1, 2, 3 and so on. After the condition keyed 1 is removed, position 0 holds
			// the one keyed 2, so the int and string overloads of Item can reach different entries
			// for the same number.
			mcolCondition.Add(mlCounter.ToString().ToLower(),poCondition); 
		}

		public bool Exist(int piIndexKey)
		{
			return (piIndexKey<mcolCondition.Count);
		}

		public bool Exist(string psIndexKey)
		{
 		    return (mcolCondition.Contains(psIndexKey.ToLower()));
		}

		public void Remove (int piIndexKey)
		{
			if (piIndexKey <mcolCondition.Count)
				mcolCondition.RemoveAt(piIndexKey);
		}

		public void Remove (string psIndexKey)
		{
			if (mcolCondition.Contains(psIndexKey.ToLower()))
				mcolCondition.Remove(psIndexKey.ToLower());
		}

		public Condition Item(int piIndexKey)
		{
			return (Condition)mcolCondition[piIndexKey];
		}

		public Condition Item(string psIndexKey)
		{
			return (Condition)mcolCondition[psIndexKey];
		}

		public int Count
		{
			get
			{
				return mcolCondition.Count;
			}
		}

		public IEnumerator GetEnumerator()
		{
			return mcolCondition.Values.GetEnumerator();
		}

		public Conditions()
		{
			mcolCondition = new OrderedDictionary(); 
		}

		#region IXMLSerializer Members

		void IXMLSerializer.Deserialize(string psXML)
		{
			if(string.IsNullOrEmpty(psXML) || psXML.Trim().Length==0)
				return;
	
			System.Xml.XmlDocument lxMLDoc = new System.Xml.XmlDocument();
			lxMLDoc.LoadXml(psXML);
 
 
 			IXMLSerializer lxMLMember;

			// Loaded conditions are appended after any already held.
			foreach(XmlNode lxMLNode in lxMLDoc.SelectSingleNode("/conditions").ChildNodes)
			{
				lxMLMember = new Condition();
 
				lxMLMember.Deserialize(lxMLNode.OuterXml);
				Add((Condition)lxMLMember);
			}
		}

		string IXMLSerializer.Serialize()
		{
			System.Text.StringBuilder loRetVal = new System.Text.StringBuilder();

			// An empty collection writes an empty conditions element.
			if(mcolCondition.Count==0)
				loRetVal = new System.Text.StringBuilder("<conditions/>");

			else
			{
				loRetVal.Append ("<conditions>");
				foreach(IXMLSerializer lxMLCondition in mcolCondition.Values)
					loRetVal.Append(lxMLCondition.Serialize());

				loRetVal.Append("</conditions>");
			}

			return loRetVal.ToString(); 
		}


		#endregion
	}
}
