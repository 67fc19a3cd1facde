using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using System.Linq;
namespace ValueAnimator {

    public class ValAnimator : MonoBehaviour {
        public struct Command {
            public Transform transform;
            public Value data;
            public float time;
            public System.Action action;
            public float actionTimeNormalised;
            public IAnimatorCurve curve;
            public TimeType timeType;

            public Command(Transform transform, Value data, float time, System.Action action, float actionTimeNormalised, IAnimatorCurve curve = null, TimeType timeType = TimeType.RealTime) {
                this.transform = transform;
                this.data = data;
                this.time = time;
                this.action = action;
                this.actionTimeNormalised = actionTimeNormalised;
                this.curve = curve != null ? curve : AnimatorCurve.Linear;
                this.timeType = timeType;
            }
        }

        /// <summary>
        /// Keyed by transform instance id plus value id, so one transform can run one animation per
        /// value type at a time.
        /// </summary>
        Dictionary<int, Data> animated = new Dictionary<int, Data>();
        static Dictionary<string, ValAnimator> instances;
        public int debugCount;
        /// <summary>
        /// Cached snapshot of the registered ids, rebuilt whenever an instance registers.
        /// </summary>
        static string[] instanesIds = new string[0];
        public float speedScale = 1;
        public string id;
        float maxDelta = 1;

        /// <summary>
        /// Unregisters only itself, so a later animator that took over the id stays found.
        /// </summary>
        private void OnDestroy() {
            if (id!=null && instances != null && instances.ContainsKey(id) && instances[id] == this) {
                instances.Remove(id);
            }
        }
        
        public static string[] getInstances() {
            return instanesIds;
        }
        void updateInstances() {

            instanesIds = new List<string>(instances.Keys).ToArray();
        }

        public void Awake() {
            // Caps a single frame's step at 1/15 s (about 0.067) so a long pause does not jump
            // animations to their end.
            maxDelta = 1 / 15f;
        }

        void OnEnable() {
            // Only animators with a non-empty id are registered. If any registered instance was
            // destroyed, the whole registry is rebuilt, dropping the other entries too.
            if (id != string.Empty && id != null) {
                if (instances == null) {
                    instances = new Dictionary<string, ValAnimator>();
                } else {
                    foreach (var item in instances) {
                        if (item.Value == null) {
                            instances = new Dictionary<string, ValAnimator>();
                            break;
                        }
                    }
                }
                // A later animator with the same id replaces the earlier one.
                if (instances.ContainsKey(id))
                    instances.Remove(id);
                instances.Add(id, this);
                updateInstances();
            }
        }


        /// <summary>
        /// Returns instance of animator. Animator's id id mus be set.
        /// </summary>
        public static ValAnimator GetById(string id) {
            // Throws if no animator has registered yet, because the dictionary is created lazily
            // in OnEnable.
            if (instances.ContainsKey(id)) {
                return instances[id];
            }
            throw new System.Exception("ValAnimator with id " + id + "not found");
        }

        static ValAnimator _default = null;

        private bool inLoop;
        Queue<Command> waitngCommands = new Queue<Command>();

        /// <summary>
        /// Returns instance of default animator. Finds it or creates one
        /// </summary>
        public static ValAnimator GetDefault() {
            if (_default != null) {
                return _default;
            }
            // Reuses an animator found by name before creating a new one, so a scene-placed
            // default is picked up.
            GameObject go = GameObject.Find("_Default ValAnimator");
            if (go != null) {
                _default = go.GetComponent<ValAnimator>();
                if (_default != null)
                    return _default;
            }
            go = new GameObject();
            _default = go.AddComponent<ValAnimator>();
            go.name = "_Default ValAnimator";
            return _default;
        }
        /// <summary>
        /// Adds animation
        /// </summary>
        /// <param name="command">the command</param>
        public void addAnimation(Command command) {
            addAnimation(command.transform, command.data, command.time, command.action, command.actionTimeNormalised, command.curve, command.timeType);
        }
        /// <summary>
        /// Adds animation
        /// </summary>
        /// <param name="transform">transfom on wich should be applyed animation</param>
        /// <param name="function">modification function</param>
        /// <param name="time">duration in seconds</param>
        /// <param name="action">action to be performed</param>
        /// <param name="actionTimeNormalised">normalised animation position action will be performed. 0-1 or more</param>
        /// <param name="curve">spedd on wich value will be animated</param>
        /// <param name="timeType">TimeType time or realtime</param>
        public void addAnimation(Transform transform, System.Action<Data> function, float time, System.Action action = null, float actionTimeNormalised = 0, IAnimatorCurve curve = null, TimeType timeType = TimeType.RealTime) {
            addAnimation(transform, new UniversalAnimation(function), time, action, actionTimeNormalised, curve, timeType);
        }

