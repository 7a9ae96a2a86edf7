using UnityEngine;

// This was a previous kludge for fixing text of materials no longer used
public class LoadText : MonoBehaviour {
}
