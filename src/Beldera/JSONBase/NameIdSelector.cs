namespace Beldera.JSONBase
{
	/// <summary>
	/// One choice of an inspector Restrict list: shows the name and stands for the id.
	/// </summary>
	public class NameIdSelector
	{
		public int id;
		public string name;

		public NameIdSelector(int id, string name)
		{
			this.id = id;
			this.name = name;
		}

		public override string ToString()
		{
			return name;
		}
	}
}
