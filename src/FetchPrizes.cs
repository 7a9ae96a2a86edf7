/*
 * Keeps the prize text fetched through FetchService as a raw string and passes it to the
 * subscribed PrizeDataDelegate handlers whenever new contents are parsed. A single instance is
 * kept across scene loads, and Start parses any cached copy before the base Start runs.
 */
using System;
using UnityEngine;


/// <summary>
/// Fetch prizes.
/// </summary>
public class FetchPrizes : FetchService {
	//Guarentee that isn't destroyed 

	protected override string BaseKeyString ()
	{
		return "FetchPrizes";
	}

	protected override string RemoteFile ()
	{
		return "prizes.txt";
	}
	
	protected override string LocalCacheFile ()
	{
		return "prizes.txt";
	}

	protected override string ResourcesPath ()
	{
		return "JSON/prizes";
	}

	//PRIVATE VARS
	private static FetchPrizes myInstance;
	private PrizeDataDelegate prizeDataDelegate;
	private string contents; 
	//FUNCTIONS
	public static FetchPrizes GetInstance
	{
		get
		{
			return myInstance;
		}
	}
	
	protected override void Awake()
	{
		if (myInstance != null)
		{
			Destroy(gameObject);
			return;
		}
		myInstance = this;
		DontDestroyOnLoad(gameObject);
	}

    protected override void Start()
    {
        string cachedContents = ReadCachedContents();

        if (cachedContents != null)
        {
            Parse(cachedContents);
        }

        base.Start();
    }

	protected override void Parse (string newContents)
	{
        contents = newContents;

		Delegate();
	}

    public string GetContents()
    {
        return contents;
    }

    public void SetPrizeDataDelegate(PrizeDataDelegate del)
    {
        // A late subscriber is called at once with the current contents and then added, so it also
        // gets later updates.
        if (contents != null && contents.Length > 0)
        {
            del(contents);
        }
        prizeDataDelegate = prizeDataDelegate + del;
    }

    public void RemovePrizeDataDelegate(PrizeDataDelegate del)
    {
        prizeDataDelegate = prizeDataDelegate - del;
    }

	private void Delegate(){

		// Null or empty contents are stored but are never passed to handlers.
		if (contents == null || contents.Length == 0) { //Make sure no bad contents
			return;
		}
		
		if (prizeDataDelegate != null)
		{
			
			prizeDataDelegate(contents);
		}
	}
}
