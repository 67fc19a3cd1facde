/*
 * Rebuilds the achievement list from the configured achievements each time the object is enabled.
 * Entries the local user holds at progress 1 come first, with the achieved text and colour. The
 * rest follow in configured order with their descriptions.
 */
using System.Collections.Generic;
using Beldera.Gameserver.Model;
using Beldera.UI;
using SVGImporter;
using UnityEngine;

namespace Beldera.Gameserver{
  public class AchievementsViewer : MonoBehaviour{
    public UIListViewer viewer;
    public Color achievedColor;
    public Color basicColor;
    public string achievedText;
    public SVGAsset defaultAchievementIcon; 

    public void OnEnable(){
      Render();
    }

    public void Render(){
      Beldera.Gameserver.Model.Achievement[] achievements = SingletonScriptable<GameserverSettings>.Instance.achievements;

      viewer.Empty();

      var localUserAchievements = GameserverManager.LocalUser.achievements;

      HashSet<int> toDelete = new HashSet<int>();

      for(int i = 0; i < achievements.Length; i++){
        var achievement = achievements[i];
        // Only progress approximately equal to 1 counts as achieved, so partial progress lands in
        // the second group.
        if(localUserAchievements.ContainsKey(achievement.key) && Mathf.Approximately(1f, localUserAchievements[achievement.key])){
          AddAchievement(achievement, true);
          // Recorded indices let the second pass skip entries already shown, keeping each
          // achievement listed once.
          toDelete.Add(i);
        }
      }

      for(int i = 0; i < achievements.Length; i++){
        if(!toDelete.Contains(i)){
          AddAchievement(achievements[i], false);
        }
      }
      
      viewer.AutoResize();
    }

    public void AddAchievement(Beldera.Gameserver.Model.Achievement a, bool achieved){
      viewer.Add(
        a.name,
        !achieved ? a.desc : achievedText,
        a.icon ? a.icon : defaultAchievementIcon,
        !achieved ? basicColor : achievedColor);
    }
  }
}
