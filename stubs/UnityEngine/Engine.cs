// Stand-in for the Unity engine's player loop. Not part of Unity's API: the host program (Player/)
// and the tests call Frame once a frame, Reset between runs, and MakePrefab for prefab assets.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Frame first runs the actions queued for it and activates pending scenes. It then advances
    /// the frame count, runs each fixed step that game time (frame × Time.deltaTime) has passed and
    /// resumes coroutines waiting on one, and gives each running behaviour Start once, then Update.
    /// Next it resumes coroutines whose wait has ended, then those waiting for the end of the
    /// frame, and last destroys what Destroy queued. Components added inside Build wake only when
    /// the build is over.
    /// </summary>
    public static class Engine
    {
        /// <summary>
        /// Where the log, OpenURL and the ad stand-in print.
        /// </summary>
        public static TextWriter Out = Console.Out;
        public static bool quitRequested;

        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Action> nextFrame = new List<Action>();
        internal static int frame;
        internal static int fixedSteps;
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static List<Component> building;

        internal static double now
        {
            get { return frame * (double)Time.deltaTime; }
        }

        /// <summary>
        /// Forgets every object, scene, setting read and input: a fresh start of the program.
        /// </summary>
        public static void Reset()
        {
            foreach (Object obj in Object.live.Values)
                obj.destroyed = true;
            Object.live.Clear();
            behaviours.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            nextFrame.Clear();
            frame = 0;
            fixedSteps = 0;
            quitRequested = false;
            Random.state = new System.Random(0);
            PlayerPrefs.prefs = null;
            Resources.loaded.Clear();
            SceneManager.Reset();
        }

        /// <summary>
        /// Runs one frame: fixed steps, Start and Update, coroutines, the end of the frame.
        /// </summary>
        public static void Frame()
        {
            Action[] due = nextFrame.ToArray();
            nextFrame.Clear();
            foreach (Action action in due)
                action();
            SceneManager.ActivatePending();

            frame++;
            while ((fixedSteps + 1) * (double)Time.fixedDeltaTime <= now + 1e-9)
            {
                fixedSteps++;
                Resume(c => c.wait is WaitForFixedUpdate && c.waitFixedStep < fixedSteps);
            }

            MonoBehaviour[] running = behaviours.ToArray();
            foreach (MonoBehaviour behaviour in running)
            {
                if (Runs(behaviour) && !behaviour.started)
                {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
            }
            // Neither FixedUpdate nor LateUpdate is ever called, unlike Unity's player loop.
            foreach (MonoBehaviour behaviour in running)
                if (Runs(behaviour) && behaviour.started)
                    Call(behaviour, "Update");

            Resume(c => c.waitFrame < frame && Ready(c.wait));
            Resume(c => c.wait is WaitForEndOfFrame);

            Object[] doomed = destroyQueue.ToArray();
            destroyQueue.Clear();
            foreach (Object obj in doomed)
                DestroyNow(obj);
            Input.EndFrame();
        }

        /// <summary>
        /// Marks a GameObject as a prefab asset: outside every scene, copied by Instantiate.
        /// </summary>
        public static void MakePrefab(GameObject prefab)
        {
            prefab.isAsset = true;
        }

        /// <summary>
        /// Runs build, holding back Awake and OnEnable of what it adds until it is done, as a scene
        /// file's objects get their fields before they wake.
        /// </summary>
        internal static void Build(Action build)
        {
            List<Component> outer = building;
            building = new List<Component>();
            List<Component> added = building;
            try
            {
                build();
            }
            finally
            {
                building = outer;
            }
            foreach (Component component in added)
                Awaken(component);
        }

        internal static void Added(Component component)
        {
            if (component is MonoBehaviour behaviour)
                behaviours.Add(behaviour);
            if (building != null)
                building.Add(component);
            else
                Awaken(component);
        }

        private static void Awaken(Component component)
        {
            // OnEnable follows Awake even when enabled is false, unlike Unity, which calls
            // OnEnable only for an enabled component.
            if (component is MonoBehaviour behaviour && behaviour && !behaviour.awoken)
            {
                behaviour.awoken = true;
                Call(behaviour, "Awake");
                Call(behaviour, "OnEnable");
            }
        }

        private static bool Runs(MonoBehaviour behaviour)
        {
            return behaviour && behaviour.awoken && behaviour.enabled && behaviour.gameObject.inScene;
        }

        /// <summary>
        /// Calls a private lifecycle method by name; an exception is logged and ends only this call.
        /// </summary>
        internal static void Call(object target, string method)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                MethodInfo info = type.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (info == null)
                    continue;
                try
                {
                    info.Invoke(target, null);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException);
                }
                return;
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine { owner = owner };
            coroutine.stack.Push(routine);
            coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        private static bool Ready(object wait)
        {
            if (wait is WaitForSeconds seconds)
                return now >= seconds.until;
            if (wait is AsyncOperation operation)
                return operation.isDone;
            return !(wait is WaitForFixedUpdate) && !(wait is WaitForEndOfFrame);
        }

        private static void Resume(Func<Coroutine, bool> due)
        {
            foreach (Coroutine coroutine in coroutines.ToArray())
                if (!coroutine.done && due(coroutine))
                    Step(coroutine);
            coroutines.RemoveAll(c => c.done);
        }

        /// <summary>
        /// Runs the coroutine to its next yield; a nested IEnumerator runs to its end first.
        /// </summary>
        private static void Step(Coroutine coroutine)
        {
            while (!coroutine.done)
            {
                if (!coroutine.owner)
                    break;
                IEnumerator top = coroutine.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    break;
                }
                if (!more)
                {
                    coroutine.stack.Pop();
                    if (coroutine.stack.Count == 0)
                        break;
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    coroutine.stack.Push(nested);
                    continue;
                }
                coroutine.wait = top.Current;
                coroutine.waitFrame = frame;
                coroutine.waitFixedStep = fixedSteps;
                if (coroutine.wait is WaitForSeconds seconds)
                    seconds.until = now + seconds.seconds;
                return;
            }
            coroutine.done = true;
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj)
                return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray())
                    DestroyNow(child.gameObject);
                foreach (Component component in go.components.ToArray())
                    DestroyNow(component);
                go.transform.SetParent(null, false);
            }
            else if (obj is Component component)
            {
                // OnDisable is not called before OnDestroy here, unlike Unity.
                if (component is MonoBehaviour behaviour && behaviour.awoken)
                    Call(behaviour, "OnDestroy");
                behaviours.Remove(component as MonoBehaviour);
            }
            obj.destroyed = true;
            Object.live.Remove(obj.instanceID);
        }
    }
}
