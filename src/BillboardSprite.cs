/*
 * Sprite group that turns about the vertical axis to face the camera while its parent Tile is
 * unavailable. It plays at most one random voice line per On call once the player is within 12.5
 * units, and Off hides it and blocks the voice.
 */
using UnityEngine;
using System.Collections.Generic; 

public class BillboardSprite : MonoBehaviour
{  
	public List<Renderer> myRenderers;
    private SoundManager soundManager;

    [HideInInspector]
    public bool granny;

    private Transform myTransform;
    private bool spoke;
    public List<AudioClip> lines;
    Tile myTile;

    PlayerController player;

	// Use this for initialization
	void Start ()
    {
        player = PlayerController.GetInstance;
        myTile = transform.parent.GetComponent<Tile>();
        if (myTile == null)
        {
            UtilScript.Log("I don't play nice and my name is " + transform.parent.name);
        }
		myTransform = transform;
        soundManager = SoundManager.GetInstance;
        if(gameObject.name.Contains("Granny"))
        {
            granny = true;
        }
	
	}

    public void On()
    {
        foreach (Renderer r in myRenderers)
        {
            r.enabled = true;
            // Random.Range with ints excludes the upper bound, so x is 0 or 1; 0 becomes -1, which
            // gives a random mirror flip at full width.
            r.transform.localScale = new Vector3(Random.Range(0, 2), 1, 1);
            if (r.transform.localScale.x == 0)
            {
                r.transform.localScale = new Vector3(-1, 1, 1);
            }
        }
        spoke = false;
    }

    public void Off()
    {
        foreach (Renderer r in myRenderers)
        {
            r.enabled = false;
        }
        spoke = true;
    }

    void Update()
    {
        UtilScript.Log("I am on " + transform.parent.name);
        if (myTile != null && !myTile.available)
        {
            transform.LookAt(Camera.main.transform);

            // Keeps only the yaw from LookAt, so the sprite faces the camera without tilting.
            Quaternion temp = Quaternion.identity;
            temp.eulerAngles = new Vector3(0, transform.rotation.eulerAngles.y, 0);
            transform.rotation = temp;
        }

        if (granny)
        {
			// Granny hides itself once its local yaw passes 200 degrees, and the return skips the
			// voice check for that frame.
			if(myTransform.localRotation.eulerAngles.y > 200)
			{
				Off();
				return;
			}
        }

        if (lines.Count > 0 && !spoke && Vector3.Distance(player.transform.position, myTransform.position) <= 12.5f)
        {
            // About a 25% chance each frame, so the line plays within a few frames of coming into
            // range.
            if (Random.value > 0.75f)
            {
                soundManager.PlaySoundNoSource(lines[Random.Range(0, lines.Count)], soundManager.GetSoundVol(), SoundManager.SoundType.VO, 1, 0);
                spoke = true;
            }
        }
    }
}
