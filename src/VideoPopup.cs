/*
 * Shows one video clip as a popup. Init zeroes the root's offsets on the main canvas, looks up the
 * clip named in the data node through MediaManager, and places and sizes the player from the
 * style. When the clip reaches its end, the player's loopPointReached event starts OnClose, which
 * destroys the popup a frame later. The hidden close button destroys it at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Co;

public class VideoPopup : MonoBehaviour, IMenu<VideoPopupStyle, VideoPopupData>
{
	public RectTransform RectTr { get; set; }
	public DataNode CurrentData { get; set; }
	public bool IsPopup { get { return true; } }
	public bool IsSelected { get; set; }
	
	public void Init(DataNode pDesc, Transform pParent, Style pStyle)
	{
		RectTr = this.GetComponent<RectTransform>();
		RectTr.transform.SetParent(BaseApplication.GetInstance().MainCanvas.transform);
		RectTr.offsetMin = Vector2.zero;
		RectTr.offsetMax = Vector2.zero;
		
		CurrentData = pDesc;

		(RectTr.Find("HiddenCloseButton").GetComponent<Button>()).onClick.AddListener(delegate
		{
			Destroy(gameObject);
		});

		var xVideo = GetComponentInChildren<UIVideoPlayer>();
		xVideo.Init(false);
		xVideo.SetVideo(MediaManager.GetInstance().GetVideo(CurrentData.ContentNode[VideoPopupData.Video.Value].Value));
		xVideo.Player.loopPointReached += Player_loopPointReached;
		xVideo.PlayPause(false);

		var xRectTr = xVideo.GetComponent<RectTransform>();
		xRectTr.anchoredPosition3D = pStyle.GetVec2(VideoPopupStyle.Position);
		var xSize = pStyle.GetVec2(VideoPopupStyle.Size);
		xRectTr.SetSizeWithCurrentAnchors (RectTransform.Axis.Horizontal, xSize.x);
		xRectTr.SetSizeWithCurrentAnchors (RectTransform.Axis.Vertical, xSize.y);
	}
	
	private void Player_loopPointReached(UnityEngine.Video.VideoPlayer source)
	{
		// Closing runs as a coroutine on this object, so the destroy happens on a later frame
		// rather than inside the player's event.
		this.StartCoroutine(OnClose());
	}
	
	public IEnumerator OnOpen()
	{
		yield return null;
	}
	
	public IEnumerator OnClose()
	{
		yield return null;
		try
		{
			Destroy(this.gameObject);
		}
		catch
		{

		}
	}
	
	public void Select(DataNode pNode)
	{
	}

	public void Deselect(DataNode pNode)
	{
	}
}
