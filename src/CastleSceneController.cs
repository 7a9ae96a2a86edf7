/*
 * Drives the battle backdrop. UpdateGameScene loads each world's textures from Resources by path,
 * activates only the world object with the matching index, then applies world-specific scaling.
 * The controller also starts and stops the discard spiral particle systems, which card dragging
 * toggles every frame. Autowin passes a request on to the AI handler.
 */
using UnityEngine;

public class CastleSceneController : MonoBehaviour
{
    public static CastleSceneController instance;

    void Awake()
    {
        instance = this;

        // Stopped on Awake so the spiral stays off until a drag reaches the discard zone.
        StopSpiral();
    }
	
	public void StartSpiral()
	{
		for (int i = 0; i < shurikenSpirals.Length; i++)
		{
			// Checking isPlaying first keeps the per-frame calls from restarting the effect each
			// frame.
			if (!shurikenSpirals[i].isPlaying)
				shurikenSpirals[i].Play();
		}
	}
	
	public void StopSpiral()
	{
		for (int i = 0; i < shurikenSpirals.Length; i++)
		{
			if (shurikenSpirals[i].isPlaying)
				shurikenSpirals[i].Stop();
		}
	}

    public UITexture sky;
    public UITexture hillLeft;
    public UITexture hillRight;
    public UITexture hilltopLeft;
    public UITexture hilltopRight;
    public UITexture hillbackLeft;
    public UITexture hillbackRight;
    public UITexture landscape;

    public Transform riverCrystals;
    public Transform torchParticle;

    public GameObject[] rivers;
    public GameObject[] worldObjects;
	
	public ParticleSpiralEffect discardParticles;

	public ParticleSystem[] shurikenSpirals;

    public void UpdateGameScene(int world = 0)
    {
        // World 1, for example, loads from "Art/GameScene/World1/Sky". A missing asset loads as
        // null, leaving the texture empty.
        sky.mainTexture = (Texture2D)Resources.Load("Art/GameScene/World" + world + "/Sky");

        hillLeft.mainTexture = (Texture2D)Resources.Load("Art/GameScene/World" + world + "/HillLeft");

        hillRight.mainTexture = (Texture2D)Resources.Load("Art/GameScene/World" + world + "/HillRight");

        hilltopLeft.mainTexture = (Texture2D)Resources.Load("Art/GameScene/World" + world + "/HilltopLeft");

        hilltopRight.mainTexture = (Texture2D)Resources.Load("Art/GameScene/World" + world + "/HilltopRight");

        hillbackLeft.mainTexture = (Texture2D)Resources.Load("Art/GameScene/World" + world + "/HillLeftBG");

        hillbackRight.mainTexture = (Texture2D)Resources.Load("Art/GameScene/World" + world + "/HillRightBG");
        
        landscape.mainTexture = (Texture2D)Resources.Load("Art/GameScene/World" + world + "/Landscape");


        for (int i = 0; i < worldObjects.Length; i++)
        {
            // Exactly one world object is active. An index outside the array leaves them all off.
            worldObjects[i].SetActive(i == world);
        }
        
        WorldSpecificUpdate(world);
    }

    /// <summary>
    /// A zero vector marks "not yet captured". The landscape's first scale is stored so later world
    /// switches scale from the original instead of compounding.
    /// </summary>
    Vector3 cacheScale = new Vector3(0, 0, 0);
    private void WorldSpecificUpdate(int world)
    {
        Transform landscapeTransform = landscape.transform;

        if (cacheScale == Vector3.zero)
            cacheScale = landscapeTransform.localScale;
        
        if (world == 0)
        {
            landscapeTransform.localScale = new Vector3(cacheScale.x, cacheScale.y, 1);
        }
        else if (world == 1)
        {
            // Example with a captured height of 100: the landscape grows to 125, river 1 becomes
            // 95 tall with its width/height ratio kept, and the torch moves to y 100.875.
            landscapeTransform.localScale = new Vector3(cacheScale.x, cacheScale.y * 1.25f, 1);

            Transform rTransform = rivers[1].transform;

            float ratio = rTransform.localScale.x / rTransform.localScale.y;

            rTransform.localScale = new Vector3(cacheScale.y * ratio * 0.95f, cacheScale.y * 0.95f, 1);

            torchParticle.localPosition = new Vector3(torchParticle.localPosition.x, cacheScale.y * 1.25f * 0.807f, torchParticle.localPosition.z);
        }
        else
        {
            landscapeTransform.localScale = new Vector3(cacheScale.x, cacheScale.y, 1);
        }
    }
	
	public void Autowin()
    {
        AIHandler.instance.Autowin();
    }
}
