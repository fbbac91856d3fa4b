/*
 * Does the engine's part: builds each popup's objects as its prefab holds them, with its public
 * fields set as the inspector would, calls Init, and runs frames with real time passing.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Co;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public static class Scene
{
	private static GameObject Child(GameObject pParent, string pName)
	{
		var xChild = new GameObject(pName);
		xChild.transform.SetParent(pParent.transform);
		return xChild;
	}

	private static void BuildApplication()
	{
		// AddComponent sends Awake at once, so BaseApplication.GetInstance returns this object
		// before MainCanvas is set.
		new GameObject("Application").AddComponent<BaseApplication>().MainCanvas = new GameObject("Canvas");
	}

	public static WebcamPopup BuildWebcam(string pName, string pUrl)
	{
		BuildApplication();
		// The order of the children matters, since Program reads child 2 as the background.
		var xRoot = new GameObject("WebcamPopup");
		xRoot.AddComponent<Button>();
		Child(xRoot, "Caption").AddComponent<Text>();
		var xPano = Child(xRoot, "PanoImg").AddComponent<Image>();
		Child(xRoot, "Background");
		var xScreen = Child(xRoot, "Screen").AddComponent<RawImage>();
		// Fields are assigned after AddComponent has already sent Awake, and before Init, as the
		// scene would hold them.
		var xPopup = xRoot.AddComponent<WebcamPopup>();
		xPopup.PanoImg = xPano;
		xPopup.m_CanvasScreen = xScreen;
		xPopup.m_LogToConsole = true;

		var xNode = new DataNode { Name = pName };
		// Data values are keyed by the entry's Value name, which is what the popup reads back.
		xNode.ContentNode[WebcamPopupData.URL.Value] = new DataNode { Value = pUrl };
		xPopup.Init(xNode, null, new Style());
		return xPopup;
	}

	public static VideoPopup BuildVideo(string pFile, string pVideoName, Vector2 pPosition, Vector2 pSize)
	{
		BuildApplication();
		// The clip is named after its file without the extension, which matches the pVideoName
		// Program passes, so GetVideo finds it.
		new GameObject("MediaManager").AddComponent<MediaManager>().Videos.Add(new VideoClip(pFile));
		var xRoot = new GameObject("VideoPopup");
		Child(xRoot, "HiddenCloseButton").AddComponent<Button>();
		var xPlayer = Child(xRoot, "Player");
		xPlayer.AddComponent<VideoPlayer>();
		xPlayer.AddComponent<UIVideoPlayer>();
		var xPopup = xRoot.AddComponent<VideoPopup>();

		var xNode = new DataNode { Name = pVideoName };
		xNode.ContentNode[VideoPopupData.Video.Value] = new DataNode { Value = pVideoName };
		var xStyle = new Style();
		// Style keys are the entry names, and Style.GetVec2 casts the values back to Vector2.
		xStyle.Content[VideoPopupStyle.Position.Value] = pPosition;
		xStyle.Content[VideoPopupStyle.Size.Value] = pSize;
		xPopup.Init(xNode, null, xStyle);
		return xPopup;
	}

	/// <summary>
	/// Runs frames in real time for pSeconds, or until pUntil holds.
	/// </summary>
	public static void Run(double pSeconds, Func<bool> pUntil = null)
	{
		// Each frame sleeps about 10 ms and is given the measured time since the last frame, so a
		// late wake-up does not slow the clock. Run(0.02) gives about two frames. A zero time, or
		// a pUntil already true, runs none.
		var xClock = Stopwatch.StartNew();
		double xLast = 0;
		while (xClock.Elapsed.TotalSeconds < pSeconds && (pUntil == null || !pUntil()))
		{
			Thread.Sleep(10);
			double xNow = xClock.Elapsed.TotalSeconds;
			Time.RunFrame((float)(xNow - xLast));
			xLast = xNow;
		}
	}
}
