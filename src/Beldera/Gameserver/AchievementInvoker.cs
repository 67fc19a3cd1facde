/*
 * Lets scene events report one achievement to the local user as a full unlock, a direct progress
 * value or a step count.
 */
using UnityEngine;

namespace Beldera.Gameserver
{
  public class AchievementInvoker : MonoBehaviour
  {
    public string key;
    public int steps;

    public void Unlock()
    {
      Unlock(key);
    }

    public void Unlock(string key)
    {
      GameserverManager.LocalUser.UpdateAchievement(key, 1f);
    }

    public void SetProgress(float progress)
    {
      GameserverManager.LocalUser.UpdateAchievement(key, progress);
    }

    public void SetCount(int count)
    {
      // Multiplying by 1f forces float division, so 3 of 4 steps gives 0.75 rather than 0.
      SetProgress(1f * count / steps);
    }
  }
}
