/*
 * Checks the video popup built by Scene.BuildVideo. A known clip plays through once and the popup
 * then destroys itself, while an unknown clip name leaves the player idle until the hidden close
 * button is clicked. Frames are advanced by hand in 0.1 steps.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

public class VideoPopupTests
{
	private static readonly string mClip = Path.Combine(AppContext.BaseDirectory, "data", "clip.mp4");

	[Fact]
	public void ClipPlaysOnceThenThePopupCloses()
	{
		var xPopup = Scene.BuildVideo(mClip, "clip", new Vector2(10, 20), new Vector2(320, 180));
		var xPlayer = xPopup.GetComponentInChildren<VideoPlayer>();
		var xRect = xPlayer.transform as RectTransform;
		Assert.Equal(new Vector3(10, 20, 0), xRect.anchoredPosition3D);
		Assert.Equal(new Vector2(320, 180), xRect.sizeDelta);

		int xFrames = 0;
		for (; xPlayer.isPlaying && xFrames < 20; xFrames++)
			Time.RunFrame(0.1f);
		// Ten 0.1 steps end playback. The popup outlives that frame and is gone after one more, as
		// Unity's == reports destroyed objects as null.
		Assert.Equal(10, xFrames);
		Assert.False(xPopup == null);
		Time.RunFrame(0.1f);
		Assert.True(xPopup == null);
	}

	[Fact]
	public void UnknownClipStaysUntilTheHiddenCloseButton()
	{
		var xPopup = Scene.BuildVideo(mClip, "inconnue", Vector2.zero, new Vector2(320, 180));
		for (int i = 0; i < 20; i++)
			Time.RunFrame(0.1f);
		Assert.False(xPopup.GetComponentInChildren<VideoPlayer>().isPlaying);
		Assert.False(xPopup == null);
		xPopup.transform.Find("HiddenCloseButton").GetComponent<Button>().onClick.Invoke();
		Time.RunFrame(0.1f);
		Assert.True(xPopup == null);
	}
}
