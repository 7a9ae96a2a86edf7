/*
 * Holds both players' match state and converts it to bytes and back. On the way out,
 * ConvertCurrentStateToBytes reads the two PlayerEntity objects into state snapshots, card-name
 * arrays and card arrays inside a SerizableGameState, writes that as XML, and copies the string's
 * chars into bytes. On the way in, CreateStateFromBytes reverses those steps, rebuilds a Deck for
 * each player and makes fresh PlayerEntity objects, so entity references held from before no
 * longer match the live state. The load methods start a match instead: LoadStartAndWinConditions
 * must run first, because LoadInitialGameStateIntoPlayerEntities reads the states it fills; each
 * method then attaches decks and takes start-of-turn copies.
 */
using UnityEngine;
using System.Collections.Generic; //needed if u want to use < List>
using System.Text;  //needed to work with System.Encoding
using System.Xml;   //needed for <XmlDocument>
using System.Xml.Serialization; //needed for <XmlSerializer>
using System.IO;    //needed to work with memory streams (<StringWriter>)


[System.Serializable]
public class GameStateManager
{
    #region CachedData

    /// <summary>
    /// Last payload built or read; it is replaced by a new object on every conversion in either
    /// direction.
    /// </summary>
    private SerizableGameState gameState;

    /// <summary>
    /// First player; CreateStateFromBytes and every load method replace it with a new object.
    /// </summary>
    public PlayerEntity playerEntity1;

    [SerializeField]
    private List<Card> deck;

    [SerializeField]
    private List<Card> discardPile;

    [SerializeField]
    private List<Card> handCards;

    /// <summary>
    /// First player's resources as last written or read; the live values sit on playerEntity1.
    /// </summary>
    state playerState_1;

    state playerState_1_preTurn;

    /// <summary>
    /// First player's most recent cards, passed to that player's Deck together with
    /// lastPlayedDiscarded.
    /// </summary>
    private List<Card> lastPlayed = new List<Card>();

    /// <summary>
    /// Flags carried alongside lastPlayed, taken from the deck's lastPlayedWasDiscard when saving.
    /// </summary>
    private List<bool> lastPlayedDiscarded = new List<bool>();

    public PlayerEntity playerEntity2;

    [SerializeField]
    private List<Card> deck_2;

    [SerializeField]
    private List<Card> discardPile_2;

    [SerializeField]
    private List<Card> handCards_2;

    state playerState_2;

    state playerState_2_preTurn;

    /// <summary>
    /// Despite the _1 suffix, this is the second player's list: getLast with any non-zero player
    /// returns it, and the second Deck receives it.
    /// </summary>
    private List<Card> lastPlayed_1 = new List<Card>();

    private List<bool> lastPlayedDiscarded_1 = new List<bool>();

    /// <summary>
    /// Tower, wall and resource targets; serialization carries them through unchanged.
    /// </summary>
    public winConditions winCond;

    /// <summary>
    /// LoadStartAndWinConditions sets this to 0; otherwise this class only copies it into and out
    /// of bytes.
    /// </summary>
    public int round;

    /// <summary>
    /// Keeps loaded textures referenced; getMonsterTexture adds one entry per call, duplicates
    /// included.
    /// </summary>
    public List<Object> usedCardTextures;

    /// <summary>
    /// Shape written to XML. XmlSerializer writes its public fields; decks and discards go as
    /// arrays of card names, while hands and last-played cards go as whole Card objects.
    /// </summary>
    [System.Serializable]
    public class SerizableGameState
    {
        //Players
        public state playerState_1;

        public state playerState_2;

        //PreTurn States
        public state playerState_1_preTurn;

        public state playerState_2_preTurn;

        //Decks
        public string[] deck_1;

        public string[] deck_2;

        public string[] discard_1;

        public string[] discard_2;

        //Cards
        public Card[] handCards_1;

        public Card[] handCards_2;

        //Last Played Cards
        public Card[] lastPlayedCard;

        public Card[] lastPlayedCard_1;

        public bool[] lastPlayedCardDiscarded;

        public bool[] lastPlayedCardDiscarded_1;

        //WinConditions
        public winConditions winCond;

        //Round
        public int round;
    }

    #endregion CachedData

