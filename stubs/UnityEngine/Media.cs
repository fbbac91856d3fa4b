// Stand-in for the Unity engine, which is not rebuilt: web requests, done for real with HttpClient,
// and video clips, whose length is read from their file with TagLibSharp as Unity's importer would.
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	public class UnityWebRequestAsyncOperation : AsyncOperation { }

	public class DownloadHandler
	{
		public byte[] data { get; internal set; }
	}

	public class UnityWebRequest : IDisposable
	{
		public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

		private static readonly HttpClient mClient = new HttpClient();
		private readonly CancellationTokenSource mCancel = new CancellationTokenSource();
		private readonly string mUrl;
		private Task mTask;

		public Result result { get; private set; }
		public string error { get; private set; }
		public long responseCode { get; private set; }
		public float downloadProgress { get; private set; }
		public DownloadHandler downloadHandler { get; } = new DownloadHandler();
		public bool isDone => mTask != null && mTask.IsCompleted;

		private UnityWebRequest(string pUrl) { mUrl = pUrl; }

		public static UnityWebRequest Get(string pUrl) => new UnityWebRequest(pUrl);

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			mTask = Task.Run(Send);
			return new UnityWebRequestAsyncOperation { mTask = mTask };
		}

		// A 2xx answer is a success; 4xx and 5xx are protocol errors; no answer is a connection error.
		private async Task Send()
		{
			try
			{
				using var xResponse = await mClient.GetAsync(mUrl, mCancel.Token);
				responseCode = (long)xResponse.StatusCode;
				downloadHandler.data = await xResponse.Content.ReadAsByteArrayAsync(mCancel.Token);
				downloadProgress = 1;
				if (xResponse.IsSuccessStatusCode)
					result = Result.Success;
				else
				{
					result = Result.ProtocolError;
					error = "HTTP/" + xResponse.Version + " " + responseCode + " " + xResponse.ReasonPhrase;
				}
			}
			catch (Exception xException)
			{
				result = Result.ConnectionError;
				error = xException.Message;
			}
		}

		public void Abort() => mCancel.Cancel();
		public void Dispose() => mCancel.Dispose();
	}
}

namespace UnityEngine.Video
{
	public class VideoClip : Object
	{
		public double length { get; }

		public VideoClip(string pPath)
		{
			name = System.IO.Path.GetFileNameWithoutExtension(pPath);
			using var xFile = TagLib.File.Create(pPath);
			length = xFile.Properties.Duration.TotalSeconds;
		}
	}

	public class VideoPlayer : Behaviour
	{
		public delegate void EventHandler(VideoPlayer source);
		public event EventHandler loopPointReached;
		public VideoClip clip { get; set; }
		public bool isLooping { get; set; }
		public bool isPlaying { get; private set; }
		public double time { get; set; }

		public void Play() { isPlaying = clip != null; }
		public void Pause() { isPlaying = false; }

		// The clip's end raises loopPointReached; the player then starts again or stops.
		private void Update()
		{
			if (!isPlaying)
				return;
			time += Time.deltaTime;
			if (time < clip.length)
				return;
			loopPointReached?.Invoke(this);
			time = 0;
			isPlaying = isLooping;
		}
	}
}
