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

/// <summary>
/// Style descriptor tied to the VideoPopup class as a popup menu; its entries place and size the
/// player.
/// </summary>
public class VideoPopupStyle : InfosEnum
{
	public override EnumerationType GetEnumType()
	{
		return EnumerationType.Style;
	}

	public override string GetRefClassName()
	{
		return "VideoPopup";
	}

	public override MenuType GetMenuType()
	{
		return MenuType.Popup;
	}

	public VideoPopupStyle(string name, InfosType type, string desc) : base(name, type, desc, Template.Jalrobex)
	{
	}

	public static VideoPopupStyle Position = new VideoPopupStyle("Position", InfosType.Vector2, "Position du lecteur vidéo.");
	public static VideoPopupStyle Size = new VideoPopupStyle("Size", InfosType.Vector2, "Taille du lecteur vidéo.");
}

/// <summary>
/// Data descriptor for VideoPopup; its Video entry names the clip that MediaManager holds.
/// </summary>
public class VideoPopupData : InfosEnum
{
	public override EnumerationType GetEnumType()
	{
		return EnumerationType.Data;
	}

	public override string GetRefClassName()
	{
		return "VideoPopup";
	}

	public override MenuType GetMenuType()
	{
		return MenuType.Popup;
	}

	public VideoPopupData(string name, InfosType type, string desc) : base(name, type, desc, Template.Jalrobex)
	{
	}

	public static VideoPopupData Video = new VideoPopupData("Video", InfosType.String, "Nom de la vidéo à jouer.");
}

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