    /// <summary>
    /// Match targets, each kept at zero or above by its setter. The parameterless constructor lets
    /// XmlSerializer rebuild the object through the public properties.
    /// </summary>
    [System.Serializable]
    public class winConditions
    {
        int pTower;

        int pWall;

        int pResourceCap;

        /// <summary>
        /// Every value passes through the clamping setters; for example, winConditions(-5, 30, 200)
        /// stores Tower 0, Wall 30 and ResourceCap 200.
        /// </summary>
        public winConditions(int tower, int wall, int resources)
        {
            ResourceCap = resources;
            Tower = tower;
            Wall = wall;
        }

        //returns default condition values
        public winConditions()
        {
            ResourceCap = 250;
            Tower = 75;
            Wall = 100;
        }

        #region Tower

        public int Tower
        {
            get
            {
                return pTower;
            }
            set
            {
                if (value > 0) { pTower = value; }
                else { pTower = 0; }
            }
        }

        #endregion Tower

        #region Wall

        public int Wall
        {
            get
            {
                return pWall;
            }
            set
            {
                if (value > 0) { pWall = value; }
                else { pWall = 0; }
            }
        }

        #endregion Wall

        #region ResourceCap

        public int ResourceCap
        {
            get
            {
                return pResourceCap;
            }
            set
            {
                if (value > 0) { pResourceCap = value; }
                else { pResourceCap = 0; }
            }
        }

        #endregion ResourceCap
    }

    /// <summary>
    /// One player's resources and buildings, plus the values saved by the last cache() call. The
    /// setters keep every value at zero or above, and Dungeon, Magic and Quarry at one or above.
    /// The public p fields bypass those setters, and XmlSerializer writes both those fields and the
    /// readable properties.
    /// </summary>
    [System.Serializable]
    public class state
    {
        public bool returnOld = false;

        #region Basic Resources

        public int pGems;

        public int pBricks;

        public int pDungeon;

        public int pMonsters;

        public int pMagic;

        public int pQuarry;

        public int pHealth;

        public int pTower;

        public int pWall;

        #endregion Basic Resources

        #region Last Played Variables

        public int old_pGems;

        public int old_pBricks;

        public int old_pDungeon;

        public int old_pMonsters;

        public int old_pMagic;

        public int old_pQuarry;

        public int old_pTower;

        public int old_pWall;

        #endregion Last Played Variables

        #region Constructors

        /// <summary>
        /// Health is assigned before Tower and Wall, while both are still zero, so the given tower
        /// and wall afterwards overwrite its effect and are never reduced by the health argument.
        /// </summary>
        public state(int monsters, int dungeon, int gems, int magic, int bricks, int quarry, int health, int tower, int wall)
        {
            Gems = gems;
            Bricks = bricks;
            Dungeon = dungeon;
            Monsters = monsters;
            Magic = magic;
            Quarry = quarry;
            Health = health;
            Tower = tower;
            Wall = wall;
        }

        public state()
        {
            Gems = 0;
            Bricks = 0;
            Dungeon = 0;
            Monsters = 0;
            Magic = 0;
            Quarry = 0;
            Health = 0;
            Tower = 0;
            Wall = 0;
        }

        #endregion Constructors

        /// <summary>
        /// Builds a new state and copies the eight resource values through the setters; the copy's
        /// old_ values and returnOld stay at their defaults.
        /// </summary>
        public state CopyState()
        {
            state newState = new state();
            newState.Gems = Gems;
            newState.Bricks = Bricks;
            newState.Dungeon = Dungeon;
            newState.Monsters = Monsters;
            newState.Magic = Magic;
            newState.Quarry = Quarry;
            newState.Tower = Tower;
            newState.Wall = Wall;

            return newState;
        }

        #region Gems

        public int Gems
        {
            get
            {
                return pGems;
            }
            set
            {
                if (value > 0)
                {
                    pGems = value;
                }
                else
                {
                    pGems = 0;
                }
            }
        }

        #endregion Gems

        #region Bricks

        public int Bricks
        {
            get
            {
                return pBricks;
            }
            set
            {
                if (value > 0)
                {
                    pBricks = value;
                }
                else
                {
                    pBricks = 0;
                }
            }
        }

