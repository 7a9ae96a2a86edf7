/*
 * Loads a newline-separated word list through the FetchService base, which is given the key,
 * remote, cache and resources names. The list is reached through a single instance that is kept
 * across scene loads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FetchExcludedWords : FetchService {

	public List<string> excludedWordList;

	protected override string BaseKeyString ()
	{
		return "FetchExcludedWords";
	}

	protected override string RemoteFile ()
	{
		return "excludedWords.txt";
	}

	protected override string ResourcesPath ()
	{
		return "JSON/excludedWords";
	}

	protected override string LocalCacheFile ()
	{
		return "excludedWords.txt";
	}

	//PRIVATE VARS
	private static FetchExcludedWords myInstance;
	//FUNCTIONS
	public static FetchExcludedWords GetInstance
	{
		get
		{
			return myInstance;
		}
	}

    protected override void Awake()
    {
        // A second copy destroys its own GameObject and returns before base.Awake runs.
        if (myInstance != null)
        {
			Destroy(gameObject);
			return;
		}
		myInstance = this;
		DontDestroyOnLoad(gameObject);
        base.Awake();
    }

	protected override void Parse (string contents)
	{
		excludedWordList = new List<string>();
		// Splitting only on '\n' keeps any '\r', and a trailing newline becomes an empty last
		// entry.
		string[] wordList = contents.Split(new char[]{'\n'});

		for(int i =0;i<wordList.Length;i++){
			this.excludedWordList.Add(wordList[i]);
		}
	}
}
