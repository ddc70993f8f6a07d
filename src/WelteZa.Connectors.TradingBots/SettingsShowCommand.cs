/*
 * Opens one settings window for the bound settings and tracks whether it is being edited. Execute
 * marks editing, builds the view model from GetViewModel and hooks the window's Closing event. On
 * closing, the handler unhooks itself, disposes the view model and clears editing. Each change
 * calls the optional invalidateState callback and raises CanExecuteChanged.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using WelteZa.UI.Kit;

namespace WelteZa.Connectors.TradingBots;

internal class SettingsShowCommand : ExNotifyBase, ICommand
{
	private TradingBotsSettingsWindow? window;

	private IDisposable? dataContext;

	private TradingBotSettings? settings;

	private Action? invalidateState;

	private bool isEnabled;

	private bool isEditing;

	public event EventHandler? CanExecuteChanged;

	public SettingsShowCommand()
	{
	}

	public bool IsEnabled
	{
		get => isEnabled;
		set => SetProperty(ref isEnabled, value, RaiseCanExecuteChanged);
	}
	public bool IsEditing => isEditing;

	public bool CanExecute(object? parameter)
	{
		return isEnabled && !isEditing;
	}

	public void Execute(object? parameter)
	{
		// Set before invalidateState runs, so the callback already sees IsEditing as true.
		isEditing = true;
		invalidateState?.Invoke();

		window = new TradingBotsSettingsWindow();
		window.DataContext = dataContext = settings!.GetViewModel();
		window.Closing += OnWindowClosing;
		window.ForceActivate();

		RaiseCanExecuteChanged();
	}

	internal SettingsShowCommand SetSettings(TradingBotSettings settings)
	{
		this.settings = settings;
		return this;
	}

	internal SettingsShowCommand SetInvalidateState(Action action)
	{
		invalidateState = action;
		return this;
	}

	internal SettingsShowCommand SetSettings(Action action)
	{
		invalidateState = action;
		return this;
	}

	private void OnWindowClosing(object? sender, CancelEventArgs e)
	{
		window!.Closing -= OnWindowClosing;
		// The view model from GetViewModel is owned here and disposed with the window.
		dataContext?.Dispose();
		dataContext = null;
		isEditing = false;
		invalidateState?.Invoke();
		RaiseCanExecuteChanged();
	}

	private void RaiseCanExecuteChanged()
	{
		CanExecuteChanged?.Invoke(this, EventArgs.Empty);
	}
}
