// Stand-in for the exchange's servers (they can't be reached here): an in-process simulated
// exchange. Prices walk on a seeded timer or are set with SetPrice; books, trades, mark price,
// balances, positions and orders follow from them. Market data and the account's reports reach
// the subscribers as a server's do: after the call that caused them, one at a time and in order;
// the user's copy of an order changes as its reports arrive. The connection's state is the
// client's own and changes at once.
using WelteZa.Common;
using WelteZa.Common.Services;
using WelteZa.Connectors.Common;

namespace Exchange
{
	public class SimulatedExchange : IMarketConnector, IDisposable
	{
		private const int BookDepth = 20;
		private const long Unauthorized = 401;
		private const long BadRequest = 400;

		private readonly object sync = new object();
		private readonly IConnectorSettings settings;
		private readonly Random random;
		private readonly int intervalMs;
		private readonly Dictionary<IInstrumentKey, Market> markets = new Dictionary<IInstrumentKey, Market>();
		private readonly Dictionary<BalanceKey, UserBalance> balances = new Dictionary<BalanceKey, UserBalance>();
		private readonly DisposableAction<IMarketConnector> stateChanged = new DisposableAction<IMarketConnector>();
		private readonly DisposableAction<CommonServiceMessage> messages = new DisposableAction<CommonServiceMessage>();
		private readonly DisposableAction<IUserLeverage> leverages = new DisposableAction<IUserLeverage>();
		private readonly DisposableAction<IUserBalance> balancesChanged = new DisposableAction<IUserBalance>();
		private readonly DisposableAction<IUserPosition> positionsChanged = new DisposableAction<IUserPosition>();
		private Timer? timer;
		private Task reports = Task.CompletedTask;

		public SimulatedExchange(ExchangeConfig config, IConnectorSettings settings, bool runTimer = true)
		{
			this.settings = settings;
			Key = settings.ConnectionKey;
			random = new Random(config.Seed);
			intervalMs = runTimer ? config.IntervalMs : 0;

			foreach(var item in config.Instruments)
			{
				var marketKey = new MarketKey(config.Platform, item.Exchange);
				var key = new InstrumentKey(Key, marketKey, new SecurityKey(item.Symbol));
				var isSpot = item.Exchange == ExchangeType.SpotSmartX;
				var security = new Security
				{
					Key = key,
					Price = new InclusiveRange(item.PriceStep, item.Price * 100, item.PriceStep),
					Quantity = new InclusiveRange(item.MinQuantity, item.MaxQuantity, item.QuantityStep),
					ContractSize = item.ContractSize,
					MinNotional = item.MinNotional,
					MakerCommissionRate = item.Maker,
					TakerCommissionRate = item.Taker,
					BaseActive = item.Base,
					QuoteActive = item.Quote,
					BalanceSource = isSpot ? SecurityBalanceMode.Both : item.Exchange == ExchangeType.CoinMSmartX ? SecurityBalanceMode.BaseActive : SecurityBalanceMode.QuoteActive
				};
				var market = new Market(security, isSpot ? 1 : config.Leverage, this);
				markets[key] = market;
				foreach(var balance in config.Balances)
					balances.TryAdd(new BalanceKey(Key, marketKey, balance.Key), new UserBalance(new BalanceKey(Key, marketKey, balance.Key)) { Free = balance.Value });
				Publish(market, item.Price);
			}
		}

		public IConnectionKey Key { get; }
		public CommonServiceState State { get; private set; } = CommonServiceState.Disconnected;
		public bool IsPrivate { get; private set; }
		public IReadOnlyList<ISecurity> Securities => markets.Values.Select(x => (ISecurity)x.Security).ToList();

		public ISecurity? GetSecurity(IInstrumentKey key) => markets.TryGetValue(key, out var market) ? market.Security : null;
		public IBookTicker GetBookTicker(IInstrumentKey key) => Get(key).Ticker;
		public IUserPosition GetUserPosition(IInstrumentKey key) => Get(key).Position;
		public IUserBalance GetUserBalance(IInstrumentKey key) => Balance(Get(key), SettlementAsset(Get(key).Security));
		public IUserOrders GetUserOrders(IInstrumentKey key) => Get(key).Orders;

