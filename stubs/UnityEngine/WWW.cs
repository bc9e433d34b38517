// Stand-in for UnityEngine's WWW (engine API), for running the game off-engine.
namespace UnityEngine
{
	// There is no network here: every request is done at once with an error and no data.
	public sealed class WWW : IYieldDone
	{
		public WWW(string url)
		{
			error = "No network off-engine: " + url + " was not fetched";
		}

		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			return new WWW(url);
		}

		bool IYieldDone.isDone { get { return true; } }
		public string error { get; private set; }
		public float progress { get { return 1f; } }
		public Texture2D texture { get; private set; }
	}
}
