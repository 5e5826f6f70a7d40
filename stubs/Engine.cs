// Plain stand-in for the Unity engine: objects, components, transforms, coroutines and a frame runner.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string mName;
        internal bool mDestroyed;

        public virtual string name { get { return mName; } set { mName = value; } }

        public static void Destroy(Object pObject)
        {
            if (pObject is GameObject lGo)
            {
                lGo.transform.SetParent(null);
                foreach (Component lComp in lGo.GetComponentsInChildren<Component>(true))
                {
                    lComp.mDestroyed = lComp.gameObject.mDestroyed = true;
                }
            }
            else if (pObject is Component lComp)
            {
                lComp.gameObject.mComponents.Remove(lComp);
                lComp.mDestroyed = true;
            }
        }

        /// <summary>
        /// Unlike Unity, the clone keeps only public fields of game types; private fields marked
        /// SerializeField, which Unity copies, keep the defaults that Activator gives them.
        /// </summary>
        public static T Instantiate<T>(T pOriginal) where T : Object
        {
            GameObject lSource = pOriginal as GameObject ?? (pOriginal as Component).gameObject;
            Dictionary<Object, Object> lMap = new Dictionary<Object, Object>();
            GameObject lCopy = CloneTree(lSource, lMap);
            foreach (KeyValuePair<Object, Object> lPair in lMap.Where(p => p.Key is Component).ToList())
            {
                for (Type lType = lPair.Key.GetType(); lType != typeof(Component); lType = lType.BaseType)
                {
                    bool lEngine = lType.Assembly == typeof(Object).Assembly;
                    foreach (FieldInfo lField in lType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if ((lEngine || lField.IsPublic) && !lField.IsNotSerialized)
                        {
                            lField.SetValue(lPair.Value, Remap(lField.GetValue(lPair.Key), lMap));
                        }
                    }
                }
            }
            foreach (Component lComp in lCopy.GetComponentsInChildren<Component>(true))
            {
                // Awake runs for every cloned behaviour, including those on inactive objects.
                // Unity defers Awake on an inactive object until it is activated.
                Engine.Added(lComp);
            }
            return (T)lMap[pOriginal];
        }

        private static GameObject CloneTree(GameObject pSource, Dictionary<Object, Object> pMap)
        {
            // The clone keeps the source's name, whereas Unity adds "(Clone)" to the root's name.
            GameObject lGo = new GameObject(pSource.name, false);
            lGo.mActive = pSource.mActive;
            pMap[pSource] = lGo;
            foreach (Component lComp in pSource.mComponents)
            {
                Component lCopy = (Component)Activator.CreateInstance(lComp.GetType(), true);
                lCopy.gameObject = lGo;
                lGo.mComponents.Add(lCopy);
                pMap[lComp] = lCopy;
            }
            foreach (Transform lChild in pSource.transform)
            {
                CloneTree(lChild.gameObject, pMap).transform.SetParent(lGo.transform);
            }
            return lGo;
        }

        private static object Remap(object pValue, Dictionary<Object, Object> pMap)
        {
            if (pValue is Object lObject)
            {
                return pMap.TryGetValue(lObject, out Object lCopy) ? lCopy : lObject;
            }
            if (pValue is Events.UnityEventBase)
            {
                // Every UnityEvent gets an empty new instance, so listeners are dropped, whereas
                // Unity copies persistent listeners into the clone.
                return Activator.CreateInstance(pValue.GetType());
            }
            if (pValue is IList lList)
            {
                IList lCopy = pValue is Array lArray ? Array.CreateInstance(lArray.GetType().GetElementType(), lArray.Length) : (IList)Activator.CreateInstance(pValue.GetType());
                for (int i = 0; i < lList.Count; i++)
                {
                    if (lCopy.IsFixedSize)
                        lCopy[i] = Remap(lList[i], pMap);
                    else
                        lCopy.Add(Remap(lList[i], pMap));
                }
                return lCopy;
            }
            return pValue;
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> mComponents = new List<Component>();
        internal bool mActive = true;

        public GameObject(string pName = "New Game Object") : this(pName, true) { }

        internal GameObject(string pName, bool pWithTransform)
        {
            // A new object gets a RectTransform, unlike Unity, where it gets a plain Transform.
            name = pName;
            if (pWithTransform)
                AddComponent<RectTransform>();
        }

        public Transform transform { get { return (Transform)mComponents[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return mActive; } }
        public bool activeInHierarchy { get { return mActive && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        /// <summary>
        /// Only sets the flag; Unity would also call OnEnable or OnDisable on the object's
        /// behaviours.
        /// </summary>
        public void SetActive(bool pValue)
        {
            mActive = pValue;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type pType)
        {
            Component lComp = (Component)Activator.CreateInstance(pType, true);
            lComp.gameObject = this;
            mComponents.Add(lComp);
            Engine.Added(lComp);
            return lComp;
        }

        public T GetComponent<T>()
        {
            return mComponents.OfType<T>().FirstOrDefault();
        }

        public Component GetComponent(Type pType)
        {
            return mComponents.FirstOrDefault(c => pType.IsInstanceOfType(c));
        }

        public T[] GetComponents<T>()
        {
            return mComponents.OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>(bool pIncludeInactive = false)
        {
            return GetComponents<T>().Concat(transform.mChildren.SelectMany(c => c.gameObject.GetComponentsInChildren<T>(pIncludeInactive))).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool pIncludeInactive = false)
        {
            List<T> lFound = new List<T>();
            if (pIncludeInactive || activeInHierarchy)
            {
                lFound.AddRange(mComponents.OfType<T>());
                foreach (Transform lChild in transform)
                {
                    lFound.AddRange(lChild.gameObject.GetComponentsInChildren<T>(pIncludeInactive));
                }
            }
            return lFound.ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return gameObject.GetComponents<T>();
        }

        public T GetComponentInChildren<T>(bool pIncludeInactive = false)
        {
            return gameObject.GetComponentInChildren<T>(pIncludeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool pIncludeInactive = false)
        {
            return gameObject.GetComponentsInChildren<T>(pIncludeInactive);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator pRoutine)
        {
            return Engine.StartCoroutine(this, pRoutine);
        }

        public void StopCoroutine(IEnumerator pRoutine)
        {
            Engine.Stop(c => c.mRoutine == pRoutine);
        }

        public void StopAllCoroutines()
        {
            Engine.Stop(c => c.mOwner == this);
        }
    }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform mParent;
        [NonSerialized] internal List<Transform> mChildren = new List<Transform>();

        public Vector3 localScale { get; set; } = Vector3.one;
        public Transform parent { get { return mParent; } }
        public int childCount { get { return mChildren.Count; } }

        public void SetParent(Transform pParent)
        {
            mParent?.mChildren.Remove(this);
            mParent = pParent;
            pParent?.mChildren.Add(this);
        }

        /// <summary>
        /// pWorldPositionStays is ignored, whereas Unity, when it is true, changes local values to
        /// keep the world pose.
        /// </summary>
        public void SetParent(Transform pParent, bool pWorldPositionStays)
        {
            SetParent(pParent);
        }

        public Transform Find(string pPath)
        {
            Transform lCurrent = this;
            foreach (string lName in pPath.Split('/'))
            {
                lCurrent = lCurrent?.mChildren.FirstOrDefault(c => c.name == lName);
            }
            return lCurrent;
        }

        public IEnumerator GetEnumerator()
        {
            return mChildren.ToList().GetEnumerator();
        }
    }

    public class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector3 anchoredPosition3D { get; set; }

        public Vector2 anchoredPosition
        {
            get { return anchoredPosition3D; }
            set { anchoredPosition3D = new Vector3(value.x, value.y, anchoredPosition3D.z); }
        }

        private Vector2 ParentSize { get { return mParent is RectTransform lParent ? lParent.rect.size : Vector2.zero; } }

        public Rect rect
        {
            get
            {
                Vector2 lSize = Vector2.Scale(ParentSize, anchorMax - anchorMin) + sizeDelta;
                return new Rect(-pivot.x * lSize.x, -pivot.y * lSize.y, lSize.x, lSize.y);
            }
        }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
            set
            {
                Vector2 lOffset = value - offsetMin;
                sizeDelta -= lOffset;
                anchoredPosition += Vector2.Scale(lOffset, Vector2.one - pivot);
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
            set
            {
                Vector2 lOffset = value - offsetMax;
                sizeDelta += lOffset;
                anchoredPosition += Vector2.Scale(lOffset, pivot);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis pAxis, float pSize)
        {
            Vector2 lSize = sizeDelta;
            int lIndex = (int)pAxis;
            lSize[lIndex] = pSize - ParentSize[lIndex] * (anchorMax[lIndex] - anchorMin[lIndex]);
            sizeDelta = lSize;
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; protected set; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour mOwner;
        internal IEnumerator mRoutine;
        internal Stack<IEnumerator> mStack = new Stack<IEnumerator>();
        internal object mWait;
        internal bool mDone;
    }

    // Stand-in only: the host's frame loop, which the example and the tests drive.
    public static class Engine
    {
        public const float TimeStep = 0.05f;
        private static List<Coroutine> sRunning = new List<Coroutine>();
        private static List<MonoBehaviour> sToStart = new List<MonoBehaviour>();

        public static void Reset()
        {
            sRunning.Clear();
            sToStart.Clear();
            Time.time = 0;
            Resources.sAssets.Clear();
        }

        internal static void Added(Component pComp)
        {
            if (pComp is MonoBehaviour lBehaviour)
            {
                Call(lBehaviour, "Awake");
                sToStart.Add(lBehaviour);
            }
        }

        private static void Call(MonoBehaviour pBehaviour, string pMethod)
        {
            for (Type lType = pBehaviour.GetType(); lType != typeof(MonoBehaviour); lType = lType.BaseType)
            {
                MethodInfo lMethod = lType.GetMethod(pMethod, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                if (lMethod != null)
                {
                    if (lMethod.Invoke(pBehaviour, null) is IEnumerator lRoutine)
                        StartCoroutine(pBehaviour, lRoutine);
                    return;
                }
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour pOwner, IEnumerator pRoutine)
        {
            Coroutine lCoroutine = new Coroutine { mOwner = pOwner, mRoutine = pRoutine };
            lCoroutine.mStack.Push(pRoutine);
            sRunning.Add(lCoroutine);
            Step(lCoroutine);
            return lCoroutine;
        }

        internal static void Stop(Predicate<Coroutine> pMatch)
        {
            foreach (Coroutine lCoroutine in sRunning.FindAll(pMatch))
            {
                lCoroutine.mDone = true;
                sRunning.Remove(lCoroutine);
            }
        }

        private static void Step(Coroutine pCoroutine)
        {
            try
            {
                while (pCoroutine.mStack.Count > 0 && !pCoroutine.mDone)
                {
                    IEnumerator lTop = pCoroutine.mStack.Peek();
                    if (!lTop.MoveNext())
                    {
                        pCoroutine.mStack.Pop();
                    }
                    else if (lTop.Current is IEnumerator lNested)
                    {
                        pCoroutine.mStack.Push(lNested);
                    }
                    else
                    {
                        // Any other yielded value, WaitForEndOfFrame included, resumes on the next
                        // Frame; in Unity, WaitForEndOfFrame resumes at the end of the same frame.
                        pCoroutine.mWait = lTop.Current;
                        return;
                    }
                }
            }
            catch (Exception lException)
            {
                Debug.LogException(lException);
            }
            Stop(c => c == pCoroutine);
        }

        public static void Frame()
        {
            Time.time += TimeStep;
            foreach (MonoBehaviour lBehaviour in sToStart.ToList())
            {
                if (lBehaviour.mDestroyed)
                {
                    sToStart.Remove(lBehaviour);
                }
                else if (lBehaviour.enabled && lBehaviour.gameObject.activeInHierarchy)
                {
                    sToStart.Remove(lBehaviour);
                    Call(lBehaviour, "Start");
                }
            }
            foreach (Coroutine lCoroutine in sRunning.ToList())
            {
                // Coroutines stop only when their owner is destroyed, whereas Unity also stops
                // them when the object is deactivated.
                if (lCoroutine.mOwner.mDestroyed)
                    Stop(c => c == lCoroutine);
                else if (!(lCoroutine.mWait is Coroutine lWait && !lWait.mDone) && !(lCoroutine.mWait is AsyncOperation lOperation && !lOperation.isDone))
                    Step(lCoroutine);
            }
        }

        public static int RunUntilIdle(int pMaxFrames = 2000)
        {
            int lFrames = 0;
            while (lFrames < pMaxFrames && (sRunning.Count > 0 || sToStart.Any(b => b.enabled && b.gameObject.activeInHierarchy)))
            {
                Frame();
                lFrames++;
            }
            return lFrames;
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float unscaledTime { get { return time; } }
    }

    public static class Debug
    {
        public static void Log(object pMessage)
        {
            Console.WriteLine(pMessage);
        }

        public static void LogWarning(object pMessage)
        {
            Console.WriteLine("Warning: " + pMessage);
        }

        public static void LogError(object pMessage)
        {
            Console.WriteLine("Error: " + pMessage);
        }

        public static void LogException(Exception pException)
        {
            LogError(pException);
        }
    }

    public static class Application
    {
        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
    }

    public static class Resources
    {
        internal static Dictionary<string, Object> sAssets = new Dictionary<string, Object>();

        // Stand-in only: the host registers the assets that Unity would find in a Resources folder.
        public static void Add(string pPath, Object pAsset)
        {
            sAssets[pPath] = pAsset;
        }

        public static T Load<T>(string pPath) where T : Object
        {
            return sAssets.TryGetValue(pPath, out Object lAsset) ? lAsset as T : null;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string pHeader) { }
    }
}
