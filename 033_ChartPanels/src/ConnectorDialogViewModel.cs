/*
 * Backs a connector agreement dialog. The constructor rejects null arguments, copies the logo and
 * connector type from the settings, then assigns the item as the model, and OnModelChanged fills
 * Name and Description from it. Agreeing sets IsOk and closes the hosting window through the
 * current window service.
 */
using System;
using System.Windows;
using DevExpress.Mvvm;
using BRARIVIA.Core;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.ViewModels;
using ICommand = System.Windows.Input.ICommand;

internal sealed class ConnectorDialogViewModel : ModelViewModelBase<ValueKey>, IWithDefaultDialogSize
{
	private bool hasLogo;

	private Uri logo;

	private string type;

	private string name;

	private string description;

	private bool isOk;

	private Size defaultDialogSize;

	public ConnectorDialogViewModel(IConnectorSettings info, ValueKey item)
	{
		if (info == null)
		{
			throw new ArgumentNullException("info");
		}
		if (item == null)
		{
			throw new ArgumentNullException("item");
		}
		DefaultDialogSize = new Size(450.0, 500.0);
		Logo = info.Logo;
		Type = info.Type;
		// Type is assigned before Model because OnModelChanged reads Type when it formats
		// Description.
		Model = item;
	}

	public bool HasLogo
	{
		get
		{
			return hasLogo;
		}
		set
		{
			SetValue(ref hasLogo, value, "HasLogo");
		}
	}

	public Uri Logo
	{
		get
		{
			return logo;
		}
		set
		{
			// HasLogo is recomputed only when Logo actually changes. For example, assigning null
			// over the initial null leaves HasLogo false, while any non-null Uri makes it true.
			SetValue(ref logo, value, delegate
			{
				HasLogo = value != null;
			}, "Logo");
		}
	}

	public string Type
	{
		get
		{
			return type;
		}
		set
		{
			SetValue(ref type, value, "Type");
		}
	}

	public string Name
	{
		get
		{
			return name;
		}
		set
		{
			SetValue(ref name, value, "Name");
		}
	}

	public string Description
	{
		get
		{
			return description;
		}
		set
		{
			SetValue(ref description, value, "Description");
		}
	}

	public Size DefaultDialogSize
	{
		get
		{
			return defaultDialogSize;
		}
		set
		{
			SetValue(ref defaultDialogSize, value, "DefaultDialogSize");
		}
	}

	public bool IsOk
	{
		get
		{
			return isOk;
		}
		set
		{
			SetValue(ref isOk, value, "IsOk");
		}
	}

	protected override void OnModelChanged(ValueKey objectToUpdate)
	{
		Name = objectToUpdate.Name;
		IProductInfo productInfo = this.Resolve<IProductInfo>();
		// The item's Description is used as a composite format string: {0} receives the connector
		// type and {1} a value from the resolved IProductInfo.
		Description = string.Format(objectToUpdate.Description, Type, productInfo.__n1508e6bc9c6c7a4237392f83());
	}

	public ICommand AgreeCommand => new DelegateCommand(Agree);

	private void Agree()
	{
		// IsOk is set before the window closes so that code reading it after the close sees the
		// agreement.
		IsOk = true;
		this.GetService<ICurrentWindowService>().Close();
	}
}
