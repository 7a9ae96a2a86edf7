/*
 * Currencies and packs the player holds. InventoryManager saves each count under "CASTLEWARS_CurrencyVal_" plus the value's name, so the names are part of the save format.
 */
public enum CurrencyType
{
	Coins,
	Gems,
	EnchantDust,
	RealMoney,
	BasicPack,
	RarePack
}
