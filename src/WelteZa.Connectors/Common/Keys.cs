using WelteZa.Connectors.Manager;

namespace WelteZa.Connectors.Common
{
	/// <summary>
	/// Market types of the platform.
	/// </summary>
	public enum ExchangeType
	{
		SpotSmartX,
		FuturesSmartX,
		CoinMSmartX,
		OptionSmartX
	}

	public interface IConnectionKey
	{
		string Id { get; }
	}

	public interface IMarketKey
	{
		string Platform { get; }
		ExchangeType Exchange { get; }
	}

	public interface ISecurityKey
	{
		string Symbol { get; }
	}

	/// <summary>
	/// One instrument of one connection; keys are equal by value.
	/// </summary>
	public interface IInstrumentKey
	{
		IConnectionKey ConnectionKey { get; }
		IMarketKey MarketKey { get; }
		ISecurityKey SecurityKey { get; }
		string Symbol => SecurityKey.Symbol;

		/// <summary>
		/// The instrument's security from its connector; throws when the connection is unknown.
		/// </summary>
		ISecurity GetSecurity() => ConnectorsManager.GetConnector(ConnectionKey)?.GetSecurity(this)
			?? throw new KeyNotFoundException($"No security for {this}");
	}

	public sealed record ConnectionKey(string Id) : IConnectionKey;

	public sealed record MarketKey(string Platform, ExchangeType Exchange) : IMarketKey;

	public sealed record SecurityKey(string Symbol) : ISecurityKey;

	public sealed record InstrumentKey(IConnectionKey ConnectionKey, IMarketKey MarketKey, ISecurityKey SecurityKey) : IInstrumentKey
	{
		public string Symbol => SecurityKey.Symbol;

		public override string ToString() => $"{ConnectionKey.Id}:{MarketKey.Platform}:{MarketKey.Exchange}:{Symbol}";

		/// <summary>
		/// Reads the form written by ToString.
		/// </summary>
		public static InstrumentKey Parse(string text)
		{
			var parts = text.Split(':');
			return new InstrumentKey(new ConnectionKey(parts[0]), new MarketKey(parts[1], Enum.Parse<ExchangeType>(parts[2])), new SecurityKey(parts[3]));
		}
	}

	public sealed record BalanceKey(IConnectionKey ConnectionKey, IMarketKey MarketKey, string Asset);

	public sealed record OrderKey(IInstrumentKey InstrumentKey, long OrderId)
	{
		public IConnectionKey ConnectionKey => InstrumentKey.ConnectionKey;
	}
}
