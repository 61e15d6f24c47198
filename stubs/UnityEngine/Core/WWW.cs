// Stand-in of the Unity engine (UnityEngine): WWW, a real HTTP GET done in the background.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public partial class WWW : CustomYieldInstruction, IDisposable
	{
		private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		private readonly Task task;
		private volatile string failure;
		private byte[] data = new byte[0];

		public WWW(string url)
		{
			task = Task.Run(async () =>
			{
				try
				{
					using (HttpResponseMessage response = await client.GetAsync(url))
					{
						data = await response.Content.ReadAsByteArrayAsync();
						if (!response.IsSuccessStatusCode)
						{
							failure = (int)response.StatusCode + " " + response.ReasonPhrase;
						}
					}
				}
				catch (Exception e)
				{
					failure = e.Message;
				}
			});
		}

		public bool isDone { get { return task.IsCompleted; } }

		// null while running and on success
		public string error { get { return isDone ? failure : null; } }

		public override bool keepWaiting { get { return !isDone; } }

		// Nothing native to release here: the HTTP client is shared
		public void Dispose()
		{
		}
	}
}
