/*
 * Base for components that react to quality changes: each one is subscribed to QualityManager's
 * static event while enabled, and enabling also applies the current level at once rather than
 * waiting for the next change.
 */
using UnityEngine;

namespace Quality
{
    public abstract class QualityDependent : MonoBehaviour
    {
        [AdvancedInspector.Inspect(-1)]
        public int ActualQuality
        {
            get {
                return QualityManager.Quality;
            }
        }

        public void OnEnable()
        {
            QualityManager.OnQualityChanged += QualityChanged;
            QualityChanged(QualityManager.Quality);
        }

        public void OnDisable()
        {
            QualityManager.OnQualityChanged -= QualityChanged;
        }

        public abstract void QualityChanged(int quality);

    }
}
