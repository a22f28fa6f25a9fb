namespace RENDANOR.Properties {

	/// <summary>
	/// Access to the application's resources (Resources.resx): the status pictures of the
	/// post-installation window, looked up by name.
	/// </summary>
	internal class Resources {

		private static global::System.Resources.ResourceManager resourceMan;

		internal static global::System.Resources.ResourceManager ResourceManager {
			get {
				if (resourceMan == null) {
					resourceMan = new global::System.Resources.ResourceManager("RENDANOR.Properties.Resources", typeof(Resources).Assembly);
				}
				return resourceMan;
			}
		}
	}
}
