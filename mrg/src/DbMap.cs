
namespace mrg
{
	/// <summary>
	/// Contains the information for how to map a column in one tasks to another destination column 
    /// in another task. DbMaps are nested by DbTasks
	/// </summary>
	public class DbMap
	{
		private MapTypeEnum meMapType;
		private DbColumn moMapFrom;
		private object mvMapTo;
		private int mlPosition;
		private DataTypeGroupEnum meDataTypeGroup;

		public DbMap()
		{
			meMapType = MapTypeEnum.mtColumn;
			meDataTypeGroup = DataTypeGroupEnum.dtUnknown;
		}

		public enum MapTypeEnum
		{
			mtColumn = 0, mtConstant = 1, mtExpression = 256, mtFunction = 257
		}

		public MapTypeEnum MapType
		{
			get { return meMapType; }
			set { meMapType = value; }
		}

		public DbColumn MapFrom
		{
			get { return moMapFrom; }
			set
			{
				moMapFrom = value;
				meDataTypeGroup = (DataTypeGroupEnum) moMapFrom.DataTypeGroup;
			}
		}

		public object MapTo
		{
			get { return mvMapTo; }
			set { mvMapTo = value; }
		}

		public int Position
		{
			get { return mlPosition; }
			set { mlPosition = value; }
		}

		public DataTypeGroupEnum DataTypeGroup
		{
			get { return meDataTypeGroup; }
		}
	}
}
