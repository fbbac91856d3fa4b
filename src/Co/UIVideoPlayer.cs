using UnityEngine;
using UnityEngine.Video;

namespace Co
{
	/// <summary>
	/// Drives the VideoPlayer on its GameObject.
	/// </summary>
	public class UIVideoPlayer : MonoBehaviour
	{
		public VideoPlayer Player { get; private set; }

		/// <summary>
		/// Takes the GameObject's VideoPlayer; pLoop says whether the clip starts again at its end.
		/// </summary>
		public void Init(bool pLoop)
		{
			Player = GetComponent<VideoPlayer>();
			Player.isLooping = pLoop;
		}

		public void SetVideo(VideoClip pClip)
		{
			Player.clip = pClip;
		}

		/// <summary>
		/// Pauses when pPause is true, plays otherwise.
		/// </summary>
		public void PlayPause(bool pPause)
		{
			if (pPause)
				Player.Pause();
			else
				Player.Play();
		}
	}
}
