/*
 * Keeps a list of parameter templates in step with a backing collection of named models, saving
 * through the supplied saveable after each change to that collection. CreateItem marks an item as
 * favorite when a model with its name already exists in the source. RemoveKey adds a model built
 * by CreateTemplate, ResetKey removes every model with the given name, and each then calls Save.
 * Deletes and renames of favorite items are copied onto the source after the base class has
 * handled them, so all these paths share one source and one manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using BRARIVIA.Docking.Settings;
using BRARIVIA.Docking.ViewModels.Panels;
using Utils.Common.Collections;
using Utils.Common.Settings;

internal abstract class ParameterTemplateCollectionViewModel<TSettings, TModel> :
    ParameterTemplatesListViewModelBase<TSettings>, IKeyStore
    where TSettings : ParameterTemplateSettings, new()
    where TModel : NamedViewModel, new()
{
    #region Fields

    /// <summary>
    /// Backing models are matched to list items by Name only, so several models sharing one name
    /// are all removed together.
    /// </summary>
    private readonly ICollection<TModel> source;
    private readonly ISaveable manager;

    #endregion

    #region Constructor

    protected ParameterTemplateCollectionViewModel(SettingsGroup settingsGroup, ICollection<TModel> source, ISaveable manager) : base(settingsGroup)
    {
        this.source = source ?? throw new ArgumentNullException(nameof(source));
        this.manager = manager ?? throw new ArgumentNullException(nameof(manager));
    }
    #endregion

    #region Methods

    /// <summary>
    /// Returns model for saving.
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    protected virtual TModel CreateTemplate(string name)
    {
        return new TModel
        {
            Name = name
        };
    }

    protected override void OnDeleted(ParameterTemplateItemViewModel viewModel)
    {
        base.OnDeleted(viewModel);

        // Only items flagged as favorite have a model in source, so deleting any other item needs
        // no removal and no save.
        if (viewModel is FavoriteParameterViewModel { IsFavorite: true })
        {
            this.source.RemoveWhere(i => i.Name == viewModel.Name);
            this.manager.Save();
        }
    }

    protected override void OnRenamed(string oldName, ParameterTemplateItemViewModel viewModel)
    {
        base.OnRenamed(oldName, viewModel);

        if (viewModel is FavoriteParameterViewModel { IsFavorite: true})
        {
            var model = this.source.FirstOrDefault(t => t.Name == oldName);
            // The lookup uses the name from before the rename; if no model has it, the rename
            // stays in the list only and nothing is saved.
            if (model is null)
            {
                return;
            }

            // Only the first model with the old name is renamed.
            model.Name = viewModel.Name;
            this.manager.Save();
        }
    }

    protected bool IsNameTaken(string name)
    {
        return this.source.Any(t => t.Name == name);
    }

    protected override ParameterTemplateItemViewModel CreateItem(string value)
    {
        // IsFavorite shows whether source already holds a model of that name, e.g. an item named
        // Default is a favorite only if a model named Default exists.
        return new FavoriteParameterViewModel(this)
        {
            Name = value,
            IsFavorite = this.IsNameTaken(value)
        };
    }

    /// <summary>
    /// Saves current template with specified value.
    /// </summary>
    /// <param name="value"></param>
    /// <exception cref="ArgumentNullException"></exception>
    public void RemoveKey(string value)
    {
        if (value is null)
        {
            throw new ArgumentNullException(nameof(value));
        }
        // There is no duplicate check, so two calls with one name add two models; ResetKey later
        // removes both.
        this.source.Add(this.CreateTemplate(value));
        this.manager.Save();
    }

    /// <summary>
    /// Removes templates with specified value.
    /// </summary>
    /// <param name="value"></param>
    /// <exception cref="ArgumentNullException"></exception>
    public void ResetKey(string value)
    {
        if (value is null)
        {
            throw new ArgumentNullException(nameof(value));
        }

        this.source.RemoveWhere(d => d.Name == value);
        this.manager.Save();
    }

    #endregion
}
