// Stand-in for the Tapjoy SDK (TapjoyUnity.Tapjoy, TapjoyRuntimeCallbacks): no offers are completed, so the virtual-currency balance stays at zero.
using System;
using UnityEngine;

namespace TapjoyUnity
{
	public abstract class TapjoyRuntimeCallbacks
	{
		public virtual string GetFyberUserId()
		{
			return null;
		}
	}

	public static class Tapjoy
	{
		const string CurrencyName = "Currency";
		static int balance;
		static bool connected;

		public static event Action<string, int> OnGetCurrencyBalanceResponse;
		public static event Action<string> OnGetCurrencyBalanceResponseFailure;

		public static void Connect()
		{
			connected = true;
			Debug.Log("Tapjoy: connected");
		}

		public static void GetCurrencyBalance()
		{
			SdkDispatch.Later(() =>
			{
				if (!connected)
				{
					if (OnGetCurrencyBalanceResponseFailure != null)
					{
						OnGetCurrencyBalanceResponseFailure("Tapjoy is not connected");
					}
				}
				else if (OnGetCurrencyBalanceResponse != null)
				{
					OnGetCurrencyBalanceResponse(CurrencyName, balance);
				}
			});
		}

		public static void SpendCurrency(int amount)
		{
			// A spend above the balance is dropped silently; the balance starts at zero and no
			// offer ever raises it.
			if (amount <= balance)
			{
				balance -= amount;
			}
			Debug.Log("Tapjoy: spend " + amount + ", balance " + balance);
		}
	}
}
