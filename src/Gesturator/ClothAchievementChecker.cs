using System;

namespace Gesturator
{
    /// <summary>
    /// Holds the cloth achievement entries listed by ClothAchievementSetup.
    /// </summary>
    public static class ClothAchievementChecker
    {
        [Serializable]
        public class ClothAch
        {
        }
    }
}