        #endregion Bricks

        #region Dungeon

        public int Dungeon
        {
            get
            {
                return pDungeon;
            }
            set
            {
                if (value > 0)
                {
                    pDungeon = value;
                }
                else
                {
                    // A non-positive dungeon stores 1, not 0; for example, Dungeon = -3 leaves
                    // pDungeon at 1.
                    pDungeon = 1;
                }
            }
        }

        #endregion Dungeon

        #region Monsters

        public int Monsters
        {
            get
            {
                return pMonsters;
            }
            set
            {
                if (value > 0)
                {
                    pMonsters = value;
                }
                else
                {
                    pMonsters = 0;
                }
            }
        }

        #endregion Monsters

        #region Magic

        public int Magic
        {
            get
            {
                return pMagic;
            }
            set
            {
                if (value > 0)
                {
                    pMagic = value;
                }
                else
                {
                    // As with Dungeon, magic of zero or below stores 1, so Magic never reads 0
                    // once it has been set through this property.
                    pMagic = 1;
                }
            }
        }

        #endregion Magic

        #region Quarry

        public int Quarry
        {
            get
            {
                return pQuarry;
            }
            set
            {
                if (value > 0)
                {
                    pQuarry = value;
                }
                else
                {
                    // Quarry also falls back to 1 rather than 0.
                    pQuarry = 1;
                }
            }
        }

        #endregion Quarry

        #region Health

        /// <summary>
        /// Write-only damage. The absolute value of the amount comes off the wall first and any
        /// remainder off the tower, and neither goes below zero. Example: with wall 10 and tower
        /// 20, Health = -15 becomes 15, the wall drops to 0 and the tower to 20 - 5 = 15; Health =
        /// 4 leaves the wall at 6.
        /// </summary>
        public int Health
        {
            set
            {
                value = Mathf.Abs(value);
                // The test is strictly greater, so damage equal to the wall takes the else branch,
                // empties the wall and leaves a remainder of zero.
                if (pWall > value)
                {
                    pWall = pWall - value;
                }
                else
                {
                    int ret = value;
                    ret = ret - pWall;
                    pWall = 0;
                    if (pTower > ret)
                    {
                        pTower = pTower - ret;
                    }
                    else
                    {
                        pTower = 0;
                    }
                }
            }
        }

        #endregion Health

        #region Tower

        public int Tower
        {
            get
            {
                return pTower;
            }
            set
            {
                if (value > 0)
                {
                    pTower = value;
                }
                else
                {
                    pTower = 0;
                }
            }
        }

        #endregion Tower

        #region Wall

        public int Wall
        {
            get
            {
                return pWall;
            }
            set
            {
                if (value > 0)
                {
                    pWall = value;
                }
                else
                {
                    pWall = 0;
                }
            }
        }

        #endregion Wall

        #region Cache

        /* This function caches the last values into the last "slot" so that UI updates
         * can work. */

        public void cache()
        {
            old_pGems = pGems;
            old_pBricks = pBricks;
            old_pDungeon = pDungeon;
            old_pMonsters = pMonsters;
            old_pQuarry = pQuarry;
            old_pTower = pTower;
            old_pWall = pWall;
            old_pMagic = pMagic;
        }

        /*
         * This function returns the values in the cached slot of the state. 
         * 
         * This is used by the game code when cache is first called by the game engine if there
         * is a pending change to values in the state to initialize the cache with the current
         * values as a base.
         */

        public int[] getCache()
        {
            // old_pMagic is 0 on a new state, and Magic's setter never stores less than 1, so zero
            // here means cache() has not yet copied a set value and the current values are
            // returned instead. Both branches use the order bricks, gems, monsters, dungeon,
            // magic, quarry, tower, wall, which differs from the field order.
            if (old_pMagic == 0)
            {
                return new int[] { pBricks, pGems, pMonsters, pDungeon, pMagic, pQuarry, pTower, pWall };
            }
            else
            {
                return new int[] { old_pBricks, old_pGems, old_pMonsters, old_pDungeon, old_pMagic, old_pQuarry, old_pTower, old_pWall };
            }
        }

        #endregion Cache
    }

    #region Initilization

