/*
 * Logs one line per distinct main texture found on scene renderers, then a summary of counts and
 * total pixels. Update drives it: pressing P lists only textures on visible renderers of active
 * objects, and pressing O lists every object's. When printingRepeat is true, it also lists
 * everything about every 21 frames. The frame counters are fields that Update keeps between
 * frames.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Tool used to find memory leaks.

public class MemoryProfiler : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		framesSinceLastInput++;
		framesSinceLastPrint++;
		
		if (framesSinceLastPrint > 20 && printingRepeat)
		{
			
			PrintTextures(false);
			framesSinceLastPrint = 0;
		}
		
		
		// Keys are polled only once every 30 frames. The counter resets whether or not a key is
		// down, so a press must be held on the polling frame to register.
		if (minFramesBetweenInput > framesSinceLastInput)
			return;
		
		
		framesSinceLastInput = 0;
		
		if (Input.GetKey(KeyCode.P))
		{
			PrintTextures(true);
		}
		
		if (Input.GetKey(KeyCode.O))
		{
			PrintTextures(false);
		}

	}
	
	class MemoryItem : IComparable
	{
		public float size;
		public string desc;
		
		public MemoryItem(float s, string d)
		{
			size = s;
			desc = d;
			
		}
		/// <summary>
		/// Orders items by ascending size, so after Sort the smallest are logged first.
		/// </summary>
		public int CompareTo(object otherObj)
		{
			
			MemoryItem other = (MemoryItem)otherObj;
			
			if (size > other.size)
				return 1;
			else if (size < other.size)
				return -1;
			
			return 0;
			
		}
	}

	
	void PrintTextures (bool activeOnly)
	{
		
		// activeOnly = true, print only the visible textures of active objects
		

		
		SortedList sortedTextures = new SortedList();
		
		List<MemoryItem> sortedList = new List<MemoryItem>();
		
		float totalPixels = 0;
		int count = 0;
		int countVisible = 0;
		int totalkb = 0;
		
		
		foreach (GameObject go2 in GameObject.FindObjectsOfType(typeof(GameObject)))
		{
			if (!go2.active && activeOnly)
				continue;
			
			if (go2.GetComponent<Renderer>() != null && go2.GetComponent<Renderer>().sharedMaterial != null && go2.GetComponent<Renderer>().sharedMaterial.GetTexture("_MainTex") != null)
			{
				// Texture names act as the dedupe key, so only the first renderer seen with a name
				// is counted. With activeOnly, an invisible first renderer is not recorded, so a
				// later visible one sharing the texture can still be listed.
				if (sortedTextures.IndexOfKey(go2.GetComponent<Renderer>().sharedMaterial.GetTexture("_MainTex").name) < 0)
				{
					// not already in our list
					
					if (go2.GetComponent<Renderer>().isVisible)
						countVisible++;

					
					if (!activeOnly || (go2.GetComponent<Renderer>().isVisible && activeOnly) )
					{
						float size = 0;
						count++;
						string desc = size + "kb, " + go2.GetComponent<Renderer>().sharedMaterial.mainTexture.width + "x" + go2.GetComponent<Renderer>().sharedMaterial.mainTexture.height + " - " + go2.GetComponent<Renderer>().sharedMaterial.GetTexture("_MainTex").name + ", mat = " + go2.GetComponent<Renderer>().sharedMaterial.name + " (visible=" + go2.GetComponent<Renderer>().isVisible + "), shader: " + go2.GetComponent<Renderer>().sharedMaterial.shader.name;
						sortedTextures.Add(go2.GetComponent<Renderer>().sharedMaterial.GetTexture("_MainTex").name, go2.GetComponent<Renderer>().sharedMaterial.GetTexture("_MainTex").name);
		
						sortedList.Add (new MemoryItem(size, desc));
						
						// Adds width times height; for example, a 512x256 texture adds 131072.
						totalPixels += go2.GetComponent<Renderer>().sharedMaterial.mainTexture.width * go2.GetComponent<Renderer>().sharedMaterial.mainTexture.height;
						
					}

					
				}
				
				
			}
		}
		
		sortedList.Sort();

		
		foreach (MemoryItem m in sortedList)
		{
			UtilScript.Log(m.desc);
		}
		
		// The {0:#,#} format adds group separators, so 131072 prints as 131,072 in an English
		// culture.
		UtilScript.Log ("count = " + count + ", total kb:" + totalkb + ", total pixels = " + String.Format("{0:#,#}", totalPixels) + "   (" + totalPixels + ")");
		UtilScript.Log ("count visible = " + countVisible);
	}
	
	int framesSinceLastInput = 0;
	int minFramesBetweenInput = 30;
	int framesSinceLastPrint = 0;
	
	bool printingRepeat = false;
	
}
