/*
 * Drives WebcamPopup through loading, error reporting, layout and playback against the loopback
 * Server, which serves tests/data and answers 404 for anything else. Each test builds a popup with
 * Scene.BuildWebcam and pumps the scene with Scene.Run until a loaded state shows. It then checks
 * sprites, textures, RectTransform sizes or the error lines captured by Server.Errors. Pictures
 * land in PanoImg and videos on m_CanvasScreen, and the final theory checks MediaType's sniffing
 * of leading bytes.
 */
using System.Threading;
using Co;
using LibVLCSharp;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class WebcamPopupTests
{
	/// <summary>
	/// Builds a popup titled Entrée for a file on the test server, then runs the scene, with a
	/// limit of 5, until pUntil reports the popup ready.
	/// </summary>
	private static WebcamPopup Load(string pFile, System.Func<WebcamPopup, bool> pUntil)
	{
		var xPopup = Scene.BuildWebcam("Entrée", Server.Url + pFile);
		Scene.Run(5, () => pUntil(xPopup));
		return xPopup;
	}

	/// <summary>
	/// A picture counts as loaded once PanoImg is enabled, and a video once the canvas screen holds
	/// a texture.
	/// </summary>
	private static WebcamPopup LoadPicture() => Load("picture.png", x => x.PanoImg.enabled);
	private static WebcamPopup LoadVideo() => Load("clip.mp4", x => x.m_CanvasScreen.texture != null);
	/// <summary>
	/// The background is taken by position as the popup's third child, so reordering its children
	/// breaks every layout check here.
	/// </summary>
	private static RectTransform Background(WebcamPopup pPopup) => pPopup.transform.GetChild(2) as RectTransform;

	private static void Frames(int pCount)
	{
		for (int i = 0; i < pCount; i++)
			Time.RunFrame(0.1f);
	}

	[Fact]
	public void PictureShowsAsSpriteInTheWindowedLayout()
	{
		var xPopup = LoadPicture();
		Assert.False(xPopup.m_CanvasScreen.enabled);
		Assert.Equal((64, 36), (xPopup.PanoImg.sprite.texture.width, xPopup.PanoImg.sprite.texture.height));
		// The windowed height is 576, so the 64×36 picture gets width 576 × 64 / 36 = 1024,
		// compared to two decimals.
		Assert.Equal(576 * 64 / 36f, xPopup.PanoImg.rectTransform.sizeDelta.x, 2);
		Assert.Equal("Entrée", xPopup.GetComponentInChildren<Text>().text);
		Assert.Equal(new Vector3(200, 0, 0), Background(xPopup).anchoredPosition3D);
		Assert.Equal(576, Background(xPopup).sizeDelta.y, 2);
	}

	[Fact]
	public void UnsupportedOrUndecodableContentShowsNoPicture()
	{
		var xErrors = Server.Errors();
		var xText = Scene.BuildWebcam("Note", Server.Url + "note.txt");
		var xBroken = Scene.BuildWebcam("Cassée", Server.Url + "broken.png");
		// Waits for exactly two errors: one for the unsupported .txt type and one for the PNG that
		// cannot be decoded.
		Scene.Run(5, () => xErrors.Count == 2);
		Assert.Contains("Le format .txt du fichier de la webcam: WebcamPopup n’est pas géré.", xErrors);
		Assert.Contains("Impossible de décoder l’image de la webcam : " + Server.Url + "broken.png", xErrors);
		Assert.False(xText.PanoImg.enabled || xText.m_CanvasScreen.enabled);
		Assert.True(xBroken.PanoImg.sprite == null);
		// A popup whose load failed still accepts a new SetPano and shows a valid picture.
		xText.SetPano("Image", Server.Url + "picture.png");
		Scene.Run(5, () => xText.PanoImg.enabled);
		Assert.True(xText.PanoImg.enabled);
	}

	[Fact]
	public void FailedDownloadsAreReported()
	{
		var xErrors = Server.Errors();
		var xMissing = Scene.BuildWebcam("Absente", Server.Url + "missing.png");
		// FreePort stops its listener before returning, so nothing listens on that port and the
		// request is refused.
		Scene.BuildWebcam("Fermée", "http://127.0.0.1:" + Server.FreePort() + "/picture.png");
		Scene.Run(5, () => xErrors.Count == 2);
		// The two errors are told apart by their HTTP code line: 404 comes from the server, and 0
		// means no response came back at all.
		var xNotFound = xErrors.Find(x => x.Contains("HTTP : 404\n"));
		Assert.Contains("La ressource demandée n’a pas été trouvée par le serveur.", xNotFound);
		Assert.Contains("Le serveur a renvoyé une réponse d'erreur.", xNotFound);
		var xRefused = xErrors.Find(x => x.Contains("HTTP : 0\n"));
		Assert.Contains("Échec de la communication avec le serveur.", xRefused);
		xMissing.SetPano("Image", Server.Url + "picture.png");
		Scene.Run(5, () => xMissing.PanoImg.enabled);
		Assert.True(xMissing.PanoImg.enabled);
	}

	[Fact]
	public void CloseDestroysThePopupAndItsPicture()
	{
		var xPopup = LoadPicture();
		var xSprite = xPopup.PanoImg.sprite;
		xPopup.GetComponent<Button>().onClick.Invoke();
		// The sprite and its texture are destroyed at once on click, while the popup itself is
		// still non-null until the frame ends.
		Assert.True(xSprite == null && xSprite.texture == null);
		Assert.False(xPopup == null);
		Frames(1);
		Assert.True(xPopup == null);
	}

	[Fact]
	public void FullScreenSwitchAnimatesBothWays()
	{
		// Switches asked while loading are ignored.
		var xPopup = Load("picture.png", x => { bool xLoaded = x.PanoImg.enabled; if (!xLoaded) x.SwitchFullScreen(); return xLoaded; });
		// The background still sits at 200,0 after the switches requested during polling.
		Frames(1);
		Assert.Equal(new Vector3(200, 0, 0), Background(xPopup).anchoredPosition3D);

		xPopup.SwitchFullScreen();
		Frames(1);
		// After one 0.1 frame the height lies strictly between 576 and 1080, so the switch
		// animates rather than jumping.
		Assert.True(Background(xPopup).sizeDelta.y > 576 && Background(xPopup).sizeDelta.y < 1080);
		// This switch comes mid-animation and does not reverse it: three more frames finish in
		// full screen.
		xPopup.SwitchFullScreen();
		Frames(3);
		Assert.Equal(new Vector3(0, 0, 0), Background(xPopup).anchoredPosition3D);
		// In full screen the background is 1080 high and 1080 × 1.8 = 1944 wide, while the picture
		// spans 1920.
		Assert.Equal(1080 * 1.8f, Background(xPopup).sizeDelta.x, 2);
		Assert.Equal(1080, Background(xPopup).sizeDelta.y, 2);
		Assert.Equal(1920, xPopup.PanoImg.rectTransform.sizeDelta.x, 2);

		xPopup.SwitchFullScreen();
		// Returning to windowed takes four frames to restore 200,0 and height 576.
		Frames(4);
		Assert.Equal(new Vector3(200, 0, 0), Background(xPopup).anchoredPosition3D);
		Assert.Equal(576, Background(xPopup).sizeDelta.y, 2);
	}

	[Fact]
	public void VideoPlaysOnTheScreenAtItsSize()
	{
		var xPopup = LoadVideo();
		Assert.False(xPopup.PanoImg.enabled);
		Assert.True(xPopup.m_CanvasScreen.enabled && xPopup.IsPlaying);
		var xTexture = Assert.IsType<RenderTexture>(xPopup.m_CanvasScreen.texture);
		Assert.Equal((64, 36), (xTexture.width, xTexture.height));
		Assert.Equal(1000, xPopup.Duration);
	}

	[Fact]
	public void ControlsMoveThePlayer()
	{
		var xPopup = LoadVideo();
		xPopup.Pause();
		xPopup.SetTime(100);
		// SetTime is given 100 ms of real time before Time is read back.
		Thread.Sleep(100);
		Assert.Equal(100, xPopup.Time);
		Assert.False(xPopup.IsPlaying);
		xPopup.Seek(200);
		// Seek is relative to the current time: 100 + 200 = 300.
		Assert.Equal(300, xPopup.Time);
		xPopup.SetVolume(40);
		Assert.Equal(40, xPopup.Volume);

		xPopup.Stop();
		// Stop resets time to 0 and drops the screen texture, so after Play the test waits again
		// for a new texture.
		Assert.Equal(0, xPopup.Time);
		Assert.True(xPopup.m_CanvasScreen.texture == null);
		xPopup.Play();
		Scene.Run(5, () => xPopup.m_CanvasScreen.texture != null);
		Assert.True(xPopup.IsPlaying && xPopup.m_CanvasScreen.texture != null);
	}

	[Fact]
	public void TracksCanBeSelectedAndUnselected()
	{
		var xPopup = LoadVideo();
		// The test clip has one video and one audio track, and the audio track starts selected.
		Assert.Equal(TrackType.Video, Assert.Single(xPopup.Tracks(TrackType.Video)).TrackType);
		var xAudio = Assert.Single(xPopup.Tracks(TrackType.Audio));
		Assert.Same(xAudio, xPopup.SelectedTrack(TrackType.Audio));
		xPopup.Unselect(TrackType.Audio);
		Assert.Null(xPopup.SelectedTrack(TrackType.Audio));
		xPopup.Select(xAudio);
		Assert.Same(xAudio, xPopup.SelectedTrack(TrackType.Audio));
		Assert.Equal(VideoOrientation.TopLeft, xPopup.GetVideoOrientation());
	}

	/// <summary>
	/// Each case pairs leading bytes with the expected MIME type and its image or video flags. The
	/// last three cases, including empty input, give application/octet-stream, which is neither.
	/// </summary>
	[Theory]
	[InlineData("89504E470D0A1A0A", "image/png", true, false)]
	[InlineData("FFD8FFE000104A46", "image/jpeg", true, false)]
	[InlineData("0000001C6674797069736F6D", "video/mp4", false, true)]
	[InlineData("00000014667479707174202000", "video/quicktime", false, true)]
	[InlineData("1A45DFA3A34286810142F7810142F2810442F381084282847765626D", "video/webm", false, true)]
	[InlineData("1A45DFA3A34286810142F7810142F2810442F38108428288", "video/x-matroska", false, true)]
	[InlineData("5249464600010000415649204C495354", "video/x-msvideo", false, true)]
	[InlineData("524946460001000057415645", "application/octet-stream", false, false)]
	[InlineData("626F6E6A6F75720A", "application/octet-stream", false, false)]
	[InlineData("", "application/octet-stream", false, false)]
	public void MimeTypeComesFromTheLeadingBytes(string pHex, string pMime, bool pImage, bool pVideo)
	{
		var xMime = MediaType.GetMimeType(System.Convert.FromHexString(pHex));
		Assert.Equal(pMime, xMime);
		Assert.Equal(pImage, MediaType.IsImage(xMime));
		Assert.Equal(pVideo, MediaType.IsVideo(xMime));
	}
}
