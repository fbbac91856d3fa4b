/*
 * dotnet run --project example -- webcam URL
 * dotnet run --project example -- video FILE X Y W H
 * Builds the popup, then does what each line of standard input asks, as the UI would, and prints
 * what the popup shows. It ends at the end of its input or when the popup is gone.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Threading;
using LibVLCSharp;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

// The arguments and commands are parsed with float.Parse and double.Parse, and vectors print with
// decimals, so the invariant culture keeps "0.5" readable and printed the same way whatever the
// machine's locale.
CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
WebcamPopup xWebcam = null;
VideoPopup xVideo = null;
if (args[0] == "webcam")
	xWebcam = Scene.BuildWebcam("webcam", args[1]);
else
	xVideo = Scene.BuildVideo(args[1], Path.GetFileNameWithoutExtension(args[1]), new Vector2(float.Parse(args[2]), float.Parse(args[3])), new Vector2(float.Parse(args[4]), float.Parse(args[5])));
// Only one of the two popups was built, so this holds whichever exists. The declared type is a
// UnityEngine.Object, so its == treats a destroyed popup as null, and that ends the loop below.
MonoBehaviour xPopup = xWebcam != null ? xWebcam : xVideo;

var xLines = new BlockingCollection<string>();
// Console.ReadLine blocks, so input is read on its own thread while the main thread keeps running
// frames. CompleteAdding at end of input makes IsCompleted true once the queue is empty.
// IsBackground lets the process exit while a read is still waiting.
new Thread(() =>
{
	string xLine;
	while ((xLine = Console.ReadLine()) != null)
		xLines.Add(xLine);
	xLines.CompleteAdding();
}) { IsBackground = true }.Start();

while (xPopup != null && !xLines.IsCompleted)
{
	// A zero timeout returns at once. With no line queued, 0.02 s of frames run, so coroutines and
	// players go on between commands.
	if (!xLines.TryTake(out var xLine, 0))
	{
		Scene.Run(0.02);
		continue;
	}
	// RemoveEmptyEntries drops repeated spaces. A blank line gives an empty array, which Do maps
	// to "" and prints as an unknown command.
	var xWords = xLine.Split(' ', StringSplitOptions.RemoveEmptyEntries);
	try
	{
		Do(xWords);
	}
	catch (Exception xException)
	{
		// A missing argument, a bad number, or a webcam-only command used on a video popup
		// (xWebcam is null there) throws. The message is printed with "! " and reading continues.
		Console.WriteLine("! " + xException.Message);
	}
	// Show reads the popup's children, so it runs only while the popup still exists.
	if (xPopup != null)
		Show();
}
// A last short run lets a popup destroyed by the final command leave the scene at frame end before
// it is checked.
Scene.Run(0.05);
if (xPopup == null)
	Console.WriteLine("popup: gone");

void Do(string[] pWords)
{
	switch (pWords.Length == 0 ? "" : pWords[0])
	{
		case "full": xWebcam.SwitchFullScreen(); break;
		// The webcam popup's Button sits on its root, while the video popup's sits on the child
		// named HiddenCloseButton. Invoking onClick runs whatever listeners the popup added, as a
		// real click would.
		case "click": (xWebcam != null ? xWebcam.transform : xVideo.transform.Find("HiddenCloseButton")).GetComponent<Button>().onClick.Invoke(); break;
		case "play": xWebcam.Play(); break;
		case "pause": xWebcam.Pause(); break;
		case "stop": xWebcam.Stop(); break;
		case "seek": xWebcam.Seek(long.Parse(pWords[1])); break;
		case "time": xWebcam.SetTime(long.Parse(pWords[1])); break;
		case "volume": xWebcam.SetVolume(int.Parse(pWords[1])); break;
		case "select": xWebcam.Select(xWebcam.Tracks(Type(pWords[1]))[int.Parse(pWords[2])]); break;
		case "unselect": xWebcam.Unselect(Type(pWords[1])); break;
		// Frames run for that many seconds of real time, e.g. "wait 1.5".
		case "wait": Scene.Run(double.Parse(pWords[1])); break;
		case "tracks":
			foreach (var xType in new[] { TrackType.Video, TrackType.Audio })
				Console.WriteLine(xType + " tracks: " + string.Join(", ", xWebcam.Tracks(xType).ConvertAll(x => x.Name)) + "; selected: " + xWebcam.SelectedTrack(xType)?.Name);
			Console.WriteLine("orientation: " + xWebcam.GetVideoOrientation());
			break;
		default: Console.WriteLine("? " + string.Join(' ', pWords)); break;
	}
}

// Any name other than "audio" means video, so "text" also gives TrackType.Video.
TrackType Type(string pName) => pName == "audio" ? TrackType.Audio : TrackType.Video;

// Prints the position, then the size, e.g. "(0, 0, 0) (640, 480)".
string Rect(RectTransform pRect) => pRect.anchoredPosition3D + " " + pRect.sizeDelta;

void Show()
{
	if (xWebcam != null)
	{
		// PanoImg is checked first. A missing sprite or texture prints as "picture x" or "video
		// x".
		var xShown = xWebcam.PanoImg.enabled ? "picture " + xWebcam.PanoImg.sprite?.rect.width + "x" + xWebcam.PanoImg.sprite?.rect.height
			: xWebcam.m_CanvasScreen.enabled ? "video " + xWebcam.m_CanvasScreen.texture?.width + "x" + xWebcam.m_CanvasScreen.texture?.height : "none";
		var xImage = xWebcam.PanoImg.enabled ? xWebcam.PanoImg.rectTransform : xWebcam.m_CanvasScreen.rectTransform;
		Console.WriteLine("caption: " + xWebcam.GetComponentInChildren<Text>().text + "; display: " + xShown
			+ "; background: " + Rect(xWebcam.transform.GetChild(2) as RectTransform) + "; image: " + Rect(xImage));
		if (xWebcam.m_CanvasScreen.enabled)
			Console.WriteLine("playing: " + xWebcam.IsPlaying + "; time: " + xWebcam.Time + " / " + xWebcam.Duration + " ms; volume: " + xWebcam.Volume);
	}
	else
	{
		// The VideoPlayer is on the "Player" child. GetComponentInChildren checks the root first,
		// then its children depth-first.
		var xPlayer = xVideo.GetComponentInChildren<VideoPlayer>();
		Console.WriteLine("clip: " + (xPlayer.clip == null ? "none" : xPlayer.clip.name) + "; playing: " + xPlayer.isPlaying
			+ "; time: " + xPlayer.time.ToString("0.00") + " s; player: " + Rect(xPlayer.transform as RectTransform));
	}
}
