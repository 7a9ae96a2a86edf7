/* This component changes the textures on the main screen portraits based 
 * on which deck is being used for each slot. This is set when the AI picks
 * the deck name (between "default" and "Undead_Deck" for now) and when 
 * the deck builder changes the deck for the human. For pass-and-play both players can 
 * choose and the option reads "Pass & Play." */

using UnityEngine;

public class InGamePortraits : MonoBehaviour
{
    //URL of the current textures

    private static UITextureHelper playerTextureLoaded;

    private static UITextureHelper opponentTextureLoaded;

    private static string playerTextureURL;

    private static string opponentTextureURL;

    //This script is shared between both BreezeGameScene and MultiplayerGame scene

    static InGamePortraits instance;

    #region Textures

    public UITextureHelper playerTexture;

    public UITextureHelper opponentTexture;

    #endregion Textures

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Clears both choices so the next OnEnable shows only the default portraits, and reloads those
    /// defaults now if an instance exists.
    /// </summary>
    public static void Reset()
    {
        playerTextureLoaded = null;

        opponentTextureLoaded = null;

        playerTextureURL = null;

        opponentTextureURL = null;

        //Force load so that images are reset in preview
        if (instance != null)
        {
            instance.LoadDefaults();
        }
    }

    #region Set Deck

    /// <summary>
    /// A non-null helper is kept, and its current imageURL is copied in place of url; a null helper
    /// clears the stored helper and keeps url.
    /// </summary>
    public static void SetOpponentTexture(UITextureHelper oppTexHelp, string url)
    {
        if (oppTexHelp != null)
        {
            opponentTextureLoaded = oppTexHelp;
            opponentTextureURL = oppTexHelp.imageURL;
        }
        else
        {
            opponentTextureLoaded = null;
            opponentTextureURL = url;
        }
    }

    /// <summary>
    /// Follows the same rule as SetOpponentTexture for the player's slot.
    /// </summary>
    public static void SetPlayerTexture(UITextureHelper playTexHelp, string url)
    {
        if (playTexHelp != null)
        {
            playerTextureLoaded = playTexHelp;
            playerTextureURL = playTexHelp.imageURL;
        }
        else
        {
            playerTextureLoaded = null;
            playerTextureURL = url;
        }
    }

    #endregion Set Deck

    /// <summary>
    /// Works on the static instance rather than this, so Awake must have run on some instance
    /// first.
    /// </summary>
    private void LoadDefaults()
    {
        instance.playerTexture.LoadImageFromResources("gui_sprite_defaultportrait");

        instance.opponentTexture.LoadImageFromResources("gui_sprite_defaultportrait_passnplay");
    }

    #region Awake/Start

    /// <summary>
    /// Defaults load first, so a slot with no choice still shows a portrait. A stored helper's
    /// imageURL is read again here; when it is empty, the helper's imagePath is loaded from
    /// Resources instead.
    /// </summary>
    void OnEnable()
    {
        LoadDefaults();

        if (playerTextureLoaded != null)
        {
            string playerURL = playerTextureLoaded.imageURL;

            if (playerURL != null && playerURL.Length > 0)
            {
                playerTexture.LoadImageFromWeb(playerURL);
            }
            else
            {
                playerTexture.LoadImageFromResources(playerTextureLoaded.imagePath);
            }
        }
        else if (playerTextureURL != null)
        {
            //attempt to load url
            playerTexture.LoadImageFromWeb(playerTextureURL);
        }

        if (opponentTextureLoaded != null)
        {
            string opponentURL = opponentTextureLoaded.imageURL;

            if (opponentURL != null && opponentURL.Length > 0)
            {
                opponentTexture.LoadImageFromWeb(opponentURL);
            }
            else
            {
                opponentTexture.LoadImageFromResources(opponentTextureLoaded.imagePath);
            }
        }
        else if (opponentTextureURL != null)
        {
            //attempt to load url
            opponentTexture.LoadImageFromWeb(opponentTextureURL);
        }
    }

    #endregion Awake/Start
}
