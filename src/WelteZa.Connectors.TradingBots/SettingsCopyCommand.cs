/*
 * Copies the bound bot settings through Clone and saves the copy, which writes its file and adds
 * it to TradingBotsManager's list.
 */
using System;
using System.Windows.Input;
using WelteZa.UI.Kit;

namespace WelteZa.Connectors.TradingBots;

internal class SettingsCopyCommand : ExNotifyBase, ICommand
{
	private TradingBotSettings? settings;

	private bool isEnabled;

	public event EventHandler? CanExecuteChanged;

	public SettingsCopyCommand()
	{
	}

	public bool IsEnabled
	{
		get => isEnabled;
		set => SetProperty(ref isEnabled, value, RaiseCanExecuteChanged);
	}

	public bool CanExecute(object? parameter)
	{
		// Only IsEnabled is checked, so SetSettings must be called before the command can run.
		return isEnabled;
	}

	public void Execute(object? parameter)
	{
		TradingBotsManager.Save(settings!.Clone());
	}

	internal SettingsCopyCommand SetSettings(TradingBotSettings settings)
	{
		this.settings = settings;
		return this;
	}

	private void RaiseCanExecuteChanged()
	{
		CanExecuteChanged?.Invoke(this, EventArgs.Empty);
	}
}
