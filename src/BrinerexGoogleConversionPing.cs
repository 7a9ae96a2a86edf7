/*
 * Attaches a component whose Start is empty, so it does nothing when run.
 */
using UnityEngine;
using TelmeTra;

public class BrinerexGoogleConversionPing : MonoBehaviour 
{

	void Start () 
	{
		
	}
	
}
