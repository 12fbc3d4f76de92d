/*
 * Describes a single-table select for COM callers: a column set, a table name, optional criteria,
 * a sort list, a distinct flag, a row limit and a parameter collection. The constructor creates
 * the sort, join and parameter collections, so OrderBy and Parameters are non-null from the start
 * and callers fill them in place. Criteria stays null until it is assigned.
 */
using System;
using System.Runtime.InteropServices;

namespace mrg
{
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]

    [ClassInterface(ClassInterfaceType.AutoDual)]

    [ProgId("mrgMigrator.cDbQuery")]

    [Guid("3492A1B8-264B-46e8-95BD-4B472C21A063")]
    [ComVisible(true)]
    public class DbQuery
    {
        private DbConditionExpression moCriteria;
        private DbSortExpressionList mcolOrderBy;
        private bool mbDistinct;
        /// <summary>
        /// Row limit; it is -1 after construction, and an assigned 0 is stored as 200.
        /// </summary>
        private int mlMaxRows;
        private DbJoinExpressions mcolJoin ;
        private DbParameters mcolParameters;

        private string msColumnSet = string.Empty;
        private string msTablename = string.Empty;

        public DbQuery()
        {
            msColumnSet = "";

            mcolOrderBy = new DbSortExpressionList();
            mcolJoin = new DbJoinExpressions();
            mcolParameters = new DbParameters();
            // Assigned to the field directly, so the setter's 0-to-200 rule does not apply to this
            // initial -1.
            mlMaxRows = -1;
        }

        public string ColumnSet
        {
            get
            {
                return msColumnSet;
            }
            set
            {
                // Surrounding whitespace is trimmed, so the value must not be null; e.g. " a, b "
                // is stored as "a, b".
                msColumnSet = value.Trim();
            }
        }
        public DbConditionExpression Criteria
        {
            get
            {
                return moCriteria;
            }
            set
            {
                moCriteria = value;
            }
        }

        public DbSortExpressionList OrderBy
        {
            get
            {
                return mcolOrderBy;
            }
        }

        public bool Distinct
        {
            get
            {
                return mbDistinct;
            }
            set
            {
                mbDistinct = value;
            }
        }

        public int MaxRows
        {
            get
            {
                return mlMaxRows;
            }
            set
            {
                mlMaxRows = value;
                // Only 0 is replaced: assigning 0 stores 200, while -1, other negatives and
                // positive values are kept as given.
                if (mlMaxRows == 0)
                {
                    mlMaxRows = 200;
                }
            }
        }

        public string TableName
        {
            get
            {
                return msTablename;
            }
            set
            {
                msTablename = value;
            }
        }

        /// <summary>
        /// Read-only: callers add to the collection created in the constructor rather than
        /// replacing it.
        /// </summary>
        public DbParameters Parameters
        {
            get
            {
                return mcolParameters;
            }
        }

        /// <summary>
        /// Finalizer drops the references to the criteria and the three collections.
        /// </summary>
        ~DbQuery()
        {
            moCriteria = null;
            mcolOrderBy = null;
            mcolJoin = null;
            mcolParameters = null;
        }
    }
}
