// Stand-in for Unity's player loop and asset database: the calls a host makes to do Unity's part
// (register assets and scene builders, set a serialized field, press keys, run one frame), and the
// messages, coroutines, triggers, destroys and scene loads that a frame runs, in Unity's order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.InputSystem;

namespace UnityEngine
{
    public static class Engine
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly List<GameObject> scene = new List<GameObject>();
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<(Object obj, float at)> doomed = new List<(Object, float)>();
        private static readonly Dictionary<BoxCollider, HashSet<CharacterController>> inside = new Dictionary<BoxCollider, HashSet<CharacterController>>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        private static readonly Dictionary<string, System.Action> builders = new Dictionary<string, System.Action>();
        private static bool loading, makingAssets;
        private static string pendingScene;
        internal static string activeScene = "";

        /// <summary>Clears every scene object, asset, builder, coroutine, key and the clock.</summary>
        public static void Reset()
        {
            foreach (var go in scene.ToList()) DestroyNow(go);
            foreach (var list in new IList[] { behaviours, coroutines, doomed }) list.Clear();
            inside.Clear();
            resources.Clear();
            builders.Clear();
            InputAction.Reset();
            pendingScene = null;
            activeScene = "";
            Time.time = 0f;
            Time.frameCount = 0;
        }

        /// <summary>Objects made inside build are assets: outside every scene, no messages.</summary>
        public static void Assets(System.Action build)
        {
            makingAssets = true;
            try { build(); } finally { makingAssets = false; }
        }

        public static void Resource(string path, Object asset) => resources[path] = asset;
        public static void Scene(string name, System.Action build) => builders[name] = build;

