/*
 * Runs the confirmation dialogs for adding and removing favorite templates or snapshots, and keeps
 * favorite flags in step with a favorites collection. AddFavorite checks the chosen title against
 * names already stored in a settings group. It asks to add, or asks to rename or overwrite when
 * the name clashes, then stores the value under the final name and appends a favorite item only if
 * none has that name yet. RemoveFavorite confirms, then drops items by title. SyncFavoriteFlags
 * takes the change event arguments of a favorites collection and sets IsFavorite on matching
 * layouts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DevExpress.Mvvm;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Localization;
using Utils.Common;
using Utils.Common.Collections;
using Utils.Common.Settings;
using System.Collections.Specialized;
using BRARIVIA.Docking.Extensions;

internal static class FavoriteDialogs
{
    /// <summary>
    /// Command ids of the clash dialog's Rename and Replace buttons; AddFavorite matches the
    /// clicked command's Id string against them, and the Cancel button carries no Id.
    /// </summary>
    private const string RenameCommandId = "Rename";
    private const string ReplaceCommandId = "Replace";

    public static void AddFavorite<TTemplate, TFavoriteItem>(
        this IDialogService dialog,
        object owner,
        ISaveable updateFavorites,
        SettingsGroup settingsGroup,
        TemplateItemViewModel snapshotable,
        TTemplate value,
        ICollection<TFavoriteItem> collection)
        where TTemplate : class
        where TFavoriteItem : NamedViewModel, new()
    {
        var caption = snapshotable.IsSnapshot ? Strings.AddingFavoriteShapshot : Strings.AddingFavoriteTemplate;

        // Names already stored in the settings group, used both for the clash check and, on
        // rename, for validating the new name.
        var exists = settingsGroup.GetNames().ToArray();

        string templateName = snapshotable.Title;

        if (exists.Contains(templateName))
        {
            // The Cancel command has no Id, so cancelling yields null and falls to the default
            // branch, as does any other unmatched result.
            var result = dialog.ShowMessageBox(owner, c => ConfigureAlreadyExistsMessageBox(c, snapshotable, caption, templateName)).Id?.ToString();

            switch (result)
            {
                case RenameCommandId:
                    var renameResult = ConfigureRenameMessageBox(
                        dialog,
                        owner,
                        templateName,
                        exists,
                        caption,
                        snapshotable.IsSnapshot ? Strings.SnapshotName : Strings.TemplateName);

                    // A rejected rename aborts without saving anything.
                    if (!renameResult.IsOk)
                        return;
                    templateName = renameResult.Text;
                    break;

                // Replace keeps the existing name, so Save below overwrites the stored value.
                case ReplaceCommandId:
                    break;

                default:
                    return;
            }
        }
        else
        {
            // Without a clash a plain Yes/No confirmation is shown; any result other than Yes,
            // with None as the fallback, aborts.
            if (dialog.ShowMessageBox(owner, c => ConfigureAddMessageBox(c, snapshotable, caption)).GetMessageBoxResult(MessageBoxResult.None) != MessageBoxResult.Yes)
                return;
        }

        // The value is saved even when the favorites list already holds this name, which is the
        // Replace case.
        settingsGroup.Save(templateName, value);

        // A favorite that already has this name means the overwrite is enough: no duplicate item
        // is added and the favorites list is not saved again. An empty collection passes this
        // check and gets the new item.
        if (!collection.All(f => f.Name != templateName))
            return;

        collection.Add(new TFavoriteItem { Name = templateName });
        updateFavorites.Save();
    }

    public static void RemoveFavorite<TFavoriteItem>(
        this IDialogService dialog,
        object owner,
        ICollection<TFavoriteItem> items,
        ISaveable updateFavorites,
        TemplateItemViewModel layoutTemplate)
        where TFavoriteItem : NamedViewModel
    {
        if (dialog.ShowMessageBox(owner, c => ConfigureRemovingMessageBox(c, layoutTemplate)).GetMessageBoxResult(MessageBoxResult.None) != MessageBoxResult.Yes)
            return;

        // Every item whose Name equals the template's Title is removed, then the list is
        // persisted.
        items.RemoveWhere(i => i.Name == layoutTemplate.Title);
        updateFavorites.Save();
    }

    public static void SyncFavoriteFlags<TFavoriteItem>(
        this IEnumerable<TemplateItemViewModel> selfLayouts,
        IEnumerable<TFavoriteItem> oldItems,
        bool isSnapshots,
        NotifyCollectionChangedEventArgs e)
        where TFavoriteItem : NamedViewModel
    {
        // Only Add and Remove are handled; Replace, Move and Reset actions change no flags.
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                // Added names go into a set, and only layouts of the same kind (snapshot or
                // template, per isSnapshots) whose Title is in the set are marked favorite, so a
                // template and a snapshot with the same title are kept apart.
                var additions = e.NewItems!.OfType<TFavoriteItem>().Select(f => f.Name).ToHashSet();

                foreach (var item in selfLayouts.Where(l => l.IsSnapshot == isSnapshots && additions.Contains(l.Title)))
                {
                    item.IsFavorite = true;
                }

                break;

            case NotifyCollectionChangedAction.Remove:
                var removeItems = e.OldItems!.OfType<TFavoriteItem>().Select(f => f.Name).ToHashSet();

                foreach (var item in selfLayouts.Where(l => l.IsSnapshot == isSnapshots && removeItems.Contains(l.Title)))
                {
                    item.IsFavorite = false;
                }

                break;
        }
    }

    #region Private functions

    private static void ConfigureAlreadyExistsMessageBox(ICustomMessageBoxConfig config, TemplateItemViewModel template, string caption, string templateName)
    {
        config.Caption(caption)
            .Icon(MessageBoxImage.Question)
            .Message(template.IsSnapshot
                ? Strings.SnapshotAlreadyExistsMessage.Put(templateName)
                : Strings.TemplateAlreadyExistsMessage.Put(templateName))
            .AddCommand(new UICommand { Id = RenameCommandId, Caption = Strings.RenameButton, IsDefault = true })
            .AddCommand(new UICommand { Id = ReplaceCommandId, Caption = Strings.RewriteButton })
            .AddCommand(new UICommand { Caption = Strings.CancelButton, IsCancel = true });
    }

    private static void ConfigureAddMessageBox(ICustomMessageBoxConfig config, TemplateItemViewModel template, string caption)
    {
        config.Message(template.IsSnapshot
                ? Strings.AddFavoriteSnapshotQuestion.Put(template.Title)
                : Strings.AddFavoriteTemplateQuestion.Put(template.Title))
            .Caption(caption)
            .Buttons(MessageBoxButton.YesNo)
            .Icon(MessageBoxImage.Question);
    }

    private static void ConfigureRemovingMessageBox(ICustomMessageBoxConfig config, TemplateItemViewModel template)
    {
        config.Caption(template.IsSnapshot ? Strings.RemovingFavoriteSnapshot : Strings.RemovingFavoriteTemplate)
            .Message(template.IsSnapshot
                ? Strings.RemoveFavoriteSnapshotQuestion.Put(template.Title)
                : Strings.RemoveFavoriteTemplateQuestion.Put(template.Title))
            .Buttons(MessageBoxButton.YesNo)
            .Icon(MessageBoxImage.Question);
    }

    private static InputTextResponse ConfigureRenameMessageBox(IDialogService dialog, object owner, string templateName, IEnumerable<string> exists, string title, string label)
    {
        // The input box starts with the clashing name and checks each entry against the existing
        // names through ValidateTemplateName.
        return dialog.InputText(
            owner,
            c => c.Text(templateName)
                .Title(title)
                .Label(label)
                .OnValidateText(t => ValidationExtensions.ValidateTemplateName(exists, t, null)));
    }

    #endregion
}
