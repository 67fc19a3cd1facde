/*
 * Shows the integer stored in PersistData under intToView, between prefix and postfix. It
 * subscribes to changes of that key at start and refreshes on enable.
 */
using Beldera.Persist;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GuiStoredIntViewer : MonoBehaviour
{
    public TMP_Text text;

    public string prefix;
    public string postfix;

    public string intToView;

    void Start()
    {

        Singleton<PersistData, DontDestroyOnLoad>.Instance.Subscribe(Updated, intToView);
        Updated(Source.LocalStorage);
    }

	private void OnEnable()
	{
		Updated(Source.LocalStorage);
	}

	private void OnDestroy()
    {
		PersistData.Unsubscribe(intToView, Updated);
	}

    /// <summary>
    /// Virtual so a subclass can read another source; the source argument isn't used here.
    /// </summary>
    public virtual void Updated(Source source = Source.LocalStorage)
    {
        
        int count = Singleton<PersistData, DontDestroyOnLoad>.Instance.Get<int>(intToView);

        Debug.Log("returned money = " + count);
        text.SetTranslatedText(prefix + count + postfix);
    }


}
