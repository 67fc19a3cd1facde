using System;
using Beldera.JSONBase;

namespace Gesturator
{
    /// <summary>
    /// JSON records that tie gestures to other data.
    /// </summary>
    public static class GestureJSON
    {
        /// <summary>
        /// An in-app product that unlocks the gesture with code gestureUnlock (0 for none).
        /// </summary>
        [Serializable]
        public class IAPJson : Storable
        {
            public string productId;
            public int gestureUnlock;
        }
    }
}
