namespace RENDANOR {

	/// <summary>
	/// The steps the post-installation window shows; each has a picture resource of its name.
	/// </summary>
	public enum TsPostInstallationStatus {
		TestStandFinalization,
		TestStandLicenseEvaluate,
		TestStandLicenseEvaluate2
	}
}
