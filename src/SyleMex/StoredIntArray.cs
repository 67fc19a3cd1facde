namespace SyleMex
{
  /// <summary>
  /// The DataStore keys of this type; each is stored under its name.
  /// </summary>
  public enum StoredIntArray
  {
  }
}
