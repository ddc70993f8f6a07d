/*
 * Suggests a grid step as a count of price increments and passes it to the setValue callback given
 * at construction. It can run only after SetInstrumentKey and SetMinStep have supplied a key and a
 * nonzero minimal step, and each setter that changes a value raises CanExecuteChanged.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using WelteZa.Connectors.Common;
using WelteZa.UI.Kit;

namespace WelteZa.Connectors.TradingBots;

internal class SettingsStepSuggestionCommand : ExNotifyBase, ICommand
{
	private readonly Action<int> setValue;

	private IInstrumentKey? instrumentKey;

	private decimal minimalStep;

	public event EventHandler? CanExecuteChanged;

	public SettingsStepSuggestionCommand(Action<int> setValue)
	{
		this.setValue = setValue;
	}

	public bool CanExecute(object? parameter)
	{
		return instrumentKey is not null && minimalStep != decimal.Zero;
	}

	public void Execute(object? parameter)
	{
		if (CanExecute(parameter))
		{
			var increment = instrumentKey!.GetSecurity().Price.Increment;
			// For example, a minimal step of 0.10 and an increment of 0.01 give 0.325 / 0.01 =
			// 32.5, rounded up to 33 increments.
			var suggestion = minimalStep * 3.25m;
			var steps = (int)Math.Ceiling(suggestion / increment);
			setValue(steps);
		}
	}

	internal void SetInstrumentKey(IInstrumentKey key)
	{
		if (instrumentKey != key)
		{
			instrumentKey = key;
			RaiseCanExecuteChanged();
		}
	}

	internal void SetMinStep(decimal minStep)
	{
		if (minimalStep != minStep)
		{
			minimalStep = minStep;
			RaiseCanExecuteChanged();
		}
	}

	private void OwnerPropertyChanged(object? sender, PropertyChangedEventArgs e)
	{
		if (e.PropertyName == "GridStepIncrementMin")
		{
			CanExecuteChanged?.Invoke(this, new());
		}
	}

	private void RaiseCanExecuteChanged()
	{
		CanExecuteChanged?.Invoke(this, EventArgs.Empty);
	}
}