		/// <summary>
		/// Connects; empty API keys are refused with 401 and leave only the public data.
		/// </summary>
		public void Connect()
		{
			lock(sync)
			{
				if(State == CommonServiceState.Connected)
					return;
				var hasKeys = !string.IsNullOrEmpty(settings.ApiKey) && !string.IsNullOrEmpty(settings.ApiSecret);
				if(!hasKeys)
					Message(Unauthorized, "Unauthorized: API keys are empty", this);
				IsPrivate = hasKeys;
				SetState(CommonServiceState.Connected);
				if(intervalMs > 0)
					timer = new Timer(_ => Step(), null, intervalMs, intervalMs);
			}
		}

		public void Disconnect()
		{
			lock(sync)
			{
				timer?.Dispose();
				timer = null;
				IsPrivate = false;
				SetState(CommonServiceState.Disconnected);
			}
		}

		public void Dispose() => Disconnect();

		public IDisposable SubscribeState(Action<IMarketConnector> handler) => stateChanged.Attach(handler);

		public IDisposable SubscribeMessages(Action<CommonServiceMessage> handler) => messages.Attach(handler);

		public IDisposable SubscribeOrderBook(IInstrumentKey key, Action<IOrderBook> handler)
		{
			var market = Get(key);
			lock(sync)
				return Subscribe(market.Books.Attach, handler, State == CommonServiceState.Connected ? new[] { market.Book } : Array.Empty<IOrderBook>());
		}

		public IDisposable SubscribeAggTrades(IInstrumentKey key, Action<ITick> handler) => Subscribe(Get(key).Trades.Attach, handler, Array.Empty<ITick>());

		public IDisposable SubscribeMarkPrice(IInstrumentKey key, Action<IMarkPrice> handler)
		{
			var market = Get(key);
			lock(sync)
				return Subscribe(market.Marks.Attach, handler, State == CommonServiceState.Connected ? new IMarkPrice[] { new MarkPrice(key, market.Position.CurrentPrice) } : Array.Empty<IMarkPrice>());
		}

		public IDisposable SubscribeUserLeverage(Action<IUserLeverage> handler) => SubscribePrivate(leverages, handler, markets.Values.Select(x => (IUserLeverage)new UserLeverage(x.Security.Key, x.Position.Leverage, x.Position.Leverage)));

		public IDisposable SubscribeUserBalances(Action<IUserBalance> handler) => SubscribePrivate(balancesChanged, handler, balances.Values);

		public IDisposable SubscribeUserPositions(Action<IUserPosition> handler) => SubscribePrivate(positionsChanged, handler, markets.Values.Select(x => x.Position));

		/// <summary>
		/// Moves every price one seeded random step.
		/// </summary>
		public void Step()
		{
			lock(sync)
			{
				foreach(var market in markets.Values)
				{
					var step = market.Security.Price.Increment;
					var change = Math.Round(market.Price * (decimal)(random.NextDouble() - 0.5) * 0.002m / step) * step;
					SetPrice(market.Security.Key, Math.Max(step, market.Price + change));
				}
			}
		}

		/// <summary>
		/// Sets the last price: a trade at it, the book and mark price around it, and the orders
		/// that it reaches are triggered and filled.
		/// </summary>
		public void SetPrice(IInstrumentKey key, decimal price)
		{
			var market = Get(key);
			lock(sync)
			{
				var side = price > market.Price ? OrderSide.Buy : price < market.Price ? OrderSide.Sell : (random.Next(2) == 0 ? OrderSide.Buy : OrderSide.Sell);
				Publish(market, price);
				if(State != CommonServiceState.Connected)
					return;
				var tick = new Tick(key, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), market.Price, market.Security.Quantity.Increment * random.Next(1, 100), side);
				var book = market.Book;
				var mark = new MarkPrice(key, market.Price);
				Report(() =>
				{
					market.Trades.Invoke(tick);
					market.Books.Invoke(book);
					market.Marks.Invoke(mark);
					market.Ticker.RaiseChanged();
				});
				Match(market);
				if(market.Position.Amount != 0)
					PositionChanged(market);
			}
		}

