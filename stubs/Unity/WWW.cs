// Stand-in for the Unity engine (UnityEngine.WWW): a real HTTP GET (or file read) in the background; a coroutine waits on it like any yield instruction.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		private readonly Task task;
		private byte[] data;
		private string errorText;

		public WWW(string url)
		{
			this.url = url;
			task = Task.Run(() => Fetch(url));
		}

		public string url { get; private set; }

		public bool isDone
		{
			get { return task.IsCompleted; }
		}

		public float progress
		{
			// Progress jumps from 0 to 1 here, unlike Unity, which reports partial download
			// progress.
			get { return isDone ? 1f : 0f; }
		}

		public override bool keepWaiting
		{
			get { return !isDone; }
		}

		public string error
		{
			get { return isDone ? errorText : null; }
		}

		public byte[] bytes
		{
			get { return isDone && data != null ? data : new byte[0]; }
		}

		public string text
		{
			get { return Encoding.UTF8.GetString(bytes); }
		}

		private async Task Fetch(string address)
		{
			try
			{
				Uri uri = new Uri(address);
				if (uri.IsFile)
				{
					data = File.ReadAllBytes(uri.LocalPath);
					return;
				}
				using (HttpResponseMessage response = await client.GetAsync(uri).ConfigureAwait(false))
				{
					data = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					if (!response.IsSuccessStatusCode)
					{
						errorText = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
			}
			catch (Exception e)
			{
				errorText = e.Message;
			}
		}

		public AudioClip GetAudioClip(bool threeD, bool stream)
		{
			if (!isDone || errorText != null)
			{
				return null;
			}
			// The clip carries only a name and no decoded audio, unlike Unity's.
			return new AudioClip { name = Path.GetFileNameWithoutExtension(new Uri(url).LocalPath) };
		}

		public AudioClip GetAudioClip(bool threeD)
		{
			return GetAudioClip(threeD, false);
		}

		/// <summary>
		/// Does nothing here, unlike Unity, where disposing aborts the request.
		/// </summary>
		public void Dispose()
		{
		}
	}
}
