using WkfHelper;
namespace wkfAccess
{
	/// <summary>
	/// Summary description for CNode.
	/// </summary>
	public class CNode : INode
	{
		private int mNodeID;
		private EnumNodeType mNodeType;

		internal CNode()
		{

         mNodeID = -1;
         mNodeType = default(EnumNodeType);
		}

		public int NodeID
		{
			get
			{
				return mNodeID;
			}
			set
			{
				mNodeID = value;
			}
		}


		public EnumNodeType NodeType
		{
			get
			{
				return mNodeType;
			}
			set
			{
				mNodeType = value;
			}
		}
	}//end of class
}//end of namespace