        /// <summary>
        /// removes transforms from queue, when multiple transforms are on queue, it removes one with transform field same as in parameter
        /// </summary>
        /// <param name="transform">transfom on wich should be applyed animation</param>
        /// <returns>was removed</returns>
        public bool removeAnimation(Transform transform) {
            // Removes only the first matching entry; call repeatedly to clear every animation on a
            // transform.
            int toRemove = -1;
            foreach (var item in animated) {
                if (item.Value.tr == transform) {
                    toRemove = item.Key;
                    break;
                }
            }
            if (toRemove != -1) {
                animated.Remove(toRemove);
                return true;
            }
                
           return false; 
        }

        IEnumerator ImmediatellyFinishOnNextFrame(Data dataForAnimator) {
            // Waits one frame so completion happens after the caller's current code has run.
            yield return null;
            // A huge delta drives the value past its end.
            dataForAnimator.process(10000);// for immediatelly finish of intervals
            // The action still fires once if processing did not already invoke it.
            if (!dataForAnimator.actionInvoked && dataForAnimator.action!=null) dataForAnimator.action.Invoke();
            dataForAnimator.end();
        }

        /// <summary>
        /// Adds animation
        /// </summary>
        /// <param name="transform">transfom on wich should be applyed animation</param>
        /// <param name="function">modification function</param>
        /// <param name="time">duration in seconds</param>
        /// <param name="action">action to be performed</param>
        /// <param name="actionTimeNormalised">normalised animation position action will be performed. 0-1 or more</param>
        /// <param name="curve">spedd on wich value will be animated</param>
        /// <param name="timeType">TimeType time or realtime</param>
        public void addAnimation(Transform transform, Value data, float time, System.Action action = null, float actionTimeNormalised = 0, IAnimatorCurve curve = null, TimeType timeType = TimeType.RealTime) {
            // While Update iterates the dictionary it cannot be modified, so commands are queued
            // and replayed after the loop.
            if (inLoop) {
                waitngCommands.Enqueue(new Command(transform, data, time, action, actionTimeNormalised, curve, timeType));
                return;
            }
            // speedScale multiplies duration: 2 makes animations take twice as long.
            time *= speedScale;
            // Must match the key computed for each MultiValue member below so a combined animation
            // can find and disable single ones.
            int hash = transform.GetInstanceID() + data.getId();
            // The object is activated so the animation becomes visible.
            if (!transform.gameObject.activeSelf) {
                transform.gameObject.SetActive(true);
            }
            Data dataForAnimator = new Data(transform, data, time, action, actionTimeNormalised, curve, timeType);
            if (data is MultiValue) {
                foreach (var item in ((MultiValue)data).values) {
                    int itemHash = transform.GetInstanceID() + item.getId();
                    if (animated.ContainsKey(itemHash)) {
                        // Single-value animations covered by this MultiValue stop applying but
                        // remain in the dictionary.
                        animated[itemHash].disableProccess = true;
                    }
                }
            }
            if (animated.ContainsKey(hash)) {
                // Durations under 5 ms are finished next frame instead of animated, and any
                // running animation with the same key is dropped.
                if (time<0.005f) {
                    StartCoroutine(ImmediatellyFinishOnNextFrame(dataForAnimator));
                    animated.Remove(hash);
                } else {
                    // A new animation on the same key replaces the running one without calling its
                    // end.
                    animated[hash] = dataForAnimator;
                }
            }else {
                if (time<0.005) {
                    StartCoroutine(ImmediatellyFinishOnNextFrame(dataForAnimator));
                } else {
                    animated.Add(hash, dataForAnimator);
                }
            }
            // Re-enables Update, which switches itself off when nothing is animated.
            if (!enabled) enabled = true;
        }

        /// <summary>
        /// Clears all values on queue
        /// </summary>
        public void resetAll() {
            animated = new Dictionary<int, Data>();
        }

        void Update() {

            // A big frame on either clock clamps every animation to maxDelta, regardless of its
            // time type.
            bool unscaledDeltaTimeIsBig = (Time.unscaledDeltaTime > maxDelta || Time.deltaTime > maxDelta); //delta between updates is big, probably game was paused. do not count whole delta, use maxDelta instead
            debugCount = animated.Count;
            if (animated.Count == 0) {
                // Disabling takes effect after this frame, so the loop still runs once with
                // nothing.
                enabled = false;
            }
            int[] remove = new int[animated.Count];
            int removeInc = 0;
            inLoop = true;
            foreach (var item in animated) {
                float delta;
                if (unscaledDeltaTimeIsBig) {
                    delta = maxDelta;
                } else {
                    if (item.Value.timeType == TimeType.RealTime) {
                        delta = Time.unscaledDeltaTime;
                    } else {
                        delta = Time.deltaTime;
                    }
                }
                // process returning false means finished; end is called before removal.
                if (!item.Value.process(delta)) {
                    remove[removeInc++] = item.Key;
                    item.Value.end();
                }
            }
            for (int i = 0; i < removeInc; i++) {
                animated.Remove(remove[i]);
            }
            inLoop = false;
            // Replayed commands are added after removals, so they may replace animations that just
            // ended.
            while (waitngCommands.Count > 0) {
                addAnimation(waitngCommands.Dequeue());
            }
        }
    }
}
