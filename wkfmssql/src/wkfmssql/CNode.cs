using WkfHelper;
namespace wkfmssql
{
	public class CNode: INode
	{
		
		int mNodeID;
		EnumNodeType mNodeType;
		
		/// <summary>
		/// Internal, so only this assembly can create nodes; the ID starts at -1 and the type at
		/// the enum's zero value.
		/// </summary>
		internal CNode()
		{
			this.mNodeID = -1;
			this.mNodeType = 0;
		}
		#region "Properties"
		/// <summary>
		/// Setter accepts any value unchecked.
		/// </summary>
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
		#endregion
	}
}
