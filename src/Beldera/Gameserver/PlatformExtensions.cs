/*
 * Display names for platforms: GameService reads as Google on Android and as Game center
 * elsewhere; other values use their enum names.
 */
using UnityEngine;

namespace Beldera.Gameserver
{
  internal static class PlatformExtensions
  {
    public static string GetName(this Platform platform)
    {
      switch(platform)
      {
        case Platform.GameService:
          if(Application.platform !=  RuntimePlatform.Android)
            return "Game center";
          else
            return "Google";
        default:
          return platform.ToString();
      }
    }
  }
}
