using System.Collections.Generic;

namespace Beldera.Gameserver
{
  public partial class API
  {
    /// <summary>
    /// The entries the server can store: a key that is not empty, and a value that is not null.
    /// </summary>
    public static Dictionary<string, string> ValidateData(Dictionary<string, string> data)
    {
      var valid = new Dictionary<string, string>();
      foreach (var entry in data)
      {
        if (!string.IsNullOrEmpty(entry.Key) && entry.Value != null)
        {
          valid.Add(entry.Key, entry.Value);
        }
      }
      return valid;
    }
  }
}
