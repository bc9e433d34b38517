// Stand-in for UnityEngine's WWW (engine API), for running the game off-engine.
using System;

namespace UnityEngine
{
	// There is no network here: every request is done at once with an error and no data.
	public sealed class WWW : IDisposable, IYieldDone
	{
		public WWW(string url)
		{
			isDone = true;
			error = "No network off-engine: " + url + " was not fetched";
		}

		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			return new WWW(url);
		}

		public bool isDone { get; private set; }
		public string error { get; private set; }
		public float progress { get { return isDone ? 1f : 0f; } }
		public Texture2D texture { get; private set; }

		public void Dispose() { }
	}
}
