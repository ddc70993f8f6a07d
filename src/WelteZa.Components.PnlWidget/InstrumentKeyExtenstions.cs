/*
 * Matches a balance to an instrument when both are non-null and share the connection and market
 * keys. The asset itself is not compared, so callers check it themselves.
 */
using WelteZa.Connectors.Common;
using System;

namespace WelteZa.Components.PnlWidget
{
	internal static class InstrumentKeyExtenstions
	{
		public static bool IsInstrumentBalance(this IInstrumentKey instrumentKey, IUserBalance userBalance)
		{
			return instrumentKey != null && 
			  userBalance != null &&
			  instrumentKey.ConnectionKey.Equals(userBalance.Key.ConnectionKey) &&
			  instrumentKey.MarketKey.Equals(userBalance.Key.MarketKey);
		}
	}
}
