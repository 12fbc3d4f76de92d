/*
 * Holds a node's integer ID and its EnumNodeType as freely settable properties that implement
 * INode.
 */
using WkfHelper;
namespace wkfmysql
{
    public class CNode : INode
    {
        private int mNodeID;
        private EnumNodeType mNodeType;

        /// <summary>
        /// Internal, so only code in this assembly can create instances; each one starts with ID -1
        /// and type Activity until a caller sets them.
        /// </summary>
        internal CNode()
        {
            this.mNodeID = -1;
            this.mNodeType = EnumNodeType.Activity;
        }

        public int NodeID
        {
            get
            {
                return this.mNodeID;
            }
            set
            {
                this.mNodeID = value;
            }
        }

        public EnumNodeType NodeType
        {
            get
            {
                return this.mNodeType;
            }
            set
            {
                this.mNodeType = value;
            }
        }
    }
}
