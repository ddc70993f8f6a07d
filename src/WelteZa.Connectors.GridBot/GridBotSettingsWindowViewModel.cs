/*
 * Drives the settings window: a list of saved bots, one item under edit, and commands to create,
 * edit, remove, apply and cancel. The constructor loads every saved bot through
 * GridBotSettingsCollection, which also triggers its first disk load. Edits happen on EditItem.
 * Apply saves its model and adds a new bot to the list, while an unsaved new bot that stops being
 * edited is disposed.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using WelteZa.Common;
using WelteZa.UI.Kit;

namespace WelteZa.Connectors.GridBot;

internal class GridBotSettingsWindowViewModel : ExNotifyBase
{
    private readonly DelegateCommand settingsNewCommand;
    private readonly DelegateCommand<GridBotSettingsViewModel> settingsRemoveCommand;
    private readonly DelegateCommand<GridBotSettingsViewModel> settingsEditCommand;
    private readonly DelegateCommand changesApplyCommand;
    private readonly DelegateCommand changesCancelCommand;

    private readonly ObservableCollection<GridBotSettingsViewModel> items = new();

    public GridBotSettingsWindowViewModel()
    {
        // A new bot is only edited here and joins items when applied.
        settingsNewCommand = new DelegateCommand(() => { EditItem = GridBotSettingsViewModel.Create(); });
        settingsRemoveCommand = new DelegateCommand<GridBotSettingsViewModel>(RemoveHandler);
        settingsEditCommand = new DelegateCommand<GridBotSettingsViewModel>(x => { EditItem = x; });
        // Apply is enabled only while an item is selected, has an instrument (its file is named
        // after it) and differs from its model.
        changesApplyCommand = new DelegateCommand(ApplyHandler, () => { return editItem?.IsChanged == true && editItem.InstrumentKey is not null; });
        changesCancelCommand = new DelegateCommand(CancelHandler);

        GridBotSettingsCollection.GetItems().ForEach(x => items.Add(GridBotSettingsViewModel.Create(x)));
    }

    public ICommand SettingsNewCommand => settingsNewCommand;

    public ICommand SettingsRemoveCommand => settingsRemoveCommand;

    public ICommand SettingsEditCommand => settingsEditCommand;

    public ICommand ChangesApplyCommand => changesApplyCommand;

    public ICommand ChangesCancelCommand => changesCancelCommand;

    public IEnumerable<GridBotSettingsViewModel> Items => items;

    private GridBotSettingsViewModel? editItem;

    public GridBotSettingsViewModel? EditItem
    {
        get => editItem;
        internal set
        {
            var oldItem = editItem;

            if (SetProperty(ref editItem, value))
            {
                // Unhooks the old item so that only the edited one refreshes the Apply command.
                if (oldItem is not null)
                    oldItem.PropertyChanged -= OnEditItemChanged;

                // A new bot left without apply is disposed, so its quote subscription and timer stop.
                if (oldItem is not null && !items.Contains(oldItem))
                    oldItem.Dispose();

                if (editItem is not null)
                    editItem.PropertyChanged += OnEditItemChanged;
            }
        }
    }

    private void RemoveHandler(GridBotSettingsViewModel viewModel)
    {
        items.Remove(viewModel);
        // Reset returns the model, so the file deleted is the one named after the saved
        // instrument, not an unapplied selection.
        GridBotSettingsCollection.Delete(viewModel.Reset());
        viewModel.Dispose();
    }

    private void ApplyHandler()
    {
        GridBotSettingsCollection.Save(editItem?.ApplyChanges()!);

        // Adding to items before clearing EditItem keeps the setter from disposing the bot that
        // was just saved.
        if (!items.Contains(editItem!))
        {
            items.Add(editItem!);
        }

        EditItem = null;
    }

    private void CancelHandler()
    {
        // Reset drops unapplied edits on a listed bot; a new bot, not being in items, is then
        // disposed by the setter.
        EditItem?.Reset();
        EditItem = null;
    }

    private void OnEditItemChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Any property change on the edited item re-queries whether Apply is enabled.
        changesApplyCommand.RaiseCanExecuteChanged();
    }
}
