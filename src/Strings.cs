using UnityEngine;

public class Strings
{
    
    // THESE TEXTS MAKE THE LABELS ON THE BUTTONS WHICH TRIGGER INVITES.
    // EDIT THESE LABELS HERE
    public static string CHOOSE_FRIEND { get { return "CHOOSE FRIEND"; } }

    public static string INVITE_FRIEND { get { return "INVITE FRIEND"; } }
}
