/*
 * Caches a ring's renderer, collider and animation, and starts its looping animation at a set
 * point.
 */
using UnityEngine;

public class Ring : MonoBehaviour {

    [HideInInspector]
    public int _value;
    [HideInInspector]
    public bool collected;
    [HideInInspector]
    public bool movedToHud;
    [HideInInspector]
    public MeshRenderer myRenderer;
    [HideInInspector]
    public Collider myCollider;
    Animation _animation;

    public float animationStartTime;

    void Awake()
    {
        myRenderer = GetComponentInChildren<MeshRenderer>();
        _animation = GetComponentInChildren<Animation>();
        if (_animation != null)
        {
            _animation.wrapMode = WrapMode.Loop;
            // Only a clip named "Take 001" gets the offset. Without one, the animation keeps its
            // default start time.
            if (_animation["Take 001"] != null)
            {
                _animation["Take 001"].time = animationStartTime;
            }
        }
        myCollider = GetComponent<Collider>();
    }
    

}
