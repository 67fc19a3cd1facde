namespace Beldera.JSONBase
{
	/// <summary>
	/// A database reached without its record type, as TypeCollector hands it out.
	/// </summary>
	public interface IDatabase
	{
		string name { get; }
		int getCount();
		void save();
	}
}
