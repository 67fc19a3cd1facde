namespace Beldera.Terrain {
	/// <summary>
	/// How a terrain segment's height is compared with the condition's threshold.
	/// </summary>
	public enum ConditionMode {
		Equals,
		Greater,
		Less,
		Ignore,
		NotEqual
	}
}