		public void PlaceOrder(IExchangeOrder request)
		{
			lock(sync)
			{
				if(!markets.TryGetValue(request.Instrument, out var market))
				{
					Refuse(BadRequest, "Unknown instrument", request);
					return;
				}
				if(!IsPrivate || State != CommonServiceState.Connected)
				{
					Refuse(Unauthorized, "Unauthorized", request);
					return;
				}
				var security = market.Security;
				if(request.Quantity < security.Quantity.Minimum || request.Quantity > security.Quantity.Maximum || request.Quantity % security.Quantity.Increment != 0)
				{
					Refuse(BadRequest, "Invalid quantity", request);
					return;
				}
				var isMarket = request.Type is OrderType.Market or OrderType.StopMarket or OrderType.TakeProfit or OrderType.StopLoss;
				var price = isMarket ? (request.Side == OrderSide.Buy ? market.Ticker.BestAskPrice : market.Ticker.BestBidPrice) : request.Price;
				var hasTrigger = request.Type is not (OrderType.Market or OrderType.Limit);
				if(!isMarket && (price <= 0 || price % security.Price.Increment != 0)
					|| hasTrigger && (request.TriggerPrice <= 0 || request.TriggerPrice % security.Price.Increment != 0))
				{
					Refuse(BadRequest, "Invalid price", request);
					return;
				}

				var (asset, amount) = Cost(market, request.Side, request.Quantity, price);
				var balance = Balance(market, asset);
				if(balance.Free < amount)
				{
					Refuse(BadRequest, "Insufficient balance", request);
					return;
				}
				balance.Free -= amount;
				balance.Locked += amount;
				BalanceChanged(balance);

				var order = new SimOrder(new OrderKey(request.Instrument, IdGenerator.GetNext()), request) { Status = OrderStatus.New, LockedAsset = asset, LockedAmount = amount };
				market.Orders.Add(order);
				OrderChanged(market, order);
				if(request.Type == OrderType.Market)
					Fill(market, order, price, false);
				else
					Match(market, order);
			}
		}

		public void CancelOrder(IUserOrder order)
		{
			lock(sync)
			{
				if(!markets.TryGetValue(order.Key.InstrumentKey, out var market) || market.Orders.Find(order.Key) is not SimOrder sim || !sim.IsOrderActive())
					return;
				Unlock(market, sim);
				sim.Status = OrderStatus.Canceled;
				OrderChanged(market, sim);
			}
		}

		public void ClosePosition(IInstrumentKey key)
		{
			var position = Get(key).Position;
			if(position.Amount != 0)
				PlaceOrder(new ExchangeOrder(key, position.Amount > 0 ? OrderSide.Sell : OrderSide.Buy) { Type = OrderType.Market, Quantity = Math.Abs(position.Amount) });
		}

		private Market Get(IInstrumentKey key) => markets.TryGetValue(key, out var market) ? market : throw new KeyNotFoundException($"Unknown instrument {key}");

		private IDisposable SubscribePrivate<T>(DisposableAction<T> action, Action<T> handler, IEnumerable<T> snapshot)
		{
			lock(sync)
				return Subscribe(action.Attach, handler, IsPrivate ? snapshot : Enumerable.Empty<T>());
		}

		/// <summary>
		/// Subscribes as a server does, in turn with the reports: the handler gets the current values
		/// first and then the reports made after this call; nothing once it has unsubscribed.
		/// </summary>
		private IDisposable Subscribe<T>(Func<Action<T>, IDisposable> attach, Action<T> handler, IEnumerable<T> current)
		{
			lock(sync)
			{
				var values = current.ToList();
				var first = new DisposableAction<T>();
				var subscription = first.Attach(handler).ToToken(false);
				Report(() =>
				{
					subscription.Attach(attach(handler));
					values.ForEach(first.Invoke);
				});
				return subscription;
			}
		}

