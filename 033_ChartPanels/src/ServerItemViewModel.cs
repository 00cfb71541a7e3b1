/*
 * Wraps a ServerItem for editing. The constructor assigns Model, whose setter hands CopyFrom to
 * SetProperty, which loads the item's values into the bindable properties. Name and EndPoint are
 * validated as they are set. ToServerItem builds a separate ServerItem from the current values.
 */
using System;
using System.Linq.Expressions;
using System.Net;
using System.Windows.Controls;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Localization;
using BRARIVIA.Platform.Settings.Connectors;
using Utils.Common;

public sealed class ServerItemViewModel : NotifyDataErrorInfoViewModel
{
	#region Fields

	/// <summary>
	/// Id bypasses GetProperty and SetProperty, so setting it raises no change notification.
	/// </summary>
	private string _id;

	#endregion

	#region Constructor

	public ServerItemViewModel(ServerItem item)
	{
		if (item == null)
			throw new ArgumentNullException(nameof(item));

		Model = item;
	}

	#endregion

	#region Public properties

	public string Id
	{
		get => _id;
		set => _id = value;
	}

	public long? ServerDescriptionId
	{
		get => GetProperty(() => ServerDescriptionId);
		set => SetProperty(() => ServerDescriptionId, value);
	}

	public string Name
	{
		get => GetProperty(() => Name);
		set => SetValidatableProperty(() => Name, value, p =>
		{
			if (p.IsNullOrWhiteSpace())
				return new ValidationResult(false, Strings.NameIsRequiredError);

			return new ValidationResult(true, null);
		});
	}

	public EndPoint EndPoint
	{
		get => GetProperty(() => EndPoint);
		set => SetValidatableProperty(() => EndPoint, value, p =>
		{
			if (p == null)
				return new ValidationResult(false, Strings.EndPointIsRequired);

			return new ValidationResult(true, string.Empty);
		});
	}

	public ServerItem Model
	{
		get => GetProperty(() => Model);
		// CopyFrom is passed as SetProperty's callback, and it routes the values through the
		// property setters so that Name and EndPoint validation runs.
		set => SetProperty(() => Model, value, () => CopyFrom(value));
	}

	public bool IsDefault
	{
		get => GetProperty(() => IsDefault);
		set => SetProperty(() => IsDefault, value);
	}

	public ServerItemTypes Type
	{
		get => GetProperty(() => Type);
		set => SetProperty(() => Type, value);
	}

	#endregion

	#region Overrided Methods

	public ServerItem ToServerItem()
	{
		var item = new ServerItem
		{
			Id = Id,
			EndPoint = EndPoint,
			IsDefault = IsDefault,
			Type = Type,
			Name = Name,
			ServerDescriptionId = ServerDescriptionId,
		};

		return item;
	}

	/// <summary>
	/// EndPoint and Name are checked directly as well as HasErrors.
	/// </summary>
	public bool IsValid() => EndPoint != null && !Name.IsNullOrWhiteSpace() && !HasErrors;

	/// <summary>
	/// Precondition: item is not null, and the constructor's check covers the initial model.
	/// </summary>
	private void CopyFrom(ServerItem item)
	{
		Id = item.Id;
		EndPoint = item.EndPoint;
		IsDefault = item.IsDefault;
		Type = item.Type;
		Name = item.Name;
		ServerDescriptionId = item.ServerDescriptionId;
	}

	#endregion
}
