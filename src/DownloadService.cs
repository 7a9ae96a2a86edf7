/*
 * Downloads one URL at a time to a file, on the object's coroutines. download starts the transfer;
 * when it ends the bytes are written to the path and Downloaded gets the path, or Failed gets the
 * error. IsRunning and progress let a caller wait on a transfer. With destroyWhenFinished the
 * component removes itself after its first download.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;

public class DownloadService : MonoBehaviour
{
	public delegate void DownloadedHandler(string path);
	public delegate void FailedHandler(string error);

	public event DownloadedHandler Downloaded;
	public event FailedHandler Failed;

	public bool destroyWhenFinished = true;
	public float progress = 0f;

	private bool running = false;

	public void download(string url, string path)
	{
		running = true;
		progress = 0f;
		StartCoroutine(Fetch(url, path));
	}

	public bool IsRunning()
	{
		return running;
	}

	private IEnumerator Fetch(string url, string path)
	{
		WWW www = new WWW(url);
		while (!www.isDone)
		{
			yield return null;
		}

		string error = www.error;
		if (error == null)
		{
			try
			{
				File.WriteAllBytes(path, www.bytes);
			}
			catch (Exception e)
			{
				error = e.Message;
			}
		}
		progress = 1f;
		// Cleared before the handlers run, so a handler may start the next download at once.
		running = false;

		if (error == null)
		{
			if (Downloaded != null)
			{
				Downloaded(path);
			}
		}
		else if (Failed != null)
		{
			Failed(error);
		}

		if (destroyWhenFinished)
		{
			Destroy(this);
		}
	}
}
