// Stand-in for NGUI 2.x's Localization, for running the game off-engine.
using System.Collections.Generic;
using UnityEngine;

// Setting currentLanguage loads the TextAsset Resources.Load(name) gives:
// "key = value" lines ("\n" in a value is a line break). A key with no entry localizes to itself.
public class Localization : MonoBehaviour
{
	static Localization mInstance;

	string mLanguage;
	Dictionary<string, string> mEntries = new Dictionary<string, string>();

	// The one in the scene, else a new one; it survives level loads.
	public static Localization instance
	{
		get
		{
			if (mInstance == null)
			{
				mInstance = (Localization)Object.FindObjectOfType(typeof(Localization));
				if (mInstance == null) new GameObject("Localization").AddComponent<Localization>();
			}
			return mInstance;
		}
	}

	void Awake()
	{
		if (mInstance == null || mInstance == this)
		{
			mInstance = this;
			DontDestroyOnLoad(gameObject);
		}
		else
		{
			Destroy(this);
		}
	}

	public string currentLanguage
	{
		get { return mLanguage; }
		set
		{
			if (mLanguage == value) return;
			mLanguage = value;
			mEntries.Clear();
			TextAsset asset = value != null ? Resources.Load(value) as TextAsset : null;
			if (asset != null) Load(asset.text);
		}
	}

	void Load(string text)
	{
		foreach (string line in text.Split('\n'))
		{
			int eq = line.IndexOf('=');
			if (eq <= 0 || line.StartsWith("//")) continue;
			mEntries[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
		}
	}

	public static string Localize(string key)
	{
		string value;
		return key != null && instance.mEntries.TryGetValue(key, out value) ? value : key;
	}
}
