/*
 * Checks the logger's filters and the per-run game counter. A typed info line shows with a #Type#
 * prefix, but a typed warning shows only once the type is added. With globalAllow off a plain line
 * is dropped while an error still passes. A boot and a restart count two games.
 */
using Levels;
using PridaVia;
using SyleMex;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class LoggerTests : GameTest
    {
        [Fact]
        public void LinesFollowTheSettingsFilters()
        {
            CLogger.Log<LevelLoader>("loading");
            CLogger.LogWarning<LevelLoader>("hidden warning");
            CLogger.Instance.addNew(typeof(LevelLoader));
            CLogger.LogWarning<LevelLoader>("shown warning");
            CLogger.Instance.globalAllow = false;
            CLogger.Log("hidden line");
            CLogger.LogError("error line");
            Assert.Equal(new[] { "#LevelLoader#loading", "#LevelLoader#shown warning", "error line" }, Log);
        }

        [Fact]
        public void EachRunCountsAGame()
        {
            Boot();
            EndRun();
            Restart();
            Assert.Equal(2, PlayerPrefs.GetInt(StoredInt.gameCount.ToString()));
        }
    }
}
