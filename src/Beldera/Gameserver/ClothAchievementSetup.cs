using Gesturator;
using UnityEngine;

namespace Beldera.Gameserver
{
  /// <summary>
  /// Asset that lists the cloth achievements to check; created from the Beldera/Gameserver menu.
  /// </summary>
  [CreateAssetMenu(fileName = "GAMESERVER_CLOTH_ACHIEVEMENT_SETUP",
    menuName = "Beldera/Gameserver/Cloth achievements setup")]
  public class ClothAchievementSetup : ScriptableObject
  {
    public ClothAchievementChecker.ClothAch[] achievementsToCheck;
  }
}
