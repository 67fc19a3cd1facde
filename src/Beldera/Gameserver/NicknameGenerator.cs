/*
 * Makes a stable nickname for an id by hashing it into a semicolon-separated list of names.
 */
using UnityEngine;

namespace Beldera.Gameserver
{
  public class NicknameGenerator : Singleton<NicknameGenerator>
  {

    string[] randomNames;

    [SerializeField]
    public string defaultNames;
    public string CSVNames
    {
      get { return defaultNames;}
      set
      {
        defaultNames = value;
        randomNames = value.Split(';');  
      } 
    }

    public void Awake()
    {
      if (randomNames == null || randomNames.Length == 0)
      {
        randomNames = defaultNames.Split(';');
      }
    }

    public string GetName(string id)
    {
      var hash = Mathf.Abs(Animator.StringToHash(id));
      // Hash 12345 with four names picks entry 12345 % 4 = 1 and appends 12345 % 1000 = 345.
      return randomNames[hash % randomNames.Length] + " " + hash % 1000;
    }

  }
}
