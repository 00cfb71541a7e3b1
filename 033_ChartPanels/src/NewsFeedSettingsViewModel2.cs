/*
 * Wraps a NewsFeedSettings as a bindable view model, copying IsEnabled, Name and Url from it
 * whenever Model is assigned or RefreshFromModel runs. Only IsEnabled writes back: its setter
 * pushes a changed value into Model, while edits to Name and Url stay in the view model.
 */
using System;
using DevExpress.Mvvm;
using BRARIVIA.Platform.Settings.Common;

internal sealed class NewsFeedSettingsViewModel2 : ViewModelBase
{
    private NewsFeedSettings _model;
    private string _name;
    private string _url;

    private bool _isEnabled;

    public NewsFeedSettingsViewModel2(NewsFeedSettings model)
    {
        if (model == null)
            throw new ArgumentNullException(nameof(model));

        Model = model;
    }

    public bool IsEnabled
    {
        get => _isEnabled;
        set
        {
            if (_isEnabled == value)
                return;
            _isEnabled = value;
            SaveModelIsEnabled(value);
            RaisePropertyChanged(nameof(IsEnabled));
        }
    }

    public string Name
    {
        get => _name;
        set
        {
            if (_name == value)
                return;
            _name = value;
            RaisePropertyChanged(nameof(Name));
        }
    }

    public string Url
    {
        get => _url;
        set
        {
            if (_url == value)
                return;
            _url = value;
            RaisePropertyChanged(nameof(Url));
        }
    }

    public NewsFeedSettings Model
    {
        get => _model;
        set
        {
            if (_model == value)
                return;
            // _model is assigned before Init, so IsEnabled's write-back through SaveModelIsEnabled
            // lands on the new model, where it stores the value just read from that same model.
            _model = value;
            RaisePropertyChanged(nameof(Model));
            Init(value);
        }
    }

    public void RefreshFromModel()
    {
        // Properties whose model values are unchanged raise no notification, because each setter
        // returns early when the new value equals the old one.
        Init(Model);
    }

    private void Init(NewsFeedSettings newsFeedSettings)
    {
        IsEnabled = newsFeedSettings.IsEnabled;
        Name = newsFeedSettings.Name;
        Url = newsFeedSettings.Url;
    }

    private void SaveModelIsEnabled(bool value)
    {
        Model.IsEnabled = value;
    }
}
