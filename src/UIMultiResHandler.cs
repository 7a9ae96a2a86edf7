using UnityEngine;

public class UIMultiResHandler : MonoBehaviour
{

    public bool useHDAtlases = false;
    public bool pixelPerfect=true;
    public int HDThreashold=2048; // size from which the HD atlases are used
    public int LowResThreashold = 320;
    // Use this for initialization
    void Start()
    {
        UIRoot uiRoot = gameObject.GetComponent<UIRoot>();
        if (uiRoot)
        {
            int h = Screen.height;
            int w = Screen.width;

            // detect which is the long Axis and use greater than comparison for the threshold
            bool isHighRes = (h > w & h >= HDThreashold) || (h < w & !(w < HDThreashold));
            bool isLowRes = (h < w & h <= LowResThreashold) || (h > w & !(w > LowResThreashold));

            if (pixelPerfect)
            {
                uiRoot.automatic = false;
                if (isHighRes)
                {
                    uiRoot.manualHeight = Screen.height / 2;
                }
                else if (isLowRes)
                {
                    uiRoot.manualHeight = Screen.height * 2;
                }
                else
                {
                    uiRoot.manualHeight = Screen.height;
                }
            }
            if (useHDAtlases && isHighRes)
            {
            }
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
} 
