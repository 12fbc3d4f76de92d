/*
 * Holds Message objects in insertion order, keyed by the text of each row's MessageId. Deserialize
 * fills it in one of two ways: a filter clears the set and queries the message provider, while a
 * ready list appends without clearing. Items are read by position or by key. The collection itself
 * never writes, because IsDirty is always false and Serialize does nothing, so each message is
 * saved through its own Serialize.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using Renrato.Common;
using wkflib;
using WkfHelper;

namespace wkfeng
{
	public class Messages : WkfHelper.ISerializable, wkflib.IMessages, IEnumerable
	{
		#region Local Variables

		private OrderedDictionary	mcolMessages;
		private WkfHelper.IWkfDataHandler	moDataHandler = null;
		private wkfEditModeEnum		meEditMode;

		#endregion

		#region Constructor

		public Messages()
		{
			mcolMessages = new OrderedDictionary();
		}

		#endregion

		#region Private Functions

		/// <summary>
		/// An empty list returns before Reset. One argument object is reused for every row, which
		/// works because Message.Deserialize copies the row's values and keeps no reference to the
		/// argument. A MessageId repeated in the list makes Add throw ArgumentException.
		/// </summary>
		private void LoadList(WkfHelper.IWkfDataHandler poDP, WkfHelper.IListIterator poList)
		{
			if(poList.Count() == 0)
				return;

			poList.Reset();

			CLoadFromDataset loDatasetArg	= new CLoadFromDataset();
			while(poList.GetNext())
			{
				loDatasetArg.ListItem		= poList.CurrentItem();
				loDatasetArg.EditMode		= meEditMode;

				WkfHelper.ISerializable loMessage = new Message();
				loMessage.Deserialize(poDP, loDatasetArg);
				mcolMessages.Add(poList.CurrentItem().GetValue("MessageId").ToString(), loMessage);
			}
		}


        private bool Load(WkfHelper.IWkfDataHandler poDP, string psFilterXML)
		{
			// Empties the set first, so a filter load replaces earlier contents. A null result
			// from the provider leaves the set empty. The method always returns true.
			while(mcolMessages.Count > 0)
				mcolMessages.RemoveAt(0);

            WkfHelper.IListIterator loList = ((IMessageDP)poDP.GetDataSource(WkfHelper.DataSourceEnum.eMessage)).Load(psFilterXML);

			if(loList == null)
				return true;

			LoadList(poDP, loList);
			return true;
		}


		#endregion

		#region wkflib.IMessages Members

		public bool Exist(int piIndexKey)
		{
			return (piIndexKey<mcolMessages.Count);
		}

		public bool Exist(string psIndexKey)
		{
			return (mcolMessages.Contains(psIndexKey));
		}

		public wkflib.IMessage Item(int piIndexKey)
		{
			// A position outside the collection throws ArgumentOutOfRangeException.
			return (wkflib.IMessage)mcolMessages[piIndexKey];
		}

		public wkflib.IMessage Item(string psIndexKey)
		{
			// The key is the MessageId text. An absent key gives null, because OrderedDictionary's
			// key indexer returns null rather than throwing.
			return (wkflib.IMessage)mcolMessages[psIndexKey];
		}
		public IEnumerator GetEnumerator()	
		{
			return mcolMessages.Values.GetEnumerator();	
		}
		public int Count
		{
			get
			{
				return mcolMessages.Count;
			}
		}

		#endregion

        #region wkflib.IMessages Members

        int IMessages.Count
        {
            get
            {
                return mcolMessages.Count;
            }
        }

        bool IMessages.Exist(int piIndexKey)
        {
            return Exist(piIndexKey);
        }

        bool IMessages.Exist(string psIndexKey)
        {
            return Exist(psIndexKey);
        }

        wkflib.IMessage IMessages.Item(int piIndexKey)
        {
            return Item(piIndexKey);
        }

        wkflib.IMessage IMessages.Item(string psIndexKey)
        {
            return Item(psIndexKey);
        }

        #endregion

        #region WkfHelper.ISerializable Members

        bool WkfHelper.ISerializable.IsDirty
        {
            get
            {
                return false;
            }
        }

        void WkfHelper.ISerializable.Deserialize(WkfHelper.IWkfDataHandler poProvider, WkfHelper.IArgument poArgument)
        {
            moDataHandler = poProvider;

            // Any other argument type only records the data handler.
            if (poArgument is CLoadFilterArg)
            {
                CLoadFilterArg loFilterArg = (CLoadFilterArg)poArgument;
                meEditMode = loFilterArg.EditMode;
                Load(poProvider, loFilterArg.FilterXML());
            }
            else if (poArgument is CLoadFromList)
            {
                CLoadFromList loFromList = (CLoadFromList)poArgument;
                meEditMode = loFromList.EditMode;
                LoadList(poProvider, loFromList.List);
            }
        }

        void WkfHelper.ISerializable.Serialize(WkfHelper.IWkfDataHandler poProvider, bool pbResetDirtyFlag)
        {

        }
        #endregion
	}
}
