/*
 * Shows the level computed from the local user's TOTAL_SCORE statistic, refreshing at start, on
 * each data-changed event and every half second.
 */
using PridaVia;
using Beldera.Gameserver;
using Beldera.Gameserver.Model;
using Beldera.Persist;
using Beldera.Tetrun;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GuiLevelViewer : GuiStoredIntViewer
{

    public void Start()
    {
        Updated();
        LocalUser.OnDataChanged += Updated;
        InvokeRepeating("Updated", 0.5f, 0.5f);
    }

	public void OnDestroy()
	{
		// Unhooks the static event so it no longer calls into this destroyed object.
		LocalUser.OnDataChanged -= Updated;
	}

    public void Updated()
    {

        CLogger.Log("data changed event received in level view");
        Updated(Source.LocalStorage);
    }

    public override void Updated(Source source = Source.LocalStorage)
    {
        // Overwrites any configured key, so this view always reads TOTAL_SCORE.
        intToView = "TOTAL_SCORE";
        int count = GameserverManager.LocalUser.GetStatistic(intToView);

        text.SetTranslatedText(prefix + Info.CalculateLevel(count) + postfix);
    }
}
