/*
 * Handed the prize file's contents by FetchPrizes once they are known.
 */
public delegate void PrizeDataDelegate(string contents);
