/*
 * Runs the assigned button model's animations only while this object is visible to a camera.
 */
using UnityEngine;

public class  Prod3DAnimCtrl : MonoBehaviour 
{
    public ProdBut3DModel button3D;

    void OnBecameVisible()
    {
        button3D.PlayAnimations();
    }
    
    void OnBecameInvisible()
    {
        button3D.StopAnimations();
    }
}
