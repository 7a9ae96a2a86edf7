/*
 * Loads a JSON price table and publishes it through static members. Parse rebuilds the product
 * dictionary and the list of sections on sale, overwrites the resurrect settings on the instance,
 * and refills the per-mode gameplay tuning that GameModeItem reads. The FetchService base is given
 * a key name, remote and cache file names and a resources path through the overrides. Each product
 * entry becomes a CloudProduct in ParseAndAddProduct, using the ParseJson helpers, each of which
 * returns its default when a key is absent. Only the first instance survives Awake and it is kept
 * across scene loads.
 */
using System;
using System.Collections.Generic;

public class FetchPrices : FetchService {

    /// <summary>
    /// Set by the first Awake; GetInstance returns null until then.
    /// </summary>
    private static FetchPrices myInstance;
    public static FetchPrices GetInstance {
        get {
            return myInstance;
        }
    }

    /// <summary>
    /// Starting values only: a Parse that finds a Resurrects section replaces all four. A sub-key
    /// missing there yields the helper default, 1 for maxCost or -1 for the floats, not these
    /// numbers.
    /// </summary>
    public int resurrectMaxCost = 500;
    public float resurrectInitDist = 250f;
    public float resurrectInGameCost = 10f;
    public float resurrectMultiplier = 0.5f;
	
	/// <summary>
	/// Plain holder for one game mode's tuning as read from the GameModes section; the constructor
	/// takes its arguments in the same order as the fields.
	/// </summary>
	public class GameModeDetails
	{
		public int startDistance;
		public float multiplier;
		public float startSpeed;
		public float speedIncrease;
		public float speedMax;
		public float stumbleReduction;
		public float stumbleRecovery;
		public int yardMin;
		public int yardMax;
		public int roofMin;
		public int roofMax;
		public int carMin;
		public int carMax;
		public int trenchMin;
		public int trenchMax;
		
		public GameModeDetails (
			int 	distanceArg, 
			float 	multiplierArg, 
			float 	startSpeedArg, 
			float 	speedIncreaseArg, 
			float 	speedMaxArg, 
			float 	stumbleReductionArg, 
			float 	stumbleRecoveryArg,
			int		yardMinArg,
			int		yardMaxArg,
			int		roofMinArg,
			int		roofMaxArg,
			int		carMinArg,
			int		carMaxArg,
			int		trenchMinArg,
			int		trenchMaxArg
		)
		{
			startDistance 		= distanceArg;
			multiplier 			= multiplierArg;
			startSpeed 			= startSpeedArg;
			speedIncrease 		= speedIncreaseArg;
			speedMax 			= speedMaxArg;
			stumbleReduction	= stumbleReductionArg;
			stumbleRecovery		= stumbleRecoveryArg;
			yardMin 			= yardMinArg;
			yardMax 			= yardMaxArg;
			roofMin 			= roofMinArg;
			roofMax 			= roofMaxArg;
			carMin 				= carMinArg;
			carMax 				= carMaxArg;
			trenchMin 			= trenchMinArg;
			trenchMax 			= trenchMaxArg;
		}
	}
	
	/// <summary>
	/// Keyed by mode, and cleared and refilled only when a parsed file has a GameModes section, so
	/// a file without one keeps the previous entries. GameModeItem prefers these values over its
	/// own fields.
	/// </summary>
	public static Dictionary<GameModeItem.GameMode, GameModeDetails> gameModeDetails = new Dictionary<GameModeItem.GameMode, GameModeDetails>();
	
    /// <summary>
    /// One parsed product. Leveled products fill the level arrays and defaultAmount, while others
    /// fill the single price, currency, descriptions and totalAmount; which set is filled depends
    /// on whether regPriceArray is present.
    /// </summary>
    public class CloudProduct {
        public string productName;
        public string priceString;
        public int regPrice;
        public InventoryManager.ComsumableType currency;
        public int salePrice;
        public int totalAmount = 1;
        public bool isSaleActive = false;
        public bool isFeatured;
        public float[] levelAmounts;
        public float defaultAmount;
        public int[] levelPrices;
        public InventoryManager.ComsumableType[] levelCurrencies;
        public int[] levelSalePrices;
		public string[] levelDescriptions;
		public string maxDescription;
        public string lockedDescription;
		public string description;
		
