/*
 * Holds references to a player model's head, joints, board, body and hand parts, and switches
 * their renderers together. The head renderer is forced off whenever the view is not third person.
 */
using UnityEngine;

public class PlayerModelHooks : MonoBehaviour
{
	
	
	public Transform head;
	
	
	public Transform masterJoint;
	
	
	public Transform boardTransform;
	
	
	public SkinnedMeshRenderer bodyRenderer;
	
	
	public MeshFilter headMesh;
	
	
	public MeshFilter boardMesh;
	
	
	public Transform[] hands;
	
	
	[HideInInspector]
	public Renderer headRenderer
	{
		get
		{
			return headMesh.GetComponent<Renderer>();
		}
	}
	
	
	[HideInInspector]
	public Renderer boardRenderer
	{
		get
		{
			return boardMesh.GetComponent<Renderer>();
		}
	}
	
	
	public void Renderers(bool turnOn, bool isThirdPerson)
	{
		this.bodyRenderer.enabled = turnOn;
		this.boardRenderer.enabled = turnOn;
		this.HeadRenderer(turnOn, isThirdPerson);
	}
	
	
	/// <summary>
	/// Whatever turnOn says, a first-person view always hides the head, so the camera never renders
	/// it.
	/// </summary>
	public void HeadRenderer(bool turnOn, bool isThirdPerson)
	{
		if (!isThirdPerson)
		{
			this.headRenderer.enabled = false;
		}
		else
		{
			this.headRenderer.enabled = turnOn;
		}
	}
}
