/*
 * Starts creating a new bot. Execute picks a handler for the requested bot type and opens the
 * instrument window; the handler then builds settings for the chosen key and opens them in the
 * settings window. Both helper commands are static, so every instance shares them and forwards
 * their CanExecuteChanged.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using WelteZa.Connectors.Common;
using WelteZa.Connectors.Manager.WPF;
using WelteZa.UI.Kit;

namespace WelteZa.Connectors.TradingBots;

internal class SettingsNewCommand : ExNotifyBase, ICommand
{
	private static readonly SettingsShowCommand SettingsShowCommand = new();

	private static readonly InstrumentsWindowCommand InstrumentsWindowCommand = new(SGBHandler);

	public SettingsNewCommand()
	{
		InstrumentsWindowCommand.CanExecuteChanged += (_, _) => RaiseCanExecuteChanged();
		SettingsShowCommand.CanExecuteChanged += (_, _) => RaiseCanExecuteChanged();
	}

	public event EventHandler? CanExecuteChanged;

	public bool CanExecute(object? _)
	{
		// Blocked while the shared settings window is open for editing.
		return InstrumentsWindowCommand.CanExecute(null) && !SettingsShowCommand.IsEditing;
	}

	public void Execute(object? parameter)
	{
		// The parameter must be a TradingBotType; anything else throws.
		var type = parameter is TradingBotType botType
			? botType
			: throw new NotSupportedException("TradingBotType expected");

		switch (type)
		{
			case TradingBotType.SGB:
				InstrumentsWindowCommand.SetHandler(SGBHandler);
				break;
			case TradingBotType.IGB:
				InstrumentsWindowCommand.SetHandler(IGBHandler);
				break;
			default:
				throw new NotSupportedException($"TradingBotType = {type}");
		}

		InstrumentsWindowCommand.Execute(null);
		RaiseCanExecuteChanged();
	}

	private static void SGBHandler(IInstrumentKey? key, IEnumerable<InstrumentViewModel>? _)
	{
		var settings = new GridBotSettings(key!);
		SettingsShowCommand.SetSettings(settings);
		// Calls Execute directly without consulting CanExecute; the new settings are not saved
		// here.
		SettingsShowCommand.Execute(null);
	}

	private static void IGBHandler(IInstrumentKey? key, IEnumerable<InstrumentViewModel>? _)
	{
		var settings = new IntensityBotSettings(key!);
		SettingsShowCommand.SetSettings(settings);
		SettingsShowCommand.Execute(null);
	}

	private void RaiseCanExecuteChanged()
	{
		CanExecuteChanged?.Invoke(this, EventArgs.Empty);
	}
}
