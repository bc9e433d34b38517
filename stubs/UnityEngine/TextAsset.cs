// Stand-in for UnityEngine's TextAsset (engine API), for running the game off-engine.
using System;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly string content;

		public TextAsset(string text) { content = text; }

		public string text { get { return content; } }
	}
}
