using System.Data;
using WkfHelper;

namespace wkfAccess {
	/// <summary> A modle class used to hold the list of indices to be included in loading the document.</summary>
	/// <remarks>A simple derived class of IArgument which maintains a collection of data colums.</remarks>
	internal class CLoadFromDataset : IArgument {
		DataColumnCollection mcolFields;
		public DataColumnCollection Fields {
			get => mcolFields;
			set => mcolFields = value;
		}
	}
}
