namespace Wkfdesigner
{
	/// <summary>
	///   The designer's message texts (Strings.resx beside this file), read by modErrorHandling.
	/// </summary>
	internal class Strings
	{
		private static global::System.Resources.ResourceManager resourceMan;

		internal static global::System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (object.ReferenceEquals(resourceMan, null))
				{
					resourceMan = new global::System.Resources.ResourceManager("Wkfdesigner.Strings", typeof(Strings).Assembly);
				}
				return resourceMan;
			}
		}
	}
}