		/// <summary>
		/// Sends what the exchange tells its subscribers as its connection does: after the call that
		/// caused it, one report at a time, in the order they were made.
		/// </summary>
		private void Report(Action report)
		{
			lock(sync)
				reports = reports.ContinueWith(_ => report(), TaskScheduler.Default);
		}

		private void SetState(CommonServiceState state)
		{
			State = state;
			stateChanged.Invoke(this);
			Message(0, state.ToString(), this);
		}

		private void Message(long code, string text, object data) => messages.Invoke(new CommonServiceMessage { Code = code, Message = text, DataObject = data });

		private void Refuse(long code, string text, IExchangeOrder request) => Report(() => Message(code, text, request));

		/// <summary>
		/// The book: best bid at the price, best ask one step above, volumes drawn at random.
		/// </summary>
		private void Publish(Market market, decimal price)
		{
			var step = market.Security.Price.Increment;
			market.Price = price = Math.Max(step, price.RoundToStep(step));
			IOrderBookLevel Level(decimal p) => new OrderBookLevel(p, market.Security.Quantity.Increment * random.Next(1, 500));
			var asks = Enumerable.Range(1, BookDepth).Select(i => Level(price + i * step)).ToList();
			var bids = Enumerable.Range(0, BookDepth).Select(i => price - i * step).Where(p => p > 0).Select(Level).ToList();
			market.Book = new OrderBook(market.Security.Key, step, asks, bids);
			market.Ticker.BestAskPrice = price + step;
			market.Ticker.BestBidPrice = price;
			market.Position.CurrentPrice = price;
		}

		/// <summary>
		/// Triggers the stop orders that the price has reached, then fills the limit orders that it
		/// has crossed: a resting one at its limit price as maker; one that crosses the spread as it
		/// enters the book (just placed or triggered) at the book's price as taker, as a market order.
		/// </summary>
		private void Match(Market market, SimOrder? placed = null)
		{
			var ask = market.Ticker.BestAskPrice;
			var bid = market.Ticker.BestBidPrice;
			foreach(var order in market.Orders.Active().ToList())
			{
				var buy = order.Side == OrderSide.Buy;
				var entering = order == placed;
				if(order.Type != OrderType.Limit && !order.IsTriggered)
				{
					var reached = order.Type == OrderType.TakeProfit
						? (buy ? ask <= order.TriggerPrice : bid >= order.TriggerPrice)
						: (buy ? ask >= order.TriggerPrice : bid <= order.TriggerPrice);
					if(!reached)
						continue;
					order.IsTriggered = true;
					if(order.Type != OrderType.StopLimit)
					{
						Fill(market, order, buy ? ask : bid, false);
						continue;
					}
					entering = true;
					OrderChanged(market, order);
				}
				if(buy ? ask <= order.Price : bid >= order.Price)
					Fill(market, order, entering ? (buy ? ask : bid) : order.Price, !entering);
			}
		}

		private void Fill(Market market, SimOrder order, decimal price, bool isMaker)
		{
			if(!order.IsOrderActive())
				return;
			var security = market.Security;
			var quantity = order.Quantity - order.ExecutedQuantity;
			var value = Value(security, quantity, price);
			var commission = value * (isMaker ? security.MakerCommissionRate : security.TakerCommissionRate);
			Unlock(market, order);

			var settlement = Balance(market, SettlementAsset(security));
			if(security.Key.MarketKey.Exchange == ExchangeType.SpotSmartX)
			{
				var baseBalance = Balance(market, security.BaseActive);
				var sign = order.Side == OrderSide.Buy ? 1 : -1;
				baseBalance.Free += sign * quantity;
				settlement.Free -= sign * value + commission;
				BalanceChanged(baseBalance);
			}
			else
			{
				// The position's margin stays locked until the position is reduced or closed.
				var margin = Margin(market);
				var realized = UpdatePosition(market.Position, order.Side == OrderSide.Buy ? quantity : -quantity, price);
				var locked = Margin(market) - margin;
				order.Pnl += realized;
				settlement.Free += realized - commission - locked;
				settlement.Locked += locked;
				PositionChanged(market);
			}
			BalanceChanged(settlement);

			order.ExecutedPrice = price;
			order.ExecutedQuantity += quantity;
			order.Commission += commission;
			order.Status = OrderStatus.Filled;
			OrderChanged(market, order);
		}

