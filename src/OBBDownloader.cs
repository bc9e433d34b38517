/*
 * Drives Android expansion-file startup as a status machine. Start picks the first status and
 * Update advances it each frame. A coroutine loads the main OBB through the WWW cache and then
 * loads the Init scene. OnGUI offers Quit when external storage is missing, and other platforms
 * load Init directly.
 */
using UnityEngine;
using System.Collections;

public class OBBDownloader : MonoBehaviour 
{
	private string expPath;
	private DownloaderStatus status;
	private WWW downloader;

	void Start()
	{
		// Platforms other than Android go straight to Init via Update, with no expansion file.
		if (Application.platform != RuntimePlatform.Android || !GooglePlayDownloader.RunningOnAndroid())
		{
			status = DownloaderStatus.NotAndroidPlatform;
			Debug.LogWarning("Use GooglePlayDownloader only on Android device!", this);
			return;
		}

		expPath = GooglePlayDownloader.GetExpansionFilePath();
		if (string.IsNullOrEmpty(expPath))
		{
			status = DownloaderStatus.ExternalStorageNotAvailable;
			return;
		}
		string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
		Debug.Log(mainPath, this);
		if (string.IsNullOrEmpty(mainPath))
		{
			// The fetch is requested here, and Update then polls each frame until a main OBB path
			// appears.
			status = DownloaderStatus.FetchOBB;
			GooglePlayDownloader.FetchOBB();
		}
		else
		{
			status = DownloaderStatus.Idle;
		}
	}

	void Update()
	{
		if(status == DownloaderStatus.FetchOBB)
		{
			string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
			if (!string.IsNullOrEmpty(mainPath))
				status = DownloaderStatus.Idle;
		} 
		// The checks run in sequence, so a status moved to Idle above starts the download in this
		// same frame.
		if (status == DownloaderStatus.Idle)
		{
			status = DownloaderStatus.DownloadOBB;
			// Status is set first so later frames do not start a second coroutine, and
			// StartCoroutine runs DownloadOBB up to its yield, so downloader is already assigned
			// when the progress log below reads it.
			StartCoroutine(DownloadOBB(GooglePlayDownloader.GetMainOBBPath(expPath)));
		}
		if (status == DownloaderStatus.DownloadOBB)
		{
			Debug.Log("Downloader progress: " + downloader.progress);
		}
		if (status == DownloaderStatus.NotAndroidPlatform)
		{
			Application.LoadLevel("Init");
		}
	}

	IEnumerator DownloadOBB(string obbPath)
	{
		status = DownloaderStatus.DownloadOBB;
		string uri = "file://" + obbPath;
		Debug.Log("DownloadOBB: " + uri);
		downloader = WWW.LoadFromCacheOrDownload(uri, 0);
		yield return downloader;
		
		if (string.IsNullOrEmpty(downloader.error))
		{
			status = DownloaderStatus.Complete;
			Application.LoadLevel("Init");
		}
	}

	void OnGUI()
	{
		if (status == DownloaderStatus.ExternalStorageNotAvailable)
		{
			GUI.Label(new Rect(10, 10, Screen.width - 10, 20), "External storage is not available!");
			if (GUI.Button(new Rect((Screen.width - 250) / 2, (Screen.height - 60) / 2, 250, 60), "Quit"))
			{
				Application.Quit();
			}
		}
	}

	private enum DownloaderStatus
	{
		Idle,
		NotAndroidPlatform,
		ExternalStorageNotAvailable,
		FetchOBB,
		DownloadOBB,
		Complete,
	}
}