        public string saleDesc;
        public bool saleActive;
        public string appleProdId;
        public string googleProdId;
        public bool isVisible = true;
		public int gems;
		public int bucks;
		public string[] awardKey;
		public int[] awardCount;
    }

    /// <summary>
    /// Replaced with fresh empty collections at the start of every Parse, so readers see only the
    /// latest file. Before the first Parse they are null, which SectionHasSale checks for.
    /// </summary>
    private static Dictionary<string, CloudProduct> prodNameToPrice;
    private static bool anySales = false;
    private static List<string> sectionsWithSales;


    public static Dictionary<string, CloudProduct> GetProdNameToPrice {
        get {
            return prodNameToPrice;
        }
    }
    public static bool AnySales {
        get {
            return anySales;
        }
    }
    /// <summary>
    /// Returns false before any Parse has run; afterwards it is true only for keys whose SaleIcons
    /// value was 1.
    /// </summary>
    public static bool SectionHasSale(string name) {
        if (sectionsWithSales == null) {
            return false;
        }
        return sectionsWithSales.Contains(name);
    }

    /// <summary>
    /// These overrides supply the identifiers the FetchService base works with: a key string, the
    /// remote and cached file name, and a Resources path.
    /// </summary>
    protected override string BaseKeyString() {
        return "FetchPrices";
    }
    protected override string RemoteFile() {
        return "prices.txt";
    }
    protected override string LocalCacheFile() {
        return "prices.txt";
    }
    protected override string ResourcesPath() {
        return "JSON/prices";
    }
    /// <summary>
    /// A second instance destroys its GameObject and returns before base.Awake, so only the first
    /// one registers itself and runs the base setup.
    /// </summary>
    protected override void Awake () {
        if (myInstance != null) {
            Destroy (gameObject);
            return;
        }
        myInstance = this;
        DontDestroyOnLoad (gameObject);
        base.Awake ();
    }

	/// <summary>
	/// Returns the text after the marker *name*= up to the next newline, or the trimmed rest of the
	/// string when no newline follows. For contents "*gems*=5" followed by a newline and name
	/// "gems" it returns "5". Only the no-newline case is trimmed, and null means the marker was
	/// not found.
	/// </summary>
	private string getProperty(string contents, string name)
	{
		string sep = "*" + name + "*=";
		int start = contents.IndexOf( sep );
		if(start >= 0)
		{
			int value = start + sep.Length;
			int end = contents.IndexOf("\n", value);
			if(end < 0)
				return contents.Substring(value).Trim();
			else	
				return contents.Substring(value, end - value);
		}
		return null;
	}

