/*
 * Spins its object every frame about a local axis chosen by rotationDir, at rotationSpeed degrees
 * per second.
 */
using UnityEngine;

public class Rotate : MonoBehaviour
{
	public  enum	RotateDirection
	{
		Right = 0,
		Left,
        Up,
        Forward,
	}
    public RotateDirection rotationDir;
	
	public float 			  rotationSpeed = 10.0f;
	
	Transform mTrans;
	/// <summary>
	/// Looks up transform once and reuses it on later calls.
	/// </summary>
	public Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }

	public Quaternion rotation
    {
        get { return cachedTransform.localRotation; }
        set { cachedTransform.localRotation = value; }
    }


	// Update is called once per frame
	public virtual void Update ()
	{
		// Multiplying by deltaTime keeps the speed independent of frame rate: at 10 degrees per
		// second and 60 frames per second, each frame turns about 0.167 degrees. Up turns about
		// -X.
		if ( rotationDir == RotateDirection.Right )
			cachedTransform.Rotate (Vector3.up * rotationSpeed * Time.deltaTime);
		else if ( rotationDir == RotateDirection.Left )
			cachedTransform.Rotate (-Vector3.up * rotationSpeed * Time.deltaTime);
        else if ( rotationDir == RotateDirection.Forward )
            cachedTransform.Rotate(Vector3.forward * rotationSpeed * Time.deltaTime);
        else if ( rotationDir == RotateDirection.Up )
            cachedTransform.Rotate(Vector3.left * rotationSpeed * Time.deltaTime);
	}
}
