/*
 * Reads one user-data value as a number and reports achievements from it. Setups whose threshold
 * is reached are set to 1. Setups marked as progress always get the count divided by their value.
 */
using Beldera.Gameserver;
using UnityEngine;

public class AchievementsByUserData : MonoBehaviour
{
  public AchievementSetup[] achievements;
  public bool checkOnStart;
  public string userDataKey;

  [System.Serializable]
  public class AchievementSetup
  {
    public string key;
    public int value;
    public bool asProgress;
  }

  public void Start()
  {
    if (checkOnStart)
    {
      Check();
    }
  }

  public void Check()
  {
    float count;
    if (float.TryParse(GameserverManager.LocalUser.GetUserData(userDataKey), out count))
    {
      foreach (var achievement in achievements)
      {
        // The 0.00001 margin lets a stored 4.99999 meet a threshold of 5. With count 3 and value
        // 10, a progress setup is sent 0.3.
        if (achievement.value <= count + 0.00001f || achievement.asProgress)
        {
          GameserverManager.LocalUser.UpdateAchievement(achievement.key, achievement.asProgress ? count / achievement.value : 1f);
        }
      }
    }
    else
    {
      Debug.LogErrorFormat("Key {0} cannt be parsed to float for achievement check.", userDataKey);
    }
  }
}
