namespace mrg
{
	/// <summary>
	/// Contains the information about either a Constant Value or a Column Value to use
	/// within a mapping expressions.
	/// </summary>
	public class DbMapVariable
	{
		private MapVariableTypeEnum meVariableType;
		private object mvValue;

		public enum MapVariableTypeEnum
		{
			mtConstantValue = 0, mtColumnValue = 1
		}

		public MapVariableTypeEnum VariableType
		{
			get { return meVariableType; }
			set { meVariableType = value; }
		}

		public object Value
		{
			get { return mvValue; }
			set { mvValue = value; }
		}
	}
}
