/*
 * Animates a sprite sheet by moving the renderer's main texture offset through a grid of _uvTieX
 * by _uvTieY frames at _fps frames per second. Start adds a random frame shift so that copies
 * don't run in step. Update only touches the material when the frame index changes.
 */
using UnityEngine;

public class AnimatedTexture : MonoBehaviour
{
    public int randomUV = 0;
    public int randomUV2 = 0;
    public int _uvTieX = 1;
    public int _uvTieY = 1;
    public int _fps = 10;
    private int _lastIndex = -1;
    private Vector2 _size;
    private Renderer _myRenderer;
    

    void Start()
    {
        // Integer Random.Range excludes its upper bound, so randomUV is 1 to 7 and the clock is
        // shifted by 16 to 22 frames.
        randomUV = Random.Range(1, 8);
        randomUV2 = randomUV + 15;
        _size = new Vector2(1.0f / _uvTieX, 1.0f / _uvTieY);
        _myRenderer = GetComponent<Renderer>();

        if (_myRenderer == null)
        {
            enabled = false;
        }
    }

    void Update()
    {

        int index = (int)(Time.timeSinceLevelLoad * _fps + randomUV2) % (_uvTieX * _uvTieY);

        if (index != _lastIndex)
        {
            int uIndex = index % _uvTieX;
            int vIndex = index / _uvTieX;

            // Rows count down from the top of the texture. For a 4x4 sheet, index 5 gives u=1, v=1
            // and an offset of (0.25, 0.5).
            Vector2 offset = new Vector2(uIndex * _size.x, 1.0f - _size.y - vIndex * _size.y);
            _myRenderer.material.SetTextureOffset("_MainTex", offset);

            _myRenderer.material.SetTextureScale("_MainTex", _size);

            _lastIndex = index;
        }
    }
}
