/*
 * Starts or stops the bound bot's service, flipping IsRunning on each Execute. SetSettings fetches
 * the service from the settings, which throws for the intensity bot type.
 */
using System;
using System.Windows.Input;
using WelteZa.UI.Kit;

namespace WelteZa.Connectors.TradingBots;

internal class StartStopCommand : ExNotifyBase, ICommand
{
	private ITradingBotService? service;

	private Action? invalidateState;

	private bool isEnabled;

	private bool isRunning;

	public event EventHandler? CanExecuteChanged;

	public StartStopCommand()
	{
	}

	public bool IsEnabled
	{
		get => isEnabled;
		set => SetProperty(ref isEnabled, value, RaiseCanExecuteChanged);
	}

	public bool IsRunning
	{
		get => isRunning;
		// Changes of IsRunning raise no CanExecuteChanged.
		private set => SetProperty(ref isRunning, value);
	}

	public bool CanExecute(object? parameter)
	{
		return isEnabled && service != null;
	}

	public void Execute(object? parameter)
	{
		IsRunning = !isRunning;
		// Requires SetInvalidateState beforehand. IsRunning is flipped first so the callback sees
		// the new state before the service starts or stops.
		invalidateState!();

		if (isRunning)
			service!.Start();
		else
			service!.Stop();
	}

	internal StartStopCommand SetSettings(TradingBotSettings settings)
	{
		service = settings.GetService();
		return this;
	}

	internal StartStopCommand SetInvalidateState(Action action)
	{
		invalidateState = action;
		return this;
	}

	private void RaiseCanExecuteChanged()
	{
		CanExecuteChanged?.Invoke(this, EventArgs.Empty);
	}
}
