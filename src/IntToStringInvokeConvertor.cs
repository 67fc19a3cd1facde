/*
 * Maps an int to a string through a table set in the Inspector and passes that string on through a
 * UnityEvent.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class IntToStringInvokeConvertor : MonoBehaviour
{
    [Serializable]
    public class OnInvoke : UnityEvent<string> { }

    [SerializeField]
    public Pair[] convertTable;

    [SerializeField]
    public OnInvoke onInvoke = new OnInvoke();

    public void Invoke(int number)
    {
        // The scan stops at the first match, so with duplicate numbers the first entry wins. A
        // number with no entry fires nothing.
        for (int i = 0; i < convertTable.Length; i++)
        {
            if (convertTable[i].number == number)
            {
                onInvoke.Invoke(convertTable[i].text);
                return;
            }
        }
    }

    [Serializable]
    public struct Pair
    {
        public int number;
        public string text;
    }
}