    /// <summary>
    /// Only the card lists start empty; the states, entities, win conditions and gameState stay
    /// null until a load method or a byte import fills them.
    /// </summary>
    public GameStateManager()
    {
        deck = new List<Card>();
        discardPile = new List<Card>();
        handCards = new List<Card>();

        deck_2 = new List<Card>();
        discardPile_2 = new List<Card>();
        handCards_2 = new List<Card>();
    }

    #endregion Initilization

    /// <summary>
    /// Reading rebuilds the payload from the current player entities every time; assigning replaces
    /// both entities and every cached list.
    /// </summary>
    public byte[] bytesNew
    {
        get
        {
            return ConvertCurrentStateToBytes();
        }
        set
        {
            CreateStateFromBytes(value);
        }
    }

    private byte[] ConvertCurrentStateToBytes()
    {
        // Only gems, magic, tower and wall are carried. The zeros pass through the clamping
        // setters, so monsters and bricks arrive as 0 while dungeon and quarry arrive as 1.
        // Example: gems 12, magic 0, tower 30, wall 8 serialize as Gems 12, Magic 1, Dungeon 1,
        // Quarry 1, Tower 30, Wall 8.
        playerState_1 = new state(0, 0, playerEntity1.gems, playerEntity1.magic, 0, 0, 0, playerEntity1.tower, playerEntity1.wall);
        playerState_2 = new state(0, 0, playerEntity2.gems, playerEntity2.magic, 0, 0, 0, playerEntity2.tower, playerEntity2.wall);

        // Both entities need startOfTurnState set, as every load method and CreateStateFromBytes
        // ensure.
        playerState_1_preTurn = new state(0, 0, playerEntity1.startOfTurnState.gems, playerEntity1.startOfTurnState.magic, 0, 0, 0, playerEntity1.startOfTurnState.tower, playerEntity1.startOfTurnState.wall);
        playerState_2_preTurn = new state(0, 0, playerEntity2.startOfTurnState.gems, playerEntity2.startOfTurnState.magic, 0, 0, 0, playerEntity2.startOfTurnState.tower, playerEntity2.startOfTurnState.wall);

        //Create Entire GameState

        gameState = new SerizableGameState();
        gameState.playerState_1 = playerState_1;
        gameState.playerState_2 = playerState_2;

        gameState.playerState_1_preTurn = playerState_1_preTurn;
        gameState.playerState_2_preTurn = playerState_2_preTurn;

        // ToArray gives new arrays, but the Card objects inside are the same ones the decks hold.
        gameState.lastPlayedCard = playerEntity1.playerDeck.lastPlayed.ToArray();
        gameState.lastPlayedCard_1 = playerEntity2.playerDeck.lastPlayed.ToArray();

        gameState.lastPlayedCardDiscarded = playerEntity1.playerDeck.lastPlayedWasDiscard.ToArray();
        gameState.lastPlayedCardDiscarded_1 = playerEntity2.playerDeck.lastPlayedWasDiscard.ToArray();

        // Draw and discard piles are saved as names and rebuilt by
        // CardUtil.CreateCardListFromNames on load, whereas hand cards are written whole.
        gameState.deck_1 = CardUtil.GetCardNamesInList(playerEntity1.playerDeck.cardsInDeck);
        gameState.deck_2 = CardUtil.GetCardNamesInList(playerEntity2.playerDeck.cardsInDeck);

        gameState.discard_1 = CardUtil.GetCardNamesInList(playerEntity1.playerDeck.cardsInDiscard);
        gameState.discard_2 = CardUtil.GetCardNamesInList(playerEntity2.playerDeck.cardsInDiscard);

        gameState.handCards_1 = playerEntity1.playerDeck.cardsInHand.ToArray();
        gameState.handCards_2 = playerEntity2.playerDeck.cardsInHand.ToArray();

        gameState.winCond = winCond;

        gameState.round = round;

        // The XML text becomes raw char bytes, two per character, with no header or length prefix.
        return GetBytes(Serialize(gameState));
    }

    /* This function consumes a set of bytes to generate the current serializable
     * game state */

