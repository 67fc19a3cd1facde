/*
 * Applies QualityManager's quality level to scene objects: each component subscribes on Awake,
 * applies the current level at once, and unsubscribes on destroy. All three variants use the same
 * rule: shown when the level equals quality, or is higher and visibleOnHigher is set. The base
 * class turns the GameObject on or off, one subclass pauses a ValAnimator by setting its speed to
 * zero, and the other enables or disables a list of components.
 */
using AdvancedInspector;
using UnityEngine;
using ValueAnimator;

namespace Quality
{
    [RequireComponent(typeof(ValAnimator))]
    public class AnimationDisableByQuality : EnableOnQuality
    {
        ValAnimator anim;
        ValAnimator Anim
        {
            get
            {
                // Fetched on first use and cached; the RequireComponent attribute makes sure a
                // ValAnimator is present.
                if(anim == null)
                {
                    anim = GetComponent<ValAnimator>();
                }
                return anim;
            }
        }
        public override void QualityChanged(int q)
        {
            // Example: with quality 1 and visibleOnHigher set, level 2 plays and level 0 pauses;
            // without the flag, only level 1 plays.
            bool show = quality == q || (quality < q && visibleOnHigher);
            Anim.speedScale = show ? 1 : 0;
        }
    }
    public class EnableComponentsOnQuality : EnableOnQuality
    {
        public MonoBehaviour[] components;
        public override void QualityChanged(int q)
        {
            bool show = quality == q || (quality < q && visibleOnHigher);
            for (int i = 0; i < components.Length; i++)
            {
                var comp = components[i];
                // Empty slots in the array are skipped.
                if(comp != null)
                {
                    comp.enabled = show;
                }
            }
        }
    }
    public class EnableOnQuality : MonoBehaviour
    {
        public int quality;
        public bool visibleOnHigher;
        [Inspect(-1)]
        public int ActualQuality 
        {
            get
            {
                return QualityManager.Quality;
            }
        }
        public virtual void QualityChanged(int q)
        {
            gameObject.SetActive(quality == q || (quality < q && visibleOnHigher));
        }
        public void Awake()
        {
            QualityManager.OnQualityChanged += QualityChanged;
            // Applied at once, so the object matches the current level before any change event
            // arrives.
            QualityChanged(ActualQuality);
        }
        public void OnDestroy()
        {
            QualityManager.OnQualityChanged -= QualityChanged;
        }
    }
}
