using System;
using System.Collections;
using System.Collections.Specialized;
using dmsHelper;

namespace mrg
{
	public class DbConditionExpression : IComposite
    {
        private DbConditions mcolConditions;
        private DbConditionExpressions mcolConditionExps;
        private DbLogicalOperatorEnum meLogicalOperator;

        /// <summary>
        /// Conditions contained in the ConditionExpression.
        /// </summary>
        public DbConditions Conditions
        {
            get { return mcolConditions; }
        }

        /// <summary>
        /// ConditionExpressions contained in the ConditionExpression.
        /// </summary>
        public DbConditionExpressions ConditionExpressions
        {
            get { return mcolConditionExps; }
        }

        /// <summary>
        /// Logical operator.
        /// </summary>
        public DbLogicalOperatorEnum LogicalOperator
        {
            get
            {
                return meLogicalOperator;
            }
            set
            {
                meLogicalOperator = value;
            }
        }

        public DbConditionExpression()
        {
            mcolConditions = new DbConditions();
            mcolConditionExps = new DbConditionExpressions();
            meLogicalOperator = DbLogicalOperatorEnum.dloAnd;
        }

        ~DbConditionExpression()
        {
            mcolConditionExps = null;
            mcolConditions = null;
        }

        /// <summary>
        /// For IComposite interface implimentation. Visitor pattern (VIPA).
        /// </summary>
        /// <param name="poVisitor"></param>
        /// <returns></returns>
        public bool Accept(IVisitor poVisitor)
        {
            bool lbContinue = false;
            bool lbTraverse = true;

            if (poVisitor.VisitEnter(this) == true)
            {
				foreach (IComposite loChild in mcolConditionExps)
				{
					lbTraverse = loChild.Accept(poVisitor);
					if (lbTraverse == false)
						break;
				}

				if (lbTraverse == true)
                {
					foreach (ILeaf loChild in mcolConditions)
					{
						lbTraverse = loChild.Accept(poVisitor);
						if (lbTraverse == false)
							break;
					}
				}
            }

            if (lbTraverse == true)
                lbContinue = poVisitor.VisitLeave(this);

            return lbContinue;
        }
    }

    /// <summary>
    /// Encapsulate a list of ConditionExpression objects, and allow to get it’s read-only collection item.
    /// </summary>
    public class DbConditionExpressions : IEnumerator, IEnumerable
	{
		private OrderedDictionary mcolConditionExpression;
		private int miIndex = -1;

		public DbConditionExpressions()
		{
			mcolConditionExpression = new OrderedDictionary();
		}
		
        /// <summary>
        /// Add a ConditionExpression object to the collection of ConditionExpressions.
        /// </summary>
        /// <param name="poConditionExp"></param>
        public void Add(DbConditionExpression poConditionExp)
        {
			mcolConditionExpression.Add(Guid.NewGuid().ToString().ToLower(), poConditionExp);
        }

        /// <summary>
        /// Check if DbConditionExpression object identified by an index exist in the collection.
        /// </summary>
        /// <param name="vntIndexKey"></param>
        /// <returns></returns>
        public bool Exist(int vntIndexKey)
		{
			return Exist<int>(vntIndexKey);
		}
		
        /// <summary>
        /// Check if DbConditionExpression object identified by a key exist in the collection.
        /// </summary>
        /// <param name="vntIndexKey"></param>
        /// <returns></returns>
        public bool Exist(string vntIndexKey)
		{
			return Exist<string>(vntIndexKey);
		}

        /// <summary>
        /// Returns DbConditionExpression object identified by an index value.
        /// </summary>
        /// <param name="vntIndexKey"></param>
        /// <returns></returns>
        public DbConditionExpression Item(int vntIndexKey)
		{
			return Item<int>(vntIndexKey);
		}
		
        /// <summary>
        /// Returns DbConditionExpression object identified by a key value.
        /// </summary>
        /// <param name="vntIndexKey"></param>
        /// <returns></returns>
        public DbConditionExpression Item(string vntIndexKey)
		{
			return Item<string>(vntIndexKey);
		}

        /// <summary>
        /// Remove a object from the collection given the object’s key string.
        /// </summary>
        /// <param name="vntIndexKey"></param>
        public void Remove(string vntIndexKey)
        {
			mcolConditionExpression.Remove(vntIndexKey.ToLower());
        }

        /// <summary>
        /// Remove an item from the collection given the object’s index.
        /// </summary>
        /// <param name="vntIndexKey"></param>
        private void Remove(int vntIndexKey)
        {
			mcolConditionExpression.RemoveAt(vntIndexKey);
		}

		/// <summary>
		/// Return the no. of elements in the collection.
		/// </summary>
		public int Count
		{
			get
			{
				return mcolConditionExpression.Count;
			}
		}

		/// <summary>
		/// Required to satisfy IEnumerable interface.
		/// </summary>
		/// <returns></returns>
		public IEnumerator GetEnumerator()
		{
			IEnumerator loEnumerator = this as IEnumerator;
			loEnumerator.Reset();
			return loEnumerator;
		}

		private bool Exist<T>(T vntIndexKey)
		{
			bool lbIsExist = false;

			try
			{
				lbIsExist = (Item<T>(vntIndexKey) != null);
			}
			catch (System.IndexOutOfRangeException ex)
			{
				lbIsExist = false; 
			}
			catch (System.ArgumentOutOfRangeException ex)
			{
				lbIsExist = false; 
			}
			catch (System.NullReferenceException ex)
			{
				lbIsExist = false; 
			}
			return lbIsExist;
		}

		private DbConditionExpression Item<T>(T vntIndexKey)
		{
			if (vntIndexKey.GetType() == typeof(System.Int32))
				return (DbConditionExpression)mcolConditionExpression[Convert.ToInt32(vntIndexKey)];
			else
				return (DbConditionExpression)mcolConditionExpression[vntIndexKey.ToString()];
		}

		/// <summary>
		/// For IEnumerator implementation.
		/// </summary>
		public Object Current 
		{
			get 
			{
				return (miIndex >= mcolConditionExpression.Count ? null : (DbConditionExpression)mcolConditionExpression[miIndex]);
			}
		}

		/// <summary>
		/// For IEnumerator implementation.
		/// </summary>
		/// <returns></returns>
		public bool MoveNext()
		{
			bool lbMoveNext = false;
            
			if (mcolConditionExpression.Count > 0)
			{
				miIndex++;
				lbMoveNext = (miIndex < mcolConditionExpression.Count);
			}

			return lbMoveNext;
		}

		/// <summary>
		/// For IEnumerator implementation.
		/// </summary>
		public void Reset()
		{
			miIndex = -1;
		}	
	}
}