        /// <summary>Sets a field, private ones of base types included, as a scene's serialized data would.</summary>
        public static void SetField(object target, string field, object value)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var info = type.GetField(field, Members);
                if (info == null) continue;
                info.SetValue(target, value);
                return;
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }

        public static void PressKey(string key) => InputAction.KeyChanged(key, true);
        public static void ReleaseKey(string key) => InputAction.KeyChanged(key, false);

        /// <summary>Destroys the scene's objects and builds the named scene; the new objects then get Awake.</summary>
        public static void LoadScene(string name)
        {
            foreach (var go in scene.ToList()) DestroyNow(go);
            inside.Clear();
            pendingScene = null;
            activeScene = name;
            loading = true;
            try { builders[name](); } finally { loading = false; }
            foreach (var behaviour in behaviours.ToList())
                if (!behaviour.awoken && behaviour.gameObject.activeInHierarchy) Awake(behaviour);
        }

        /// <summary>Runs one frame of the given length: Start, triggers, Update, coroutines, destroys, scene load.</summary>
        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            for (var fresh = Live().Where(b => !b.started).ToList(); fresh.Count > 0; fresh = Live().Where(b => !b.started).ToList())
                foreach (var behaviour in fresh)
                {
                    if (!behaviour.awoken) Awake(behaviour);
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            Triggers();
            foreach (var behaviour in Live()) Send(behaviour, "Update");
            foreach (var routine in coroutines.ToList())
            {
                if (routine.stopped || routine.owner.destroyed || !routine.owner.gameObject.activeInHierarchy) coroutines.Remove(routine);
                else if (routine.lastFrame < Time.frameCount && Time.time >= routine.resumeAt) Step(routine);
            }
            foreach (var (obj, at) in doomed.Where(d => d.at <= Time.time).ToList())
            {
                doomed.Remove((obj, at));
                Destroy(obj, 0f);
            }
            if (pendingScene != null) LoadScene(pendingScene);
            Time.frameCount++;
        }

        internal static void RequestScene(string name) => pendingScene = name;
        internal static GameObject Find(Func<GameObject, bool> match) => scene.FirstOrDefault(g => g.activeInHierarchy && match(g));

        internal static void Created(GameObject go)
        {
            if (makingAssets) go.isAsset = true;
            else scene.Add(go);
        }

        internal static void Added(MonoBehaviour behaviour)
        {
            if (behaviour.gameObject.isAsset) return;
            behaviours.Add(behaviour);
            // Here Awake waits while a scene builder runs and only comes once the whole scene is
            // built. Unity's AddComponent sends Awake at once on an active object.
            if (!loading && behaviour.gameObject.activeInHierarchy) Awake(behaviour);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        /// <summary>Stops the owner's coroutines whose iterator type name contains the text; "" stops all.</summary>
        internal static void StopCoroutines(MonoBehaviour owner, string text)
        {
            foreach (var routine in coroutines.Where(c => c.owner == owner && c.routine.GetType().Name.Contains(text)))
                routine.stopped = true;
        }

        internal static void Destroy(Object obj, float delay)
        {
            // A zero delay destroys a GameObject at once, mid-frame, and only marks any other
            // object as destroyed. Unity's Destroy waits until the end of the current frame.
            if (delay > 0f) doomed.Add((obj, Time.time + delay));
            else if (obj is GameObject go) DestroyNow(go);
            else if (obj != null) obj.destroyed = true;
        }

        internal static GameObject Instantiate(GameObject original, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            var copy = Copy(original, map);
            copy.name = original.name + "(Clone)";
            copy.transform.SetParent(parent);
            // References that point inside the original point inside the copy.
            foreach (var component in map.Values.OfType<Component>())
                for (var type = component.GetType(); type != typeof(Component); type = type.BaseType)
                    foreach (var field in type.GetFields(Members))
                        if (field.GetValue(component) is Object value && map.TryGetValue(value, out var mapped))
                            field.SetValue(component, mapped);
            if (!loading)
                foreach (var behaviour in map.Values.OfType<MonoBehaviour>())
                    if (behaviour.gameObject.activeInHierarchy) Awake(behaviour);
            return copy;
        }

        private static GameObject Copy(GameObject original, Dictionary<Object, Object> map)
        {
            var go = new GameObject(original.name) { tag = original.tag, activeSelf = original.activeSelf };
            map[original] = go;
            map[original.transform] = go.transform;
            go.transform.localPosition = original.transform.localPosition;
            go.transform.localScale = original.transform.localScale;
            go.transform.angle = original.transform.angle;
            foreach (var component in original.components.Skip(1))
            {
                var clone = component.Clone();
                clone.gameObject = go;
                go.components.Add(clone);
                map[component] = clone;
                if (clone is MonoBehaviour behaviour)
                {
                    behaviour.awoken = behaviour.started = false;
                    behaviours.Add(behaviour);
                }
            }
            foreach (var child in original.transform.children)
                Copy(child.gameObject, map).transform.SetParent(go.transform);
            return go;
        }

        private static void DestroyNow(GameObject go)
        {
            go.destroyed = true;
            scene.Remove(go);
            go.transform.parent?.children.Remove(go.transform);
            foreach (var component in go.components)
            {
                if (component is MonoBehaviour behaviour && behaviours.Remove(behaviour) && behaviour.awoken) Send(behaviour, "OnDestroy");
                component.destroyed = true;
            }
            foreach (var child in go.transform.children.ToList()) DestroyNow(child.gameObject);
        }

        private static List<MonoBehaviour> Live() => behaviours.Where(b => b.gameObject.activeInHierarchy).ToList();

        private static void Awake(MonoBehaviour behaviour)
        {
            behaviour.awoken = true;
            Send(behaviour, "Awake");
        }

        private static void Step(Coroutine coroutine)
        {
            coroutine.lastFrame = Time.frameCount;
            bool more;
            try { more = coroutine.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more || coroutine.stopped) coroutines.Remove(coroutine);
            else coroutine.resumeAt = coroutine.routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0f;
        }

        private static void Triggers()
        {
            // A CharacterController counts as inside when its position point lies within a trigger
            // box, and only BoxCollider triggers are checked. Unity tests the colliders' volumes.
            var movers = scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<CharacterController>()).ToList();
            foreach (var box in scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<BoxCollider>()).Where(b => b.isTrigger).ToList())
            {
                if (!inside.TryGetValue(box, out var within)) inside[box] = within = new HashSet<CharacterController>();
                foreach (var mover in movers)
                {
                    var entered = box.Contains(mover.transform.position);
                    if (entered == within.Contains(mover)) continue;
                    if (entered) within.Add(mover);
                    else within.Remove(mover);
                    foreach (var behaviour in box.gameObject.components.OfType<MonoBehaviour>().ToList())
                        Send(behaviour, entered ? "OnTriggerEnter" : "OnTriggerExit", mover);
                }
            }
        }

        /// <summary>Calls the message found first from the behaviour's own type up through its bases, private ones included.</summary>
        private static void Send(MonoBehaviour behaviour, string message, params object[] args)
        {
            var type = behaviour.GetType();
            if (!messages.TryGetValue((type, message), out var method))
            {
                for (var t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethod(message, Members);
                messages[(type, message)] = method;
            }
            if (method == null || behaviour.destroyed) return;
            try { method.Invoke(behaviour, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }
    }
}
