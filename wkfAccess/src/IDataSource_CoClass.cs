/*
 * Implements IDataSource with an Init that ignores the given connection.
 */
namespace wkfAccess {
	/// <summary> 
	/// IDataSource_CoClass
	/// </summary>
	public class IDataSource_CoClass : IDataSource {
		public void Init(WkfHelper.IConnection poConn) {
		}
	}
}
