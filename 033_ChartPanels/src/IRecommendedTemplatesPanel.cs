/*
 * View model contract for a recommended templates panel. It has an observable template list,
 * title, visibility and open and favorite commands. Title changes have their own handler pair
 * beside PropertyChanged.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;

internal interface IRecommendedTemplatesPanel
{
	event PropertyChangedEventHandler PropertyChanged;

	void AddTitleChangedHandler(EventHandler p0);

	void RemoveTitleChangedHandler(EventHandler p0);

	ObservableCollection<TemplateItemViewModel> RecommendedTemplatesSource { get; }

	string Name { get; }

	string Title { get; set; }

	bool IsVisible { get; set; }

	void OnShown();

	void RefreshTitle();

	ICommand OpenRecommendedTemplateCommand { get; }

	ICommand ChangeFavoriteCommand { get; }
}
