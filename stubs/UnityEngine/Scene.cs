// Stand-in for the Unity engine, which is not rebuilt: scene objects, the messages sent to
// behaviours, coroutines and the frame loop, only as far as the scripts use them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool mDestroyed;
		public virtual string name { get; set; } = "";

		// As in the engine, a destroyed object compares equal to null.
		public static bool operator ==(Object pA, Object pB)
		{
			if (pB is null) return pA is null || pA.mDestroyed;
			if (pA is null) return pB.mDestroyed;
			return ReferenceEquals(pA, pB);
		}
		public static bool operator !=(Object pA, Object pB) => !(pA == pB);
		public override bool Equals(object pOther) => pOther is Object xOther && this == xOther;
		public override int GetHashCode() => base.GetHashCode();

		// A GameObject leaves the scene at the end of the frame; anything else is only marked destroyed.
		public static void Destroy(Object pObject)
		{
			if (pObject is GameObject xGameObject) Time.mPendingDestroy.Add(xGameObject);
			else if (!(pObject is null)) pObject.mDestroyed = true;
		}
	}

	public class GameObject : Object
	{
		private readonly List<Component> mComponents = new List<Component>();
		public Transform transform { get; }
		public bool activeSelf { get; private set; } = true;
		public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

		public GameObject(string pName = "GameObject")
		{
			name = pName;
			transform = AddComponent<RectTransform>();
		}

		public void SetActive(bool pValue) { activeSelf = pValue; }

		public T AddComponent<T>() where T : Component, new()
		{
			var xComponent = new T { gameObject = this };
			mComponents.Add(xComponent);
			if (xComponent is Behaviour xBehaviour)
			{
				Time.mBehaviours.Add(xBehaviour);
				xBehaviour.SendMessage("Awake");
			}
			return xComponent;
		}

		public T GetComponent<T>() where T : class => mComponents.Find(x => x is T) as T;

		// Itself first, then its children depth-first.
		public T GetComponentInChildren<T>() where T : class
		{
			var xFound = GetComponent<T>();
			for (int i = 0; xFound == null && i < transform.childCount; i++)
				xFound = transform.GetChild(i).gameObject.GetComponentInChildren<T>();
			return xFound;
		}

		// End of the frame after Destroy: OnDestroy goes to its behaviours and its children's.
		internal void Remove()
		{
			transform.SetParent(null);
			mDestroyed = true;
			foreach (var xComponent in mComponents)
			{
				xComponent.mDestroyed = true;
				if (!(xComponent is Behaviour xBehaviour)) continue;
				Time.mBehaviours.Remove(xBehaviour);
				(xBehaviour as MonoBehaviour)?.StopAllCoroutines();
				xBehaviour.SendMessage("OnDestroy");
			}
			while (transform.childCount > 0)
				transform.GetChild(0).gameObject.Remove();
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();
		public T GetComponentInChildren<T>() where T : class => gameObject.GetComponentInChildren<T>();
	}

	public class Transform : Component
	{
		private readonly List<Transform> mChildren = new List<Transform>();
		public Transform parent { get; private set; }
		public int childCount => mChildren.Count;
		public Transform GetChild(int pIndex) => mChildren[pIndex];
		public Transform Find(string pName) => mChildren.Find(x => x.name == pName);

		public void SetParent(Transform pParent)
		{
			parent?.mChildren.Remove(this);
			parent = pParent;
			pParent?.mChildren.Add(this);
		}
	}

	public class RectTransform : Transform
	{
		public enum Axis { Horizontal, Vertical }
		public Vector2 offsetMin { get; set; }
		public Vector2 offsetMax { get; set; }
		public Vector2 sizeDelta { get; set; }
		public Vector3 anchoredPosition3D { get; set; }

		// The anchors stay together here, so the size is the sizeDelta.
		public void SetSizeWithCurrentAnchors(Axis pAxis, float pSize)
		{
			sizeDelta = pAxis == Axis.Horizontal ? new Vector2(pSize, sizeDelta.y) : new Vector2(sizeDelta.x, pSize);
		}
	}

	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;

		// Calls the message's method, private or public, when the class has one.
		internal void SendMessage(string pMessage)
		{
			GetType().GetMethod(pMessage, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)?.Invoke(this, null);
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal readonly List<Coroutine> mCoroutines = new List<Coroutine>();

		// Runs the routine up to its first yield at once, then once a frame.
		public Coroutine StartCoroutine(IEnumerator pRoutine)
		{
			var xCoroutine = new Coroutine(pRoutine);
			mCoroutines.Add(xCoroutine);
			xCoroutine.Step();
			return xCoroutine;
		}

		public void StopAllCoroutines()
		{
			foreach (var xCoroutine in mCoroutines)
				xCoroutine.mDone = true;
			mCoroutines.Clear();
		}
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		private readonly IEnumerator mRoutine;
		private object mWait;
		internal bool mDone;
		internal int mFrame;

		internal Coroutine(IEnumerator pRoutine) { mRoutine = pRoutine; }

		// Goes on to the next yield unless what the last one gave is still running.
		internal void Step()
		{
			mFrame = Time.mFrame;
			if (mDone || (mWait is Coroutine xCoroutine && !xCoroutine.mDone) || (mWait is AsyncOperation xOperation && !xOperation.isDone))
				return;
			bool xMore = mRoutine.MoveNext();
			mDone |= !xMore;
			mWait = mDone ? null : mRoutine.Current;
		}
	}

	public static class Time
	{
		internal static readonly List<Behaviour> mBehaviours = new List<Behaviour>();
		internal static readonly List<GameObject> mPendingDestroy = new List<GameObject>();
		internal static int mFrame;
		public static float deltaTime { get; private set; }

		// The stand-in's own entry point: one frame. Update goes to the active enabled behaviours,
		// then coroutines resume once a frame, then the destroyed GameObjects leave the scene.
		public static void RunFrame(float pDeltaTime)
		{
			deltaTime = pDeltaTime;
			mFrame++;
			foreach (var xBehaviour in mBehaviours.ToArray())
				if (xBehaviour.enabled && xBehaviour.gameObject.activeInHierarchy)
					xBehaviour.SendMessage("Update");
			foreach (var xBehaviour in mBehaviours.ToArray())
				if (xBehaviour is MonoBehaviour xMono && xMono.gameObject.activeInHierarchy)
					foreach (var xCoroutine in xMono.mCoroutines.ToArray())
					{
						if (xCoroutine.mFrame != mFrame) xCoroutine.Step();
						if (xCoroutine.mDone) xMono.mCoroutines.Remove(xCoroutine);
					}
			foreach (var xGameObject in mPendingDestroy.ToArray())
				if (!xGameObject.mDestroyed) xGameObject.Remove();
			mPendingDestroy.Clear();
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		internal System.Threading.Tasks.Task mTask;
		public bool isDone => mTask.IsCompleted;
	}

	public struct Vector2
	{
		public float x, y;
		public Vector2(float pX, float pY) { x = pX; y = pY; }
		public static Vector2 zero => new Vector2(0, 0);
		public static Vector2 Lerp(Vector2 pA, Vector2 pB, float pT) => new Vector2(pA.x + (pB.x - pA.x) * pT, pA.y + (pB.y - pA.y) * pT);
		public static implicit operator Vector3(Vector2 pV) => new Vector3(pV.x, pV.y, 0);
		public override string ToString() => $"({x:0.##}, {y:0.##})";
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float pX, float pY, float pZ) { x = pX; y = pY; z = pZ; }
		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 Lerp(Vector3 pA, Vector3 pB, float pT) => new Vector3(pA.x + (pB.x - pA.x) * pT, pA.y + (pB.y - pA.y) * pT, pA.z + (pB.z - pA.z) * pT);
		public override string ToString() => $"({x:0.##}, {y:0.##}, {z:0.##})";
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float pX, float pY, float pWidth, float pHeight) { x = pX; y = pY; width = pWidth; height = pHeight; }
	}

	public enum LogType { Error, Assert, Warning, Log, Exception }
	public enum StackTraceLogType { None, ScriptOnly, Full }
	public enum RuntimePlatform { Android = 11, LinuxPlayer = 13 }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;
		public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
		public static string dataPath => AppContext.BaseDirectory;

		// No stack traces are gathered here, so there is nothing to turn off.
		public static void SetStackTraceLogType(LogType pType, StackTraceLogType pStackTraceType) { }

		internal static void Send(object pMessage, LogType pType)
		{
			Console.WriteLine(pMessage);
			logMessageReceived?.Invoke(pMessage?.ToString(), "", pType);
		}
	}

	public static class Debug
	{
		public static void Log(object pMessage) => Application.Send(pMessage, LogType.Log);
		public static void LogError(object pMessage) => Application.Send(pMessage, LogType.Error);
	}
}
