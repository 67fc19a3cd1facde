using System;
using UnityEngine;
using UnityEngine.UI;

namespace Store
{
    /// <summary>
    /// The store window's parts: the back button, the header and the scroll view that holds the
    /// lists.
    /// </summary>
    [Serializable]
    public class StoreRenderer
    {
        public Button back;
        public Text header;
        public RectTransform scrollableContainer;
        public ScrollRect scrollRect;
        public Scrollbar verticalSc;
        public Scrollbar horizonatlSc;
    }
}
