/*
 * Relays the configured function name and integer arg to target through Unity SendMessage.
 */
using UnityEngine;

public class CardInspectionMessage : MonoBehaviour
{

	public string function;
	public GameObject target;

	public int arg;

	void sendInspectionMessage()
	{
		// With DontRequireReceiver, nothing happens if target has no method named function.
		target.SendMessage(function, arg, SendMessageOptions.DontRequireReceiver);
	}

}