    private void CreateStateFromBytes(byte[] data)
    {
        // Expects the layout GetBytes produces.
        string input = GetString(data);

        // This instance only tells Deserialize which type to read; the deserialized result
        // replaces it.
        gameState = new SerizableGameState();

        gameState = (SerizableGameState)Deserialize(input, gameState);

        //Create states for both users

        playerState_1 = gameState.playerState_1;

        playerState_2 = gameState.playerState_2;

        //Create PreTurn States for both users

        playerState_1_preTurn = gameState.playerState_1_preTurn;

        playerState_2_preTurn = gameState.playerState_2_preTurn;

        //Last Played Cards on Each Board

        lastPlayed = new List<Card>(gameState.lastPlayedCard);

        lastPlayed_1 = new List<Card>(gameState.lastPlayedCard_1);

        // Only the first flag array is checked. When it is absent, both flag lists start empty and
        // the Decks receive empty lists.
        if (gameState.lastPlayedCardDiscarded != null)
        {
            lastPlayedDiscarded = new List<bool>(gameState.lastPlayedCardDiscarded);

            lastPlayedDiscarded_1 = new List<bool>(gameState.lastPlayedCardDiscarded_1);
        }
        else
        {
            lastPlayedDiscarded = new List<bool>();

            lastPlayedDiscarded_1 = new List<bool>();
        }

        deck = CardUtil.CreateCardListFromNames(gameState.deck_1);

        deck_2 = CardUtil.CreateCardListFromNames(gameState.deck_2);

        discardPile = CardUtil.CreateCardListFromNames(gameState.discard_1);

        discardPile_2 = CardUtil.CreateCardListFromNames(gameState.discard_2);

        handCards = new List<Card>(gameState.handCards_1);

        handCards_2 = new List<Card>(gameState.handCards_2);

        winCond = gameState.winCond;

        round = gameState.round;

        Debug.Log("Creating state from bytes, size of deck: " + deck.Count + ", size of discard pile: " + discardPile.Count);

        Debug.Log("Creating state from bytes, size of deck2: " + deck_2.Count + ", size of discard pile2: " + discardPile_2.Count);

        // The first player's Deck is always rebuilt from the data.
        Deck deckInstance1 = new Deck(deck, discardPile, handCards, lastPlayed, lastPlayedDiscarded);

        /* This is run if there are no cards, meaning deck2 is empty, meaning this is a 
         * local pass-n-play match. */

        Deck deckInstance2 = null;

        // When the second draw pile has no names, the incoming second-player hand, discard and
        // last-played data are left unused, and a fresh default deck with a full hand is used
        // instead.
        if (deck_2.Count == 0)
        {
            Debug.Log("Deck2 EMPTY: Loading default deck.");

            deckInstance2 = new Deck("default", true);

            deckInstance2.DrawMaxCardsIntoHand();
        }
        else //Load deck from data
        {
            Debug.Log("Deck2 FOUND: Loading deck from data, last played count: " + lastPlayed_1.Count);

            deckInstance2 = new Deck(deck_2, discardPile_2, handCards_2, lastPlayed_1, lastPlayedDiscarded_1);
        }

        //Create Player Entities
        playerEntity1 = TranscribeStateToEntity(playerState_1, deckInstance1);

        playerEntity2 = TranscribeStateToEntity(playerState_2, deckInstance2);

        // Each start-of-turn entity shares its live entity's Deck instance, so the two differ only
        // in resources.
        playerEntity1.startOfTurnState = TranscribeStateToEntity(playerState_1_preTurn, deckInstance1);

        playerEntity2.startOfTurnState = TranscribeStateToEntity(playerState_2_preTurn, deckInstance2);
    }

    /// <summary>
    /// Copies tower, wall, magic and gems through the state getters and keeps the state object
    /// itself as rawState. Later changes to that state show through rawState but not through the
    /// copied ints.
    /// </summary>
    private PlayerEntity TranscribeStateToEntity(state aState, Deck aDeck)
    {
        PlayerEntity entity = new PlayerEntity();

        entity.playerDeck = aDeck;

        /* User Data */

        entity.tower = aState.Tower;

        entity.wall = aState.Wall;

        entity.magic = aState.Magic;

        entity.gems = aState.Gems;

        /* End User Data */

        entity.rawState = aState;

        return entity;
    }

    #region Last Played