		/// <summary>
		/// Adds a signed fill to the position and returns the PnL realized by the part that closes.
		/// The entry is the average price, for coin-margined contracts the average over 1/price that
		/// their PnL counts in.
		/// </summary>
		private static decimal UpdatePosition(UserPosition position, decimal signed, decimal price)
		{
			decimal realized = 0;
			var amount = position.Amount;
			if(amount == 0)
			{
				position.EntryPrice = price;
			}
			else if(Math.Sign(amount) == Math.Sign(signed))
			{
				var total = Math.Abs(amount) + Math.Abs(signed);
				position.EntryPrice = position.Key.MarketKey.Exchange == ExchangeType.CoinMSmartX
					? total / (Math.Abs(amount) / position.EntryPrice + Math.Abs(signed) / price)
					: (Math.Abs(amount) * position.EntryPrice + Math.Abs(signed) * price) / total;
			}
			else
			{
				var closed = Math.Min(Math.Abs(signed), Math.Abs(amount)) * Math.Sign(amount);
				realized = position.Key.MarketKey.Exchange == ExchangeType.CoinMSmartX
					? closed * position.ContractSize * (1 / position.EntryPrice - 1 / price)
					: closed * (price - position.EntryPrice);
				if(Math.Abs(signed) > Math.Abs(amount))
					position.EntryPrice = price;
			}
			position.Amount = amount + signed;
			if(position.Amount == 0)
				position.EntryPrice = 0;
			return realized;
		}

		/// <summary>
		/// What an order holds back: spot buys the quote, spot sells the base; other markets the
		/// margin, none for an order that only reduces the position.
		/// </summary>
		private static (string Asset, decimal Amount) Cost(Market market, OrderSide side, decimal quantity, decimal price)
		{
			var security = market.Security;
			if(security.Key.MarketKey.Exchange == ExchangeType.SpotSmartX)
				return side == OrderSide.Buy ? (security.QuoteActive, quantity * price) : (security.BaseActive, quantity);
			var amount = market.Position.Amount;
			if(amount != 0 && (side == OrderSide.Buy) != (amount > 0) && quantity <= Math.Abs(amount))
				return (SettlementAsset(security), 0);
			return (SettlementAsset(security), Value(security, quantity, price) / market.Position.Leverage);
		}

		private static decimal Value(ISecurity security, decimal quantity, decimal price)
			=> security.Key.MarketKey.Exchange == ExchangeType.CoinMSmartX ? quantity * security.ContractSize / price : quantity * price;

		/// <summary>
		/// What the open position holds back: its value at entry over the leverage.
		/// </summary>
		private static decimal Margin(Market market)
			=> market.Position.EntryPrice == 0 ? 0 : Value(market.Security, Math.Abs(market.Position.Amount), market.Position.EntryPrice) / market.Position.Leverage;

		private static string SettlementAsset(ISecurity security) => security.Key.MarketKey.Exchange == ExchangeType.CoinMSmartX ? security.BaseActive : security.QuoteActive;

		private UserBalance Balance(Market market, string asset)
		{
			var key = new BalanceKey(Key, market.Security.Key.MarketKey, asset);
			if(!balances.TryGetValue(key, out var balance))
				balances[key] = balance = new UserBalance(key);
			return balance;
		}

		private void Unlock(Market market, SimOrder order)
		{
			var balance = Balance(market, order.LockedAsset);
			balance.Locked -= order.LockedAmount;
			balance.Free += order.LockedAmount;
			order.LockedAmount = 0;
			BalanceChanged(balance);
		}

