/*
 * Backs a dialog that edits a strategy template in a property grid. Assigning Model builds a
 * strategy from the settings through the template store and copies the quick-create flag. The
 * custom type descriptor lists QuickCreateStrategy first and then every property of that strategy,
 * and it routes strategy descriptors to the strategy as owner. The OK command is enabled only
 * while a strategy exists and validates. When it runs, it validates again, writes the edited
 * strategy back into the settings held by Model as a new template, and saves them. Model must be
 * set before OK is used.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using OBVENO.Strategies;
using OBVENO.Strategies.ATM;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Localization;
using BRARIVIA.Platform.Settings.Strategies;
using DevExpress.Mvvm;
using Utils.Common.Logging;
// ReSharper disable AssignNullToNotNullAttribute
// ReSharper disable PossibleNullReferenceException

internal sealed class StrategyTemplateViewModel2 : INotifyPropertyChanged, IWithDefaultDialogSize, ICustomTypeDescriptor
{
	/// <summary>
	/// Builds strategies from template settings, turns a strategy back into a template, and
	/// persists the settings.
	/// </summary>
	private readonly ITemplateStore _templateStore;
	private StrategyTemplateSettings _strategyTemplateSettings;
	private IATMStrategy _strategy;
	private bool _quickCreateStrategy;
	private readonly Size _defaultDialogSize = new Size(450, 530);
	/// <summary>
	/// Holds the PropertyChanged subscribers; the add and remove accessors update it without a
	/// lock.
	/// </summary>
	private PropertyChangedEventHandler _propertyChanged;
	private readonly ICommand _okCommand;

	public StrategyTemplateViewModel2(ITemplateStore templateStore)
	{
		if (templateStore == null)
			throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805256429));
		_templateStore = templateStore;
		// The command takes CancelEventArgs so the handler can keep the dialog open through
		// args.Cancel.
		_okCommand = new DelegateCommand<CancelEventArgs>(OkCommandHandler, OkCommandCanExecute);
	}

	[Browsable(false)]
	public StrategyTemplateSettings Model
	{
		get => _strategyTemplateSettings;
		set
		{
			// This is a reference comparison, so assigning the same settings object again does not
			// rebuild the strategy or discard edits.
			if ((object)_strategyTemplateSettings == value)
				return;
			_strategyTemplateSettings = value;
			OnPropertyChanged(EmbeddedStringLoader.Lookup(1805382340));
			// GetModel then replaces Strategy and QuickCreateStrategy, and each raises its own
			// change notification.
			GetModel(value);
		}
	}

	[Browsable(false)]
	public IATMStrategy Strategy
	{
		get => _strategy;
		set
		{
			if (_strategy == value)
				return;
			_strategy = value;
			OnPropertyChanged(EmbeddedStringLoader.Lookup(1805256276));
		}
	}

	[Display(
		ResourceType = typeof(Strings),
		Name = "QuickCreateStrategy",
		GroupName = "Template",
		Description = "QuickCreateStrategyDescription")]
	public bool QuickCreateStrategy
	{
		get => _quickCreateStrategy;
		set
		{
			if (_quickCreateStrategy == value)
				return;
			_quickCreateStrategy = value;
			OnPropertyChanged(EmbeddedStringLoader.Lookup(1805256215));
		}
	}

	[Browsable(false)]
	public Size DefaultDialogSize => _defaultDialogSize;

	public event PropertyChangedEventHandler PropertyChanged
	{
		add
		{
			var oldHandler = _propertyChanged;
			PropertyChangedEventHandler newHandler;
			do
			{
				newHandler = oldHandler;
				PropertyChangedEventHandler combined = (PropertyChangedEventHandler)Delegate.Combine(newHandler, value);
				// The combined delegate is installed only if the field still holds the snapshot;
				// otherwise the loop retries with the value another thread stored, so no
				// concurrent subscription is lost.
				oldHandler = Interlocked.CompareExchange(ref _propertyChanged, combined, newHandler);
			} while ((object)oldHandler != newHandler);
		}
		remove
		{
			var oldHandler = _propertyChanged;
			PropertyChangedEventHandler newHandler;
			do
			{
				newHandler = oldHandler;
				PropertyChangedEventHandler combined = (PropertyChangedEventHandler)Delegate.Remove(newHandler, value);
				// This uses the same retry loop as add, applied to removal.
				oldHandler = Interlocked.CompareExchange(ref _propertyChanged, combined, newHandler);
			} while ((object)oldHandler != newHandler);
		}
	}

	private void GetModel(StrategyTemplateSettings settings)
	{
		// A fresh strategy instance is built, so the grid's properties come from the new strategy
		// after a model change.
		Strategy = _templateStore.InstantiateTemplate(settings);
		QuickCreateStrategy = settings.QuickCreateStrategy;
	}

	private void SetModel(StrategyTemplateSettings settings)
	{
		var strategy = Strategy;
		// The template is rebuilt from the current strategy under its own name and copied into the
		// same settings object the caller passed in.
		var model = _templateStore.CreateTemplate(strategy.Name, strategy);
		settings.Name = model.Name;
		settings.Template = model.Template;
		settings.QuickCreateStrategy = QuickCreateStrategy;
	}

	private void OnPropertyChanged(string name)
	{
		// Copying the handler to a local keeps an unsubscribe between the null check and the call
		// from leaving a null delegate.
		var handler = _propertyChanged;
		if (handler == null)
			return;
		handler(this, new PropertyChangedEventArgs(name));
	}

	AttributeCollection ICustomTypeDescriptor.GetAttributes()
	{
		return new AttributeCollection(new Attribute[0]);
	}

	string ICustomTypeDescriptor.GetClassName()
	{
		return EmbeddedStringLoader.Lookup(1805256354);
	}

	string ICustomTypeDescriptor.GetComponentName()
	{
		return EmbeddedStringLoader.Lookup(1805256354);
	}

	TypeConverter ICustomTypeDescriptor.GetConverter()
	{
		return new TypeConverter();
	}

	EventDescriptor ICustomTypeDescriptor.GetDefaultEvent()
	{
		return null;
	}

	PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty()
	{
		return new ReflectedPropertyDescriptor(typeof(StrategyTemplateViewModel), EmbeddedStringLoader.Lookup(1805256276));
	}

	object ICustomTypeDescriptor.GetEditor(Type type)
	{
		return this;
	}

	EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
	{
		return new EventDescriptorCollection(new EventDescriptor[0]);
	}

	EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes)
	{
		return new EventDescriptorCollection(new EventDescriptor[0]);
	}

	PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
	{
		return new PropertyDescriptorCollection(GetPropertyDescriptors().ToArray());
	}

	PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes)
	{
		// A descriptor is kept if it carries at least one of the requested attributes, so an empty
		// filter array yields an empty collection.
		return new PropertyDescriptorCollection(GetPropertyDescriptors()
			.Where(property => attributes.Any(d => property.Attributes.Contains(d)))
			.ToArray());
	}

	private IEnumerable<PropertyDescriptor> GetPropertyDescriptors()
	{
		// The descriptor is built from this type, so the Display attribute on QuickCreateStrategy
		// reaches the grid ahead of the strategy's own properties.
		yield return new ReflectedPropertyDescriptor(GetType(), EmbeddedStringLoader.Lookup(1805256215));

		var properties = TypeDescriptor.GetProperties((object)Strategy);
		foreach (PropertyDescriptor property in properties)
		{
			yield return property;
		}
	}

	object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor descriptor)
	{
		if (descriptor == null)
			return this;
		// Descriptors whose component type implements IStrategy are read and written on Strategy;
		// QuickCreateStrategy and a null descriptor resolve to this view model.
		if (typeof(IStrategy).IsAssignableFrom(descriptor.ComponentType))
			return Strategy;
		return this;
	}

	[Browsable(false)]
	public ICommand OkCommand => _okCommand;

	private bool OkCommandCanExecute(CancelEventArgs args)
	{
		// A null strategy disables OK without running validation.
		return Strategy == null ? false : ValidationExtensions2.IsValidObject(Strategy, true);
	}

	private void OkCommandHandler(CancelEventArgs args)
	{
		try
		{
			// Validation runs again here because CanExecute may have been evaluated before the
			// last edit.
			if (!ValidationExtensions2.IsValidObject(Strategy, true))
			{
				// Setting Cancel tells the caller to keep the dialog open.
				args.Cancel = true;
				return;
			}

			var settings = Model;

			SetModel(settings);
			_templateStore.SaveTemplate(settings);
		}
		catch (Exception ex)
		{
			// Failures from SetModel or SaveTemplate are logged rather than thrown, and Cancel is
			// left unset on this path.
			LoggerHelper.LogError(
				this,
				EmbeddedStringLoader.Lookup(1805256440),
				ex,
				true);
		}
	}

	/// <summary>
	/// Reads and writes a property by reflection, and looks it up by Name on the component's
	/// runtime type on every call.
	/// </summary>
	private sealed class ReflectedPropertyDescriptor : PropertyDescriptor
	{
		private readonly Type _componentType;
		private readonly bool _isReadOnly;
		private readonly Type _propertyType;

		public ReflectedPropertyDescriptor(Type componentType, string propertyName)
			: base(propertyName, GetAttributes(componentType, propertyName))
		{
			_isReadOnly = false;
			_componentType = componentType;
			var property = componentType.GetProperty(propertyName);
			// An unknown property name leaves PropertyType null instead of throwing.
			_propertyType = property == null ? null : property.PropertyType;
		}

		public override Type ComponentType => _componentType;

		public override bool IsReadOnly => _isReadOnly;

		public override Type PropertyType => _propertyType;

		public override bool CanResetValue(object component)
		{
			return !IsReadOnly;
		}

		public override object GetValue(object component)
		{
			var type = component.GetType();
			var property = type.GetProperty(Name);
			// Returns null when the component's runtime type has no property with this name.
			return property == null ? null : property.GetValue(component);
		}

		public override void ResetValue(object component)
		{
		}

		public override void SetValue(object component, object value)
		{
			var type = component.GetType();
			var property = type.GetProperty(this.Name);
			// SetValue does nothing when the runtime type lacks the property.
			if (property != null)
				property.SetValue(component, value);
		}

		public override bool ShouldSerializeValue(object component)
		{
			return false;
		}

		private static Attribute[] GetAttributes(Type componentType, string propertyName)
		{
			var property = componentType.GetProperty(propertyName);
			// The lookup includes inherited attributes, and a missing property yields an empty
			// attribute array.
			return property != null ? property.GetCustomAttributes(true).OfType<Attribute>().ToArray() : new Attribute[0];
		}
	}
}
