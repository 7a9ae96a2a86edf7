/*
 * A plain data record for one tutorial message, holding its text, order, follow-up, arrow and
 * dialog flags, highlighted button key and tutorial section. The constructor defaults the button
 * key to 100.
 */
using UnityEngine;

public class TutorialMessage
{
	public string body;
	public int index;
	public bool hasFollowUp;
	public bool usesArrow;
	public bool showDialog;
	public int buttonKey;
	public TutorialSequence section;

	
	public TutorialMessage(int orderIndex, string tutorialMessage, bool messageFollows = false, bool messageUsesArrow = false, bool showsDialogue = true, int highlightedButton = 100, TutorialSequence tutorialSection = TutorialSequence.Main)
	{
		body = tutorialMessage;
		index = orderIndex;
		hasFollowUp = messageFollows;
		usesArrow = messageUsesArrow;
		showDialog = showsDialogue;
		buttonKey = highlightedButton;
		section = tutorialSection;
	}
}
