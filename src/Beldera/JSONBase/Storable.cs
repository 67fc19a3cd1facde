using System;

namespace Beldera.JSONBase
{
	/// <summary>
	/// Base of every record kept in a JSON database; the database keys its records by id.
	/// </summary>
	[Serializable]
	public abstract class Storable
	{
		public int id;
	}
}