    /// <summary>
    /// The whole parse runs in one try block. An exception logs an error and stops, leaving
    /// whatever was already added, for example the soft products parsed before a malformed hard
    /// product.
    /// </summary>
    protected override void Parse (string contents) {
        try {
            string finalString = contents;

            // Reset before deserializing, so a file that fails to parse leaves empty tables and no
            // sales rather than the previous ones.
            prodNameToPrice = new Dictionary<string, CloudProduct>();
            sectionsWithSales = new List<string>();
            anySales = false;
            Dictionary<string, System.Object> dict = MiniJSON.Json.Deserialize(finalString) as Dictionary<string, System.Object>;

            if (dict == null) {
                UtilScript.LogError("Possible error parsing cloud prices file");
                return;
            }

            // A section is marked on sale only when its value converts to the integer 1, and any
            // one such section also sets anySales.
            if (dict.ContainsKey("SaleIcons")) {
                Dictionary<string, System.Object> saleIconDict = dict["SaleIcons"] as Dictionary<string, System.Object>;
                foreach (string key in saleIconDict.Keys) {
                    if (Convert.ToInt32(saleIconDict[key]) == 1) {
                        sectionsWithSales.Add(key);
                        anySales = true;
                    }
                }
            }

            // Product keys share one dictionary across these three sections, so a key repeated in
            // two of them makes Add throw and ends the parse in the catch below.
            if (dict.ContainsKey("SoftProducts")) {
                ParseAndAddProduct("SoftProducts", dict);
            }

            if (dict.ContainsKey("HardProducts")) {
                ParseAndAddProduct("HardProducts", dict);
            }

            if (dict.ContainsKey("Bundles")) {
                ParseAndAddProduct("Bundles", dict);
            }

            if (dict.ContainsKey("Resurrects")) {
                Dictionary<string, System.Object> resurrectDict = dict["Resurrects"] as Dictionary<string, System.Object>;
                resurrectMaxCost = ParseJsonInt(resurrectDict, "maxCost");
                resurrectMultiplier = ParseJsonFloat(resurrectDict, "multiplier");
                resurrectInitDist = ParseJsonFloat(resurrectDict, "initialDistance");
                resurrectInGameCost = ParseJsonFloat(resurrectDict, "inGameCost");
            }
			if (dict.ContainsKey("GameModes")) 
			{
				// Clearing first lets ParseGameMode use Add without duplicate-key errors. A mode
				// missing from the section is absent afterwards, and GameModeItem then falls back
				// to its own fields.
				gameModeDetails.Clear ();
				Dictionary<string, System.Object> gameModesDict = dict["GameModes"] as Dictionary<string, System.Object>;
				ParseGameMode(gameModesDict, GameModeItem.GameMode.Experienced);
				ParseGameMode(gameModesDict, GameModeItem.GameMode.Normal);
				ParseGameMode(gameModesDict, GameModeItem.GameMode.Hard);
				ParseGameMode(gameModesDict, GameModeItem.GameMode.Insane);
			}

            
        } catch {
            UtilScript.LogError("Error occured while parsing price file");
        }
    }
	
	/// <summary>
	/// Looks up the mode by its enum name, for example "Hard", and stores a GameModeDetails built
	/// from that object. Missing keys take the helper defaults, 1 for integers and -1 for floats.
	/// </summary>
	private void ParseGameMode (Dictionary<string, System.Object> gameModesDict, GameModeItem.GameMode mode)
	{
		if (gameModesDict.ContainsKey(mode.ToString())) {
			Dictionary<string, System.Object> gameModeSetDict = gameModesDict[mode.ToString()] as Dictionary<string, System.Object>;
			GameModeDetails gameMode = 
			new GameModeDetails(
				ParseJsonInt(gameModeSetDict, "startDistance"),
				ParseJsonFloat(gameModeSetDict, "multiplier"),
				ParseJsonFloat(gameModeSetDict, "startSpeed"),
				ParseJsonFloat(gameModeSetDict, "speedIncrease"),
				ParseJsonFloat(gameModeSetDict, "speedMax"),
				ParseJsonFloat(gameModeSetDict, "stumbleReduction"),
				ParseJsonFloat(gameModeSetDict, "stumbleRecovery"),
				ParseJsonInt(gameModeSetDict, "yardMin"),
				ParseJsonInt(gameModeSetDict, "yardMax"),
				ParseJsonInt(gameModeSetDict, "roofMin"),
				ParseJsonInt(gameModeSetDict, "roofMax"),
				ParseJsonInt(gameModeSetDict, "carMin"),
				ParseJsonInt(gameModeSetDict, "carMax"),
				ParseJsonInt(gameModeSetDict, "trenchMin"),
				ParseJsonInt(gameModeSetDict, "trenchMax")
			);
			gameModeDetails.Add(mode, gameMode);
		}
    }

