/*
 * Keeps an event bus keyed by event type, with handlers stored per type in subscription order. A
 * handler either receives the event object or ignores it. call<T> runs every handler stored under
 * typeof(T). A handler that throws is logged and the rest still run. While a type is being
 * dispatched, unsubscribes for it are queued in waitingActions and run once the loop ends, so the
 * list is never shortened under the loop. Static helpers list event types by reflection for
 * inspector pickers. The instance subscribes itself to Restart, Exit, PauseStart and PauseEnd to
 * reload the scene, load the menu, and change time scaling.
 */
using PridaVia;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelOperations : UnityEngine.Singleton<LevelOperations, UnityEngine.DestroyOnLoad>
{

    /// <summary>
    /// Common shape of a stored handler. context is compared with the context given to call(data,
    /// context), call runs the handler, and isAction tells unsubscribe which entry holds a given
    /// delegate.
    /// </summary>
    private interface IObjectAction
    {
        GameObject context { get; }
        void call<T>(T data) where T : class;
        bool isAction(object action);
    }

    /// <summary>
    /// Handler that takes no event object, so call ignores its data. The one-argument constructor
    /// leaves obj null, which the context filter treats as matching every context.
    /// </summary>
    private class ParameterLessObjectAction : IObjectAction
    {
        public GameObject context { get { return obj; } }
        public GameObject obj;
        public Action action;
        public ParameterLessObjectAction(Action action, GameObject obj)
        {
            this.action = action;
            this.obj = obj;
        }

        public ParameterLessObjectAction(Action action)
        {
            this.action = action;
        }

        public void call<T>(T data) where T : class
        {
            action.Invoke();
        }

        /// <summary>
        /// Uses delegate equality, which compares target and method, so a fresh delegate made from
        /// the same method on the same object matches and can unsubscribe it.
        /// </summary>
        public bool isAction(object act)
        {
            var act2 = act as Action;
            if (act2 == action)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Handler for event type T that either receives the event or ignores it. The choice is fixed
    /// at construction by storing callWithParamater or callParameterless in processAction, so call
    /// needs no branch.
    /// </summary>
    private class ObjectAction<T> : IObjectAction where T : class, IBelderaEvent
    {
        public Action<T> action;
        Action<T> processAction;
        public Action actionParameterLess;
        public GameObject obj;
        public ObjectAction(Action<T> action, GameObject obj)
        {
            this.action = action;
            this.obj = obj;
            actionParameterLess = null;
            processAction = callWithParamater<T>;
        }
        public ObjectAction(Action<T> action)
        {
            this.action = action;
            obj = null;
            actionParameterLess = null;
            processAction = callWithParamater<T>;
        }
        public ObjectAction(Action action,GameObject obj)
        {
            this.action = null;
            this.obj = obj;
            actionParameterLess = action;
            processAction = callParameterless<T>;
        }
        public ObjectAction(Action action)
        {
            this.action = null;
            obj = null;
            actionParameterLess = action;
            processAction = callParameterless<T>;
        }

        public GameObject context { get { return obj; } }

        void callParameterless<T2>(T2 data) where T2 : class
        {
            actionParameterLess.Invoke();
        }
        void callWithParamater<T2>(T2 data) where T2 : class
        {
            action.Invoke(data as T);
        }
        public void call<T2>(T2 data) where T2 : class
        {
            // data is cast with as T, so an argument of another type reaches a typed handler as
            // null instead of throwing.
            processAction.Invoke(data as T);
        }

        /// <summary>
        /// Only the Action&lt;T&gt; field is compared. For entries built from a parameterless
        /// Action that field is null, so a non-null Action&lt;T&gt; cannot match them.
        /// </summary>
        public bool isAction(object act)
        {
            var act2 = act as Action<T>;
            if (act2 == null) return false;
            if (act2 == action)
            {
                return true;
            }
            return false;
        }

    }

    /// <summary>
    /// Filled on the first getAllEvents call and reused afterwards. An empty result counts as
    /// unfilled, so the assembly is scanned again.
    /// </summary>
    static Type[] cached;
    /// <summary>
    /// Scans only the assembly that declares IBelderaEvent, so event types in other assemblies are
    /// not listed; the result includes the interface and abstract bases too.
    /// </summary>
    public static Type[] getAllEvents()
    {
        if (cached == null || cached.Length == 0)
        {
            var types = Assembly.GetAssembly(typeof(IBelderaEvent)).GetTypes();
            cached = types.Where(type => typeof(IBelderaEvent).IsAssignableFrom(type)).ToArray();
        }
        return cached;
    }

    static SerializableSystemType[] cachedSerialised;
    /// <summary>
    /// Wraps each type from getAllEvents in a SerializableSystemType in the same order, and caches
    /// the array under the same empty-means-rebuild rule.
    /// </summary>
    public static SerializableSystemType[] getAllEventsSerialised()
    {
        if (cachedSerialised == null || cachedSerialised.Length == 0)
        {
            var types = getAllEvents();
            cachedSerialised = new SerializableSystemType[types.Length];
            for (int i = 0; i < types.Length; i++)
            {
                cachedSerialised[i] = new SerializableSystemType(types[i]);
            }
        }
        return cachedSerialised;
    }


    /// <summary>
    /// Lookups use exact typeof(T), so a handler registered for a base type or interface does not
    /// receive derived events.
    /// </summary>
    Dictionary<Type, List<IObjectAction>> acts = new Dictionary<Type, List<IObjectAction>>();
    /// <summary>
    /// Types whose call loop is running; unsubscribes for these types are deferred.
    /// </summary>
    private readonly HashSet<Type> processingCalls = new HashSet<Type>();
    /// <summary>
    /// Per-type FIFO of deferred work, drained by call after its loop for that type.
    /// </summary>
    Dictionary<Type, Queue<Action>> waitingActions = new Dictionary<Type, Queue<Action>>();

    public LevelOperations() : base() { }

    /// <summary>
    /// Creates the list on first use. There is no duplicate check, so subscribing the same delegate
    /// twice runs it twice per call, and each unsubscribe removes one entry.
    /// </summary>
    public void subscribe<T>(Action<T> action, GameObject context) where T : class, IBelderaEvent
    {

        if (!acts.ContainsKey(typeof(T)))
        {
            acts.Add(typeof(T), new List<IObjectAction>());
        }
        acts[typeof(T)].Add(new ObjectAction<T>(action, context));
    }

    /// <summary>
    /// The type is not checked against IBelderaEvent; it only has to equal the T later passed to
    /// call for the handler to be reached.
    /// </summary>
    public void subscribe(Type type, Action action, GameObject context)
    {
        if (!acts.ContainsKey(type))
        {
            acts.Add(type, new List<IObjectAction>());
        }
        acts[type].Add(new ParameterLessObjectAction(action, context));
    }

    public void OnEnable()
    {
    }

    public void subscribe(Type type, Action action) { subscribe(type, action, null); }
    public void subscribe<T>(Action action, GameObject context) where T : class, IBelderaEvent
    {
        if (!acts.ContainsKey(typeof(T)))
        {
            acts.Add(typeof(T), new List<IObjectAction>());
        }
        acts[typeof(T)].Add(new ParameterLessObjectAction(action, context));
    }
    public void subscribe<T>(Action<T> action) where T : class, IBelderaEvent { subscribe(action, null); }
    public void subscribe<T>(Action action) where T : class, IBelderaEvent { subscribe<T>(action, null); }





    /// <summary>
    /// Does nothing while applicationIsQuitting is true.
    /// </summary>
    public static void Unsubscribe(Type type, Action action)
    {
        if (!applicationIsQuitting)
            Instance.UnsubscribeInternal(type, action);
    }
    public static void Unsubscribe<T>(Action<T> action) where T : class, IBelderaEvent
    {
        if (!applicationIsQuitting)
            Instance.UnsubscribeInternal<T>(action);
    }

    void UnsubscribeInternal<T>(Action<T> action) where T : class, IBelderaEvent
    {
            var type = typeof(T);

            // Removing during call's loop would shrink the list under its fixed count. The removal
            // is therefore queued and retried after the loop, when the type is no longer marked.
            if (processingCalls.Contains(type))
            {
                AddActionAfterCallEnd(type, () => UnsubscribeInternal<T>(action));
                return;
            }
       
            if (acts.ContainsKey(type))
            {
                // Removes only the first matching entry. Returning right after Remove keeps the
                // stale count from being used on the shorter list.
                var count = acts[type].Count;
                for (int i = 0; i < count; i++)
                {
                    if (acts[type][i].isAction(action))
                    {
                        acts[type].Remove(acts[type][i]);
                        return;
                    }
                }
            }
    }

    /// <summary>
    /// Same deferral and first-match removal as the generic version, plus log lines. Typed entries
    /// compare against an Action&lt;T&gt;, so a plain Action only matches parameterless entries.
    /// </summary>
    private void UnsubscribeInternal(Type type, Action action)
    {
        var eType = type;
      


        if (processingCalls.Contains(type))
        {
            CLogger.LogFormat("#IMPORTANT# setting to unsubscribe later {0} {1}", eType, action.GetDelegateName());
            AddActionAfterCallEnd(type, () => UnsubscribeInternal(type, action));
            return;
        }
        if (acts.ContainsKey(eType))
        {
            var count = acts[eType].Count;
            CLogger.LogFormat("#IMPORTANT# unsubscribing {0}, {1} count to test {2}", eType, action.GetDelegateName(), count);
            for (int i = 0; i < count; i++)
            {
                if (acts[eType][i].isAction(action))
                {
                    acts[eType].Remove(acts[eType][i]);
                    CLogger.LogFormat("#IMPORTANT# unsubscribed {0}", eType);
                    return;
                }
            }
        }
        else
        {
            CLogger.LogFormat("#IMPORTANT# no actions to unsubscribe {0}", eType);
        }
    }

    /// <summary>
    /// A queue is created on first deferral for its type and kept afterwards. call empties it and
    /// later deferrals reuse it.
    /// </summary>
    void AddActionAfterCallEnd(Type type, Action action)
    {
        Queue<Action> actions;
        if (!waitingActions.ContainsKey(type))
        {
            actions = new Queue<Action>();
            waitingActions.Add(type, actions);
        }
        else
        {
            actions = waitingActions[type];
        }
        actions.Enqueue(action);
    }

    /// <summary>
    /// T is the static type argument, not data.GetType(). For example,
    /// call(BelderaEvent&lt;Restart&gt;.Default) infers T as Restart and runs the Restart list.
    /// </summary>
    public void call<T>(T data) where T : class, IBelderaEvent
    {
        processingCalls.Add(typeof(T));
        if (Debug.isDebugBuild) { }

        // An empty list lets the indexing below run without a missing-key exception when nobody
        // has subscribed.
        if (!acts.ContainsKey(typeof(T)))
        {
            acts.Add(typeof(T), new List<IObjectAction>());
        }

        var eType = typeof(T);

        // count is read once, so a handler subscribed during dispatch first runs on the next call.
        var count = acts[eType].Count;
        for (int i = 0; i < count; i++)
        {
            try
            {
                acts[eType][i].call(data);


            }
            catch (Exception e)
            {
                // The failure is logged and the loop goes on with the next handler.
                Debug.LogErrorFormat("Error {0}",e);
            }
        }



        // The type is unmarked before draining, so deferred unsubscribes run directly instead of
        // queueing themselves again.
        processingCalls.Remove(typeof(T));
        if (waitingActions.ContainsKey(eType))
        {
            var queue = waitingActions[eType];

            while (queue.Count > 0)
            {
                CLogger.LogFormat("#IMPORTANT# caling waiting actions {0}", eType);
                queue.Dequeue()();
            }
        }
        CLogger.LogFormat<LevelOperations>("calling {0}", typeof(T));
        if (Debug.isDebugBuild) { }
    }

    /// <summary>
    /// Runs handlers whose context matches, plus all handlers when context is null and handlers
    /// subscribed without a context.
    /// </summary>
    public void call<T>(T data, GameObject context) where T : class, IBelderaEvent
    {
        processingCalls.Add(typeof(T));
        if (Debug.isDebugBuild) { }

        if (!acts.ContainsKey(typeof(T)))
        {
            acts.Add(typeof(T), new List<IObjectAction>());
        }

        var eType = typeof(T);

        var count = acts[eType].Count;
        for (int i = 0; i < count; i++)
        {
            var act = acts[eType][i];
            // Example: with handlers whose contexts are A, B and none, a call with A runs the A
            // handler and the context-free one, while a call with null runs all three.
            if (act.context == context || context == null || act.context == null)
            {
                try
                {
                    act.call(data);
                }
                catch (Exception e)
                {
                    Debug.LogErrorFormat("Error {0}",e);
                }
            }
        }

        processingCalls.Remove(typeof(T));
        if (waitingActions.ContainsKey(eType))
        {
            var queue = waitingActions[eType];
            while (queue.Count > 0)
            {
                queue.Dequeue()();
            }
        }
        if (Debug.isDebugBuild) { }
         }

    /// <summary>
    /// Registers the instance's own handlers through the parameterless-handler overloads, since
    /// these methods take no event object.
    /// </summary>
    void Start()
    {
        subscribe<Restart>(restart);
        subscribe<Exit>(exit);
        subscribe<PauseStart>(pauseStart);
        subscribe<PauseEnd>(pauseEnd);
    }
    void restart()
    {
        // Reloads the level by the active scene's name through LevelLoader.
        UnityEngine.Singleton<Levels.LevelLoader, UnityEngine.DontDestroyOnLoad>.Instance.loadLevel(SceneManager.GetActiveScene().name);
    }
    void exit()
    {
        // Sets the LevelLoader color to black before loading the scene named menu.
        UnityEngine.Singleton<Levels.LevelLoader, UnityEngine.DontDestroyOnLoad>.Instance.setColor(Color.black);
        UnityEngine.Singleton<Levels.LevelLoader, UnityEngine.DontDestroyOnLoad>.Instance.loadLevel("menu");
    }

    void pauseStart()
    {   
        // Acts only after the tutorial is done and while gamePhase is Playing. pauseEnd checks the
        // same condition on its own, so if the phase changes during a pause, the resume call is
        // skipped.
        if(TutorialManager.instance.tutorialDone && UnityEngine.Singleton<LevelStats, UnityEngine.DestroyOnLoad>.Instance.gamePhase==GamePhases.Playing) UnityEngine.Singleton<TimeScaler, UnityEngine.DestroyOnLoad>.Instance.setTime(0f, 0f, true);
    }

    void pauseEnd()
    {
        if (TutorialManager.instance.tutorialDone && UnityEngine.Singleton<LevelStats, UnityEngine.DestroyOnLoad>.Instance.gamePhase == GamePhases.Playing) TimeScaler.resetToGameTime(2f, false);
    }
}
