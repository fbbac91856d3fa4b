// Stand-in for LibVLCSharp's Unity API; the video player is not rebuilt. A media is read with
// TagLibSharp for its duration, video size and tracks; the player keeps a clock and a frame buffer
// of the video's size, but decodes nothing.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Runtime.InteropServices;

namespace LibVLCSharp
{
	public enum TrackType { Unknown = -1, Audio = 0, Video = 1, Text = 2 }
	public enum VideoOrientation { TopLeft, TopRight, BottomLeft, BottomRight, LeftTop, LeftBottom, RightTop, RightBottom }

	public static class Core
	{
		/// <summary>
		/// Loads nothing in this stub, whereas LibVLCSharp's Core.Initialize loads the native
		/// libvlc libraries.
		/// </summary>
		public static void Initialize(string pLibVLCDirectory = null) { }
	}

	public class LogEventArgs : EventArgs
	{
		public string FormattedLog { get; }
		internal LogEventArgs(string pLog) { FormattedLog = pLog; }
	}

	public class LibVLC : IDisposable
	{
		private readonly bool mDebugLogs;
		public event EventHandler<LogEventArgs> Log;

		public LibVLC(bool enableDebugLogs = false) { mDebugLogs = enableDebugLogs; }

		internal void Opened(Media pMedia)
		{
			if (mDebugLogs)
				Log?.Invoke(this, new LogEventArgs("main input debug: `" + pMedia.mMrl + "' successfully opened"));
		}

		public void Dispose() { }
	}

	public class VideoTrack
	{
		// TagLib does not read the orientation.
		public VideoOrientation Orientation { get; } = VideoOrientation.TopLeft;
	}

	public class MediaTrackData
	{
		public VideoTrack Video { get; } = new VideoTrack();
	}

	public class MediaTrack
	{
		public string Name { get; internal set; }
		public TrackType TrackType { get; internal set; }
		public MediaTrackData Data { get; } = new MediaTrackData();
	}

	public class MediaTrackList
	{
		private readonly List<MediaTrack> mTracks;
		internal MediaTrackList(List<MediaTrack> pTracks) { mTracks = pTracks; }
		public uint Count => (uint)mTracks.Count;
		public MediaTrack this[uint pIndex] => mTracks[(int)pIndex];
	}

	public class Media : IDisposable
	{
		private static readonly HttpClient mClient = new HttpClient();
		internal readonly string mMrl;
		internal readonly uint mWidth, mHeight;
		internal readonly List<MediaTrack> mTracks = new List<MediaTrack>();
		public long Duration { get; }

		// Reads the file, or downloads the http URL, for its duration, video size and tracks.
		public Media(Uri pUri)
		{
			mMrl = pUri.ToString();
			var xPath = pUri.IsFile ? pUri.LocalPath : Path.Combine(Path.GetTempPath(), Guid.NewGuid() + Path.GetExtension(pUri.AbsolutePath));
			if (!pUri.IsFile)
				File.WriteAllBytes(xPath, mClient.GetByteArrayAsync(pUri).Result);
			try
			{
				using var xFile = TagLib.File.Create(xPath);
				Duration = (long)xFile.Properties.Duration.TotalMilliseconds;
				foreach (var xCodec in xFile.Properties.Codecs)
				{
					var xTrack = new MediaTrack { Name = xCodec.Description, TrackType = xCodec is TagLib.IVideoCodec ? TrackType.Video : xCodec is TagLib.IAudioCodec ? TrackType.Audio : TrackType.Unknown };
					mTracks.Add(xTrack);
					if (xCodec is TagLib.IVideoCodec xVideo && mWidth == 0)
						(mWidth, mHeight) = ((uint)xVideo.VideoWidth, (uint)xVideo.VideoHeight);
				}
			}
			finally
			{
				if (!pUri.IsFile)
					File.Delete(xPath);
			}
		}

		public void Dispose() { }
	}

	public class MediaPlayer : IDisposable
	{
		private readonly LibVLC mLibVLC;
		private readonly Stopwatch mClock = new Stopwatch();
		private readonly Dictionary<TrackType, MediaTrack> mSelected = new Dictionary<TrackType, MediaTrack>();
		private Media mMedia;
		private long mStartTime;
		private bool mStarted;
		private IntPtr mFrame;
		private long mFrameSize;

		public MediaPlayer(LibVLC pLibVLC) { mLibVLC = pLibVLC; }

		// A new media starts from 0 with the first track of each type selected.
		public Media Media
		{
			get => mMedia;
			set
			{
				Stop();
				mMedia = value;
				mSelected.Clear();
				foreach (var xTrack in value.mTracks)
					mSelected.TryAdd(xTrack.TrackType, xTrack);
				mLibVLC.Opened(value);
			}
		}

		public int Volume { get; private set; } = 100;
		public long Time => Math.Min(mStartTime + mClock.ElapsedMilliseconds, mMedia?.Duration ?? 0);
		public bool IsPlaying => mClock.IsRunning && Time < mMedia.Duration;

		public bool Play()
		{
			// Always reports success here and decodes nothing, whereas libvlc's Play reports
			// whether playback could start.
			mStarted = true;
			mClock.Start();
			return true;
		}

		public void Pause() => mClock.Stop();

		public void Stop()
		{
			mClock.Reset();
			mStartTime = 0;
			mStarted = false;
		}

		public void SetTime(long pTime)
		{
			mStartTime = pTime;
			if (mClock.IsRunning) mClock.Restart(); else mClock.Reset();
		}

		public int SetVolume(int pVolume)
		{
			// Keeps any value and returns 0 in this stub, whereas libvlc returns -1 for a volume
			// out of range.
			Volume = pVolume;
			return 0;
		}

		// The video's size is known once playing has begun.
		public bool Size(uint pNum, ref uint pWidth, ref uint pHeight)
		{
			if (!mStarted)
				return false;
			pWidth = mMedia.mWidth;
			pHeight = mMedia.mHeight;
			return true;
		}

		// The frame buffer is the player's: width x height x 4 bytes, freed on Dispose.
		public IntPtr GetTexture(uint pWidth, uint pHeight, out bool pUpdated)
		{
			pUpdated = IsPlaying;
			if (!mStarted)
				return IntPtr.Zero;
			long xSize = (long)pWidth * pHeight * 4;
			if (xSize != mFrameSize)
			{
				Marshal.FreeHGlobal(mFrame);
				mFrame = xSize == 0 ? IntPtr.Zero : Marshal.AllocHGlobal((IntPtr)xSize);
				mFrameSize = xSize;
			}
			return mFrame;
		}

		public MediaTrackList Tracks(TrackType pType) => new MediaTrackList(mMedia.mTracks.FindAll(x => x.TrackType == pType));
		public MediaTrack SelectedTrack(TrackType pType) => mSelected.GetValueOrDefault(pType);
		public void Select(MediaTrack pTrack) => mSelected[pTrack.TrackType] = pTrack;
		public void Unselect(TrackType pType) => mSelected.Remove(pType);

		public void Dispose()
		{
			Stop();
			Marshal.FreeHGlobal(mFrame);
			mFrame = IntPtr.Zero;
			mFrameSize = 0;
		}
	}
}
