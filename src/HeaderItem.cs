/*
 * Component holding a reference to a UILabel used for header text.
 */
using UnityEngine;

public class HeaderItem : MonoBehaviour {
	public UILabel headerText;
}
