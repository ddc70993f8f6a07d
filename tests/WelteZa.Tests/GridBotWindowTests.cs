/*
 * Tests the grid bot settings window: creating, editing, applying, cancelling and removing bots,
 * each kept in its own symbol.id.json file. It also tests the JSON converter behind those files.
 * Reflection on private fields stands in for the instrument dialog and for a program restart. The
 * folder is shared and may already hold bots, so the checks compare against a snapshot or look
 * only at one symbol's files.
 */
using System.Reflection;
using System.Text;
using System.Text.Json;
using WelteZa.Common.Services;
using WelteZa.Connectors.Common;
using WelteZa.Connectors.GridBot;
using WelteZa.Connectors.Manager.WPF;

namespace WelteZa.Tests;

[Collection("Exchange")]
public class GridBotWindowTests
{
    private static readonly string Folder = FileServiceManager.Default.GetFilePath("elralin.Bots");

    /// <summary>
    /// The instrument picker is a WPF dialog; its choice reaches the bot through the handler that
    /// the bot gave the picker's command.
    /// </summary>
    private static void Choose(GridBotSettingsViewModel bot, IInstrumentKey key)
    {
        // Reads the command's private handler field and calls it with the chosen key and an empty
        // list, as a pick in the dialog would.
        var handler = (Action<IInstrumentKey, IEnumerable<InstrumentViewModel>>)typeof(InstrumentsWindowCommand)
            .GetField("handler", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(bot.SelectInstrumentCommand)!;
        handler(key, Array.Empty<InstrumentViewModel>());
    }

    /// <summary>
    /// A new run of the program: the bot store has not read its folder yet.
    /// </summary>
    private static void Restart()
    {
        var type = typeof(GridBotSettings).Assembly.GetType("WelteZa.Connectors.GridBot.GridBotSettingsCollection")!;
        // Resetting loaded and clearing Items makes the next window read the folder again.
        type.GetField("loaded", BindingFlags.NonPublic | BindingFlags.Static)!.SetValue(null, false);
        ((List<GridBotSettings>)type.GetField("Items", BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null)!).Clear();
    }

    private static string[] Files(string symbol) => Directory.GetFiles(Folder, symbol + ".*.json");

    [Fact]
    public void WindowCreatesEditsAppliesCancelsAndRemovesBotsInOneFileEach()
    {
        var eth = SimExchange.Key(ExchangeType.SpotSmartX, "ETHUSDT");
        var btc = SimExchange.Key(ExchangeType.FuturesSmartX, "BTCUSDT");
        SimExchange.Connector.SetPrice(eth, 2000.04m);
        var window = new GridBotSettingsWindowViewModel();
        // A snapshot of the existing ETHUSDT files, so the new one can be found by difference.
        var ethFiles = Files("ETHUSDT");

        // New: the defaults come from the first quote.
        window.SettingsNewCommand.Execute(null);
        var bot = window.EditItem!;
        Assert.False(window.ChangesApplyCommand.CanExecute(null));
        bot.Name = "No instrument";
        // A name alone does not enable Apply; an instrument is needed.
        Assert.False(window.ChangesApplyCommand.CanExecute(null));
        Choose(bot, eth);
        // Choosing the instrument replaces the typed name with platform, market and symbol.
        Assert.Equal("SmartX SpotSmartX ETHUSDT", bot.Name);
        SimExchange.Eventually(() => Assert.Equal((2000.0m, 0.003m, 0.003m, 1m), (bot.InitPrice, bot.InitQuantity, bot.GridQuantity, bot.GridStep)));
        SimExchange.Connector.SetPrice(eth, 2100m);
        SimExchange.Eventually(() => Assert.Equal(2100m, bot.BidPrice));
        // InitPrice is taken once from the first quote and does not follow the bid to 2100.
        Assert.Equal(2000.0m, bot.InitPrice);

        // Apply saves the bot in a file of its own and lists it.
        bot.Name = "Eth grid";
        bot.HighestStopPrice = 2500;
        Assert.True(window.ChangesApplyCommand.CanExecute(null));
        window.ChangesApplyCommand.Execute(null);
        Assert.Null(window.EditItem);
        Assert.Contains(bot, window.Items);
        // Files are named by symbol and id, so the one new ETHUSDT file is this bot's.
        var file = Assert.Single(Files("ETHUSDT").Except(ethFiles));
        Assert.Contains("\"name\":\"Eth grid\"", File.ReadAllText(file));

        window.SettingsNewCommand.Execute(null);
        var other = window.EditItem!;
        Choose(other, btc);
        window.ChangesApplyCommand.Execute(null);
        var otherFile = Assert.Single(Files("BTCUSDT"));

        // Cancel reverts the edits; an edit set back by hand is no change.
        window.SettingsEditCommand.Execute(bot);
        bot.GridStep = 5;
        bot.GridStep = 1;
        // Changing GridStep to 5 and back to 1 leaves nothing to apply.
        Assert.False(window.ChangesApplyCommand.CanExecute(null));
        bot.Name = "Renamed";
        bot.GridStep = 5;
        window.ChangesCancelCommand.Execute(null);
        Assert.Equal("Eth grid", bot.Name);
        Assert.Equal(1m, bot.GridStep);
        Assert.False(bot.IsChanged);

        // Remove deletes the bot's file.
        window.SettingsRemoveCommand.Execute(other);
        Assert.DoesNotContain(other, window.Items);
        Assert.False(File.Exists(otherFile));

        // A reload reads the saved bots back, unchanged.
        Restart();
        var items = new GridBotSettingsWindowViewModel().Items.ToList();
        // After the restart, the removed BTCUSDT bot is gone. The ETHUSDT bot reads back with its
        // saved prices and no pending change.
        Assert.DoesNotContain(items, x => btc.Equals(x.InstrumentKey));
        var reloaded = items.Single(x => x.Name == "Eth grid");
        Assert.Equal(eth, reloaded.InstrumentKey);
        Assert.Equal(2000.0m, reloaded.InitPrice);
        Assert.Equal(2500m, reloaded.HighestStopPrice);
        Assert.False(reloaded.IsChanged);
    }

    [Fact]
    public void ChangingTheInstrumentMovesTheBotToOneNewFile()
    {
        var (coinM, option) = (SimExchange.Key(ExchangeType.CoinMSmartX, "BTCUSD"), SimExchange.Key(ExchangeType.OptionSmartX, "BTC-30000-C"));
        var window = new GridBotSettingsWindowViewModel();
        window.SettingsNewCommand.Execute(null);
        var bot = window.EditItem!;
        Choose(bot, coinM);
        window.ChangesApplyCommand.Execute(null);
        var file = Assert.Single(Files("BTCUSD"));
        // The id is the middle part of the file name.
        var id = Path.GetFileName(file).Split('.')[1];

        window.SettingsEditCommand.Execute(bot);
        Choose(bot, option);
        window.ChangesApplyCommand.Execute(null);
        Assert.Empty(Files("BTCUSD"));
        // The old file is gone, and one file under the new symbol keeps the same id.
        Assert.Equal($"BTC-30000-C.{id}.json", Path.GetFileName(Assert.Single(Files("BTC-30000-C"))));

        window.SettingsRemoveCommand.Execute(bot);
        Assert.Empty(Files("BTC-30000-C"));
    }

    private static GridBotSettings Read(string json) => GridBotSettingsConverter.FromBytes(Encoding.UTF8.GetBytes(json));

    [Fact]
    public void ConverterRoundTripsEveryFieldAndReadsLooseInput()
    {
        var key = new InstrumentKey(new ConnectionKey("c"), new MarketKey("SmartX", ExchangeType.FuturesSmartX), new SecurityKey("BTCUSDT"));
        var settings = new GridBotSettings
        {
            Id = 42, DisplayIndex = 3, Name = "Bot", InstrumentKey = key, InitPriceIsMarket = true, InitPrice = 30000.10m,
            InitQuantity = 0.001m, InitOrderSide = OrderSide.Sell, Commission = 0.0002m, GridQuantity = 0.002m, GridStep = 12.5m,
            HighestStopPrice = 35000m, LowestStopPrice = 25000m,
        };
        var json = GridBotSettingsConverter.ToJson(settings);
        // Decimals are written as strings that keep their scale, so 30000.10 keeps its trailing
        // zero.
        Assert.Contains("\"initPrice\":\"30000.10\"", json);

        var back = Read(json);
        // Writing the settings read back gives the same JSON, so every field survived the round
        // trip.
        Assert.Equal(json, GridBotSettingsConverter.ToJson(back));
        Assert.Equal(key, back.InstrumentKey);
        Assert.Equal(OrderSide.Sell, back.InitOrderSide);

        // Plain numbers are read too, unknown keys are skipped whole, missing keys keep defaults.
        var loose = Read("{\"id\":7,\"extra\":{\"a\":[1,{\"b\":2}]},\"gridStep\":2.5,\"name\":\"x\"}");
        Assert.Equal(7, loose.Id);
        Assert.Equal(2.5m, loose.GridStep);
        Assert.Equal("x", loose.Name);
        Assert.Equal(OrderSide.Buy, loose.InitOrderSide);
        // Buy and 0 are the defaults of the two keys the input leaves out.
        Assert.Equal(0, loose.DisplayIndex);
    }

    [Fact]
    public void ConverterRejectsBadInput()
    {
        Assert.Throws<JsonException>(() => Read("[1]"));
        Assert.Throws<JsonException>(() => Read("{\"initOrderSide\":300}"));
        // A non-object root and an out-of-range side fail as JSON errors. A price string that is
        // not a number fails as a format error.
        Assert.Throws<FormatException>(() => Read("{\"initPrice\":\"abc\"}"));

        // The id names the bot's file: a second one is refused.
        Assert.Throws<NotSupportedException>(() => Read("{\"id\":1,\"id\":2}"));
    }
}