		private void BalanceChanged(UserBalance balance) => Report(() => balancesChanged.Invoke(balance));

		/// <summary>
		/// Reports the order as it is now; the user's copy of it takes these values when the report
		/// arrives.
		/// </summary>
		private void OrderChanged(Market market, SimOrder order)
		{
			var reported = order.Reported;
			var values = (order.Status, order.ExecutedQuantity, order.ExecutedPrice, order.Commission, order.Pnl);
			Report(() =>
			{
				(reported.Status, reported.ExecutedQuantity, reported.ExecutedPrice, reported.Commission, reported.Pnl) = values;
				market.Orders.Raise(reported);
				Message(0, values.Status.ToString(), reported);
			});
		}

		private void PositionChanged(Market market)
		{
			market.Position.CalculatePnl();
			Report(() =>
			{
				market.Position.RaiseChanged();
				positionsChanged.Invoke(market.Position);
			});
		}

		/// <summary>
		/// An order as the exchange keeps it; Reported is the user's copy, as the reports tell it.
		/// </summary>
		private sealed class SimOrder : UserOrder
		{
			public SimOrder(OrderKey key, IExchangeOrder request) : base(key, request)
			{
				Reported = new UserOrder(key, request);
			}

			public UserOrder Reported { get; }
			public string LockedAsset { get; init; } = string.Empty;
			public decimal LockedAmount { get; set; }
		}

		/// <summary>
		/// The orders of an instrument; Orders and Changed give the user's copies, once reported.
		/// </summary>
		private sealed class SimOrders : IUserOrders
		{
			private readonly List<SimOrder> orders = new List<SimOrder>();
			private readonly List<IUserOrder> reported = new List<IUserOrder>();
			private readonly DisposableAction<IUserOrder> changed = new DisposableAction<IUserOrder>();

			public IReadOnlyList<IUserOrder> Orders
			{
				get
				{
					lock(reported)
						return reported.ToList();
				}
			}

			public IDisposable Changed(Action<IUserOrder> handler) => changed.Attach(handler);
			public void Add(SimOrder order) => orders.Add(order);
			public SimOrder? Find(OrderKey key) => orders.Find(x => x.Key == key);
			public IEnumerable<SimOrder> Active() => orders.Where(x => x.IsOrderActive());

			public void Raise(IUserOrder order)
			{
				lock(reported)
				{
					if(!reported.Contains(order))
						reported.Add(order);
				}
				changed.Invoke(order);
			}
		}

		/// <summary>
		/// The book ticker; the first value that a subscriber asks for comes as a report too.
		/// </summary>
		private sealed class SimTicker : BookTicker, IBookTicker
		{
			private readonly SimulatedExchange exchange;

			public SimTicker(IInstrumentKey key, SimulatedExchange exchange) : base(key)
			{
				this.exchange = exchange;
			}

			IDisposable IBookTicker.Changed(Action<IBookTicker> handler, bool invokeNow)
				=> exchange.Subscribe(x => Changed(x), handler, invokeNow ? new IBookTicker[] { this } : Array.Empty<IBookTicker>());
		}

		private sealed class Market
		{
			public Market(Security security, decimal leverage, SimulatedExchange exchange)
			{
				Security = security;
				Ticker = new SimTicker(security.Key, exchange);
				Position = new UserPosition(security.Key, security.ContractSize) { Leverage = leverage };
			}

			public Security Security { get; }
			public SimTicker Ticker { get; }
			public UserPosition Position { get; }
			public SimOrders Orders { get; } = new SimOrders();
			public decimal Price { get; set; }
			public IOrderBook Book { get; set; } = null!;
			public DisposableAction<IOrderBook> Books { get; } = new DisposableAction<IOrderBook>();
			public DisposableAction<ITick> Trades { get; } = new DisposableAction<ITick>();
			public DisposableAction<IMarkPrice> Marks { get; } = new DisposableAction<IMarkPrice>();
		}
	}
}
