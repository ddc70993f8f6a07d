/*
 * Removes the bound bot settings: Execute deletes its files and drops it from TradingBotsManager,
 * which raises Removed only if the settings were listed.
 */
using System;
using System.Windows.Input;
using WelteZa.UI.Kit;

namespace WelteZa.Connectors.TradingBots;

internal class SettingsRemoveCommand : ExNotifyBase, ICommand
{
	private TradingBotSettings? settings;

	private bool isEnabled;

	public event EventHandler? CanExecuteChanged;

	public SettingsRemoveCommand()
	{
	}

	public bool IsEnabled
	{
		get => isEnabled;
		set => SetProperty(ref isEnabled, value, RaiseCanExecuteChanged);
	}

	public bool CanExecute(object? parameter)
	{
		return isEnabled && settings is not null;
	}

	public void Execute(object? parameter)
	{
		TradingBotsManager.Remove(settings!);
	}


	/// <summary>
	/// Raises no CanExecuteChanged; only an IsEnabled change notifies bound controls.
	/// </summary>
	internal SettingsRemoveCommand SetSettings(TradingBotSettings settings)
	{
		this.settings = settings;
		return this;
	}


	private void RaiseCanExecuteChanged()
	{
		CanExecuteChanged?.Invoke(this, EventArgs.Empty);
	}
}