    /// <summary>
    /// Builds a CloudProduct for every entry under the given section and stores it under the
    /// entry's key, not its name field.
    /// </summary>
    private void ParseAndAddProduct (string prodTypeKey, Dictionary<string, System.Object> dict) {
        Dictionary<string, System.Object> prodsDict = dict[prodTypeKey] as Dictionary<string, System.Object>;
        foreach (string prodKey in prodsDict.Keys) {
            Dictionary<string, System.Object> prodDict = prodsDict[prodKey] as Dictionary<string, System.Object>;
            CloudProduct prod = new CloudProduct();
            // The presence of regPriceArray selects the leveled layout; its other arrays may each
            // be null if their keys are missing.
            if (prodDict.ContainsKey("regPriceArray")) {
                prod.levelAmounts = ParseJsonFloatArray(prodDict, "amountArray");
                prod.defaultAmount = ParseJsonFloat(prodDict, "defaultAmount");
                prod.levelPrices = ParseJsonIntArray(prodDict, "regPriceArray");
                prod.levelCurrencies = ParseJsonCurrencyArray(prodDict, "currencyArray");
                prod.levelSalePrices = ParseJsonIntArray(prodDict, "salePriceArray");
                prod.maxDescription = ParseJsonString(prodDict, "maxdescription");
                prod.levelDescriptions = ParseJsonStringArray(prodDict, "descriptionArray");
            }
            else {
                prod.regPrice = ParseJsonInt(prodDict, "regPrice");
                prod.currency = ParseJsonCurrency(prodDict, "currency");
                prod.salePrice = ParseJsonInt(prodDict, "salePrice");
                prod.lockedDescription = ParseJsonString(prodDict, "lockedDescription");
                prod.description = ParseJsonString(prodDict, "description");
                // Defaults to 1 through ParseJsonInt when totalAmount is absent.
                prod.totalAmount = ParseJsonInt(prodDict, "totalAmount");
            }
            prod.productName = ParseJsonString(prodDict, "name");
            prod.isSaleActive = ParseJsonBool(prodDict, "saleActive");
            // A single product on sale also turns on anySales, even when no SaleIcons section
            // marks a sale.
            if (prod.isSaleActive) {
                anySales = true;
            }
            prod.isFeatured = ParseJsonBool(prodDict, "isFeatured");
            prod.priceString = ParseJsonString(prodDict, "priceText");
            prod.saleDesc = ParseJsonString(prodDict, "saleDesc");
            prod.appleProdId = ParseJsonString(prodDict, "appleProdId");
            prod.googleProdId = ParseJsonString(prodDict, "googleProdId");
            // Unlike the other flags, visibility defaults to true when isVisible is missing.
            prod.isVisible = ParseJsonBool(prodDict, "isVisible", true);

            // Award data is read only when productsArray exists; Gems and Bucks then default to 1
            // if missing.
            if (prodDict.ContainsKey("productsArray")) {
				prod.gems = ParseJsonInt (prodDict, "Gems");
				prod.bucks = ParseJsonInt (prodDict, "Bucks");
				prod.awardCount = ParseJsonIntArray (prodDict, "productsCount");
				prod.awardKey = ParseJsonStringArray (prodDict, "productsArray");
            }
            prodNameToPrice.Add(prodKey, prod);
        }
    }
		
	/// <summary>
	/// A missing key and any value other than a case-insensitive "bucks" both return dflt, which is
	/// Coins unless the caller passes another.
	/// </summary>
	private InventoryManager.ComsumableType ParseJsonCurrency(Dictionary<string, System.Object> dict, string key, InventoryManager.ComsumableType dflt = InventoryManager.ComsumableType.Coins) {
		if (dict.ContainsKey (key)) {
			string valueStr = Convert.ToString(dict[key]);
			if (valueStr.ToLower() == "bucks") {
				return InventoryManager.ComsumableType.Bucks;
			}
		}
        return dflt;
    }
	
    /// <summary>
    /// Maps each string entry to Bucks or Coins. Non-string entries are skipped, so the result can
    /// be shorter than the list. Returns dflt when the key is missing or its value is not a
    /// List&lt;object&gt;.
    /// </summary>
    private InventoryManager.ComsumableType [] ParseJsonCurrencyArray(Dictionary<string, System.Object> dict, string key, InventoryManager.ComsumableType [] dflt = null) {
        if (dict.ContainsKey(key)) {
            List<InventoryManager.ComsumableType> final = new List<InventoryManager.ComsumableType> ();
            List<object> currencyStrList = dict[key] as List<object>;
            if (currencyStrList == null) {
                return dflt;
            }
            for (int i = 0; i < currencyStrList.Count; i++) {
                string currencyStr = currencyStrList [i] as string;
                if (currencyStr != null) {
                    if (currencyStr.ToLower () == "bucks") {
                        final.Add (InventoryManager.ComsumableType.Bucks);
                    } else {
                        final.Add (InventoryManager.ComsumableType.Coins);
                    }
                }
            }
            return final.ToArray ();
        }
        return dflt;
    }

