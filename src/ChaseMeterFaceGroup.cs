/*
 * The set of faces drawn on the chase meter for the runner or the chaser, one per distance band.
 * ActivateFace shows the face for the band and hides the others.
 */
using UnityEngine;

public class ChaseMeterFaceGroup : MonoBehaviour
{
	public enum Face
	{
		far,
		medium,
		close
	}

	public GameObject farFace;
	public GameObject mediumFace;
	public GameObject closeFace;

	public void ActivateFace(Face face)
	{
		if (farFace != null)
		{
			farFace.SetActive(face == Face.far);
		}
		if (mediumFace != null)
		{
			mediumFace.SetActive(face == Face.medium);
		}
		if (closeFace != null)
		{
			closeFace.SetActive(face == Face.close);
		}
	}
}
