using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Video;

namespace Co
{
	/// <summary>
	/// Holds the application's video clips, as the scene assigns them.
	/// </summary>
	public class MediaManager : MonoBehaviour
	{
		private static MediaManager mInstance;
		public List<VideoClip> Videos = new List<VideoClip>();

		public static MediaManager GetInstance()
		{
			return mInstance;
		}

		private void Awake()
		{
			mInstance = this;
		}

		/// <summary>
		/// The clip of that name, or null.
		/// </summary>
		public VideoClip GetVideo(string pName)
		{
			return Videos.Find(x => x.name == pName);
		}
	}
}