    /// <summary>
    /// Player 0 selects the first player and any other number selects the second. The result is a
    /// new array, so changing it leaves the cached list as it is.
    /// </summary>
    public Card[] getLast(int player)
    {
        if (player == 0)
        {
            //first player

            return lastPlayed.ToArray();
        }

        //second player
        return lastPlayed_1.ToArray();
    }

    /// <summary>
    /// Uses the same player numbering as getLast and also returns a new array.
    /// </summary>
    public bool[] getLastDiscarded(int player)
    {
        if (player == 0)
        {
            //first player

            return lastPlayedDiscarded.ToArray();
        }

        //second player
        return lastPlayedDiscarded_1.ToArray();
    }

    #endregion Last Played

    public List<Card> DeserializeCardList(string State)
    {
        return null;
    }

    #region Serialization

    #region Serialization Utility Functions

    /// <summary>
    /// Copies each char's two bytes in memory order; for example, a 5-char string gives 10 bytes.
    /// </summary>
    public byte[] GetBytes(string str)
    {
        byte[] bytes = new byte[str.Length * sizeof(char)];

        System.Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);

        return bytes;
    }

    /// <summary>
    /// Sizes the char array at half the byte count; the input should have an even length, as
    /// GetBytes output does.
    /// </summary>
    public string GetString(byte[] bytes)
    {
        char[] chars = new char[bytes.Length / sizeof(char)];

        System.Buffer.BlockCopy(bytes, 0, chars, 0, bytes.Length);

        return new string(chars);
    }

    /// <summary>
    /// Uses the runtime type of obj, so the XML root element is named after that type.
    /// </summary>
    public string Serialize(object obj)
    {
        XmlSerializer xmlizer = new XmlSerializer(obj.GetType());

        using (StringWriter writer = new StringWriter())
        {
            xmlizer.Serialize(writer, obj);

            return writer.ToString();
        }
    }

    /// <summary>
    /// Only the type of the second argument matters. With XmlResolver set to null, the reader
    /// resolves no external resources while parsing.
    /// </summary>
    public object Deserialize(string data, object type)
    {
        XmlSerializer xmlizer = new XmlSerializer(type.GetType());

        using (StringReader reader = new StringReader(data))
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.XmlResolver = null;

            using (XmlReader xmlReader = XmlReader.Create(reader, settings))
            {
                return xmlizer.Deserialize(xmlReader);
            }
        }
    }

    #endregion Serialization Utility Functions

    #endregion Serialization

    #region Card Info

    public string getCardLabels(Card card, int player)
    {
        string l = string.Empty;

        // Only the first monster effect's label is returned; a card with no effects gives an empty
        // string.
        int count = card.monsterEffects.Count;

        if (count > 0)
        {
            l = card.monsterEffects[0].specialLabel;
        }

        return l;
    }

    /// <summary>
    /// Drops the last four characters of texID, which must therefore be at least four long, and
    /// loads the rest from Resources; for example, img.png loads img. A resource that is not found
    /// gives null, and that null is still added to the list.
    /// </summary>
    public Texture2D getMonsterTexture(Card card)
    {
        //create copy of ID
        string texID = card.texID;

        //trim off ".png"
        texID = texID.Substring(0, texID.Length - 4);

        //load the texture
        Object tex = Resources.Load(texID);

        //need to hold onto texture, otherwise it will be released
        if (usedCardTextures == null)
        {
            usedCardTextures = new List<Object>();
        }

        usedCardTextures.Add(tex);

        return (Texture2D)tex;
    }

    /// <summary>
    /// Maps rarity to a background index from 0 to 3, in the order Common, Uncommon, Rare, Epic;
    /// any other rarity returns -1.
    /// </summary>
    public int getCardBackground(Card card)
    {
        switch (card.cardRarity)
        {
            case (CardRarity.Common):
                {
                    return 0;
                }
            case (CardRarity.Uncommon):
                {
                    return 1;
                }
            case (CardRarity.Rare):
                {
                    return 2;
                }
            case (CardRarity.Epic):
                {
                    return 3;
                }
        }
        return -1;
    }

    #endregion Card Info

    #region Loading Defaults

    /* This code runs when the deck is first created for the fresh match */

    public void loadDefaults()
    {
        // Must come before LoadInitialGameStateIntoPlayerEntities, which reads the states this
        // creates.
        LoadStartAndWinConditions();    //Load entire scenario

        LoadInitialGameStateIntoPlayerEntities();

        //Creates decks for both users, is this even a good idea? Pointers are copied directlyto lists.

        playerEntity1.playerDeck = new Deck("default", true); //Just load a default deck for now.

        // The second player starts with Blank_Deck.
        playerEntity2.playerDeck = new Deck("Blank_Deck", true);

        // These fields become the same list objects the Decks hold, so edits made through either
        // side show up in both.
        deck = playerEntity1.playerDeck.cardsInDeck;

        deck_2 = playerEntity2.playerDeck.cardsInDeck;

        handCards = playerEntity1.playerDeck.cardsInHand;

        handCards_2 = playerEntity2.playerDeck.cardsInHand;

        //SAVING: Save new states so they can be reverted to if need be

        playerEntity1.startOfTurnState = playerEntity1.Copy();

        playerEntity2.startOfTurnState = playerEntity2.Copy();
    }

    //This is for single player mode when using an AI.
    public void LoadAiDefaults(string humanDeckName, string aiDeckName)
    {
        LoadStartAndWinConditions();

        LoadInitialGameStateIntoPlayerEntities();

        // Unlike loadDefaults, this leaves the deck and hand fields of this class untouched; only
        // the entities' decks hold the new lists.
        playerEntity1.playerDeck = new Deck(humanDeckName, true);

        playerEntity2.playerDeck = new Deck(aiDeckName, true);

        playerEntity1.startOfTurnState = playerEntity1.Copy();

        playerEntity2.startOfTurnState = playerEntity2.Copy();
    }

    //This is for single player mode when using an AI.
    public void LoadArenaDefaults(string humanDeckName, RawDeck opponentDeck)
    {
        LoadStartAndWinConditions();

        LoadInitialGameStateIntoPlayerEntities();

        playerEntity1.playerDeck = new Deck(humanDeckName, true);

        // The opponent's Deck is built from a RawDeck instead of a deck name.
        playerEntity2.playerDeck = new Deck(opponentDeck);

        playerEntity1.startOfTurnState = playerEntity1.Copy();

        playerEntity2.startOfTurnState = playerEntity2.Copy();
    }

    //I broke this out in case I ever need to only initilize the win conditions and not the rest of the game
    public void LoadStartAndWinConditions()
    {
        //Load from Game Scenario

        List<int> scenario = GameScenarioManager.GetValuesForScenario("default");

        // playerState_2 takes the player1_start values, and playerState_1 takes the player2_start
        // values.
        playerState_2 = new state(scenario[0], scenario[1], GameScenarioManager.instance.player1_startGems, GameScenarioManager.instance.player1_startMagic, scenario[4], scenario[5], scenario[6], scenario[7], scenario[8]);

        playerState_1 = new state(scenario[9], scenario[10], GameScenarioManager.instance.player2_startGems, GameScenarioManager.instance.player2_startMagic, scenario[13], scenario[14], scenario[15], scenario[16], scenario[17]);

        // Positions 18, 19 and 20 become the tower, wall and resource-cap targets.
        winCond = new winConditions(scenario[18], scenario[19], scenario[20]);

        // Round restarts at 0 for every new match.
        round = 0;
    }

    /// <summary>
    /// Creates fresh entities and copies the four values used in play; rawState points at the same
    /// objects held in playerState_1 and playerState_2.
    /// </summary>
    private void LoadInitialGameStateIntoPlayerEntities()
    {
        playerEntity1 = new PlayerEntity();

        playerEntity1.tower = playerState_1.Tower;

        playerEntity1.wall = playerState_1.Wall;

        playerEntity1.magic = playerState_1.Magic;

        playerEntity1.gems = playerState_1.Gems;

        playerEntity1.rawState = playerState_1;

        playerEntity2 = new PlayerEntity();

        playerEntity2.tower = playerState_2.Tower;

        playerEntity2.wall = playerState_2.Wall;

        playerEntity2.magic = playerState_2.Magic;

        playerEntity2.gems = playerState_2.Gems;

        playerEntity2.rawState = playerState_2;
    }

    #endregion Loading Defaults
}
