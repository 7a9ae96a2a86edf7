/*
 * Holds mesh and texture references for the player's body, head and board.
 */
using UnityEngine;

public class PlayerAssets : MonoBehaviour
{
    public Mesh bodyRenderer;
    public Mesh headMesh;
    public Mesh boardMesh;
    public Texture2D bodyTexture;
    public Texture2D headTexture;
    public Texture2D boardTexture;
}