    /// <summary>
    /// Defaults to 1, not 0. Convert.ToInt32 rounds a double to the nearest integer with ties to
    /// even, so 2.5 becomes 2, and it throws on a non-numeric string, which Parse catches.
    /// </summary>
    private int ParseJsonInt (Dictionary<string, System.Object> dict, string key, int dflt = 1) {
        if (dict.ContainsKey (key)) {
            return Convert.ToInt32 (dict [key]);
        }
        return dflt;
    }
    /// <summary>
    /// Converts through decimal and defaults to -1 when the key is missing.
    /// </summary>
    private float ParseJsonFloat(Dictionary<string, System.Object> dict, string key, float dflt = -1) {
        if (dict.ContainsKey(key)) {
            return (float)System.Convert.ToDecimal(dict[key]);
        }
        return dflt;
    }
    /// <summary>
    /// True only when the value converts to the integer 1, which includes a JSON true; 0 or 2 give
    /// false.
    /// </summary>
    private bool ParseJsonBool(Dictionary<string, System.Object> dict, string key, bool dflt = false) {
        if (dict.ContainsKey(key)) {
            return Convert.ToInt32(dict[key]) == 1;
        }
        return dflt;
    }
    /// <summary>
    /// Returns the value's string form, or dflt, null by default, when the key is absent.
    /// </summary>
    private string ParseJsonString(Dictionary<string, System.Object> dict, string key, string dflt = null) {
        if (dict.ContainsKey(key)) {
            return Convert.ToString(dict[key]);
        }
        return dflt;
    }
	
	/// <summary>
	/// Keeps only string entries; returns dflt when the key is missing or its value is not a list.
	/// </summary>
	private string [] ParseJsonStringArray(Dictionary<string, System.Object> dict, string key, string [] dflt = null) {
		if (dict.ContainsKey(key)) {
			List<string> final = new List<string> ();
			List<object> currencyStrList = dict[key] as List<object>;
            if (currencyStrList == null) {
                return dflt;
            }
			for (int i = 0; i < currencyStrList.Count; i++) {
				string currencyStr = currencyStrList [i] as string;
				if (currencyStr != null) {
					final.Add (currencyStr);
				}
			}
			return final.ToArray ();
		}
		return dflt;
	}
	
    /// <summary>
    /// Entries that NumberConverter returns null for are dropped, which moves later values to lower
    /// indexes.
    /// </summary>
    private float[] ParseJsonFloatArray(Dictionary<string, System.Object> dict, string key, float [] dflt = null) {
        if (dict.ContainsKey(key)) {
            List<float> final = new List<float> ();
            List<object> dictValue = dict[key] as List<object>;
            if (dictValue == null) {
                return dflt;
            }
            for (int i = 0; i < dictValue.Count; i++) {
                object asFloatVal = NumberConverter.Convert (dictValue [i], typeof(float));
                if (asFloatVal != null) {
                    final.Add ((float)asFloatVal);
                }
            }
            return final.ToArray ();
        }
        return dflt;
    }
    /// <summary>
    /// Works like ParseJsonFloatArray but converts each entry to int, as used for the level price
    /// arrays.
    /// </summary>
    private int[] ParseJsonIntArray(Dictionary<string, System.Object> dict, string key, int[] dflt = null) {
        if (dict.ContainsKey(key)) {
            List<int> final = new List<int>();
            List<object> dictValue = dict[key] as List<object>;
            if (dictValue == null) {
                return dflt;
            }
            for (int i = 0; i < dictValue.Count; i++) {
                object asIntVal = NumberConverter.Convert(dictValue[i], typeof(int));
                if (asIntVal != null) {
                    final.Add((int)asIntVal);
                }
            }
            return final.ToArray();
        }
        return dflt;
    }
}
