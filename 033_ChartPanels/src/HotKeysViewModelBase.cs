/*
 * Keeps a group of string-keyed hot keys for a view model whose public property names double as
 * the key names. Defaults given to the constructor seed the live Keys dictionary. LoadHotKeys
 * reads a T0 settings model, then overlays entries from a separate trading settings record.
 * SaveHotKeys copies Keys back into the model and writes it under GetSettingsKey. Changes raise
 * PropertyChanged with the key name as the property name, and the protected SetHotKey also lets
 * HotKeysChanged subscribers cancel a change and clears a duplicate binding on another key.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using BRARIVIA.Core.Extensions;
using BRARIVIA.Docking.Behaviors.Keys;
using BRARIVIA.Platform.Settings.HotKeys;
using Utils.Common.Logging;
using Utils.Common.Settings;

internal abstract class HotKeysViewModelBase<T0> : ModelViewModelBase<T0>, IHotKeyGroup, INotifyPropertyChanged where T0 : HotKeysManagerSettingsBase, new()
{
	private readonly SettingsGroup settingsGroup;

	private string? title;

	/// <summary>
	/// Stores the caller's dictionary itself rather than a copy. With the one-argument constructor
	/// it starts empty, so nothing can fall back to a default.
	/// </summary>
	private readonly Dictionary<string, HotKeyData> defaultHotKeys;

	/// <summary>
	/// In the two-argument constructor this is a separate dictionary filled from the defaults, so
	/// editing it leaves DefaultHotKeys unchanged.
	/// </summary>
	private readonly Dictionary<string, HotKeyData> keys;

	public abstract string GroupName
	{
		get;
	}

	protected abstract string GetSettingsKey();

	private bool allowMouse = true;

	protected HotKeysViewModelBase(SettingsGroup settingsGroup)
	{
		if (settingsGroup == null)
		{
			throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805270263));
		}

		this.settingsGroup = settingsGroup;
		keys = new Dictionary<string, HotKeyData>();
		defaultHotKeys = new Dictionary<string, HotKeyData>();
	}

	protected HotKeysViewModelBase(SettingsGroup settingsGroup, Dictionary<string, HotKeyData> defaultHotKeys)
	{
		if (settingsGroup == null)
		{
			throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805270210));
		}
		if (defaultHotKeys == null)
		{
			throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805270217));
		}

		this.settingsGroup = settingsGroup;
		this.keys = new Dictionary<string, HotKeyData>(defaultHotKeys);
		this.defaultHotKeys = defaultHotKeys;
	}

	public event EventHandler<HotKeyEventArgs>? HotKeysChanged;

	[Browsable(false)]
	public string? Title
	{
		get
		{
			return title;
		}

		set
		{
			SetValue(ref this.title, value, EmbeddedStringLoader.Lookup(1805330252));
		}
	}

	[Browsable(false)]
	public Dictionary<string, HotKeyData> DefaultHotKeys
	{
		get
		{
			return defaultHotKeys;
		}
	}

	[Browsable(false)]
	public Dictionary<string, HotKeyData> Keys
	{
		get
		{
			return keys;
		}
	}

	HotKeyData? IHotKeyGroup.this[string key]
	{
		get
		{
			return GetHotKey(key);
		}
	}

	[Browsable(false)]
	public bool AllowMouse
	{
		get
		{
			return allowMouse;
		}

		protected set
		{
			allowMouse = value;
		}
	}

	/// <summary>
	/// A null key is looked up as the empty string. A missing key returns whatever HotKeyData's
	/// conversion from a null Key array produces.
	/// </summary>
	protected HotKeyData GetHotKey(string key)
	{
		if (!Keys.TryGetValue(key ?? string.Empty, out HotKeyData hotKey))
			return (HotKeyData)(Key[])null;

		return hotKey;
	}

	/// <summary>
	/// Order matters: the old value is read, then HotKeysChanged is raised before anything changes
	/// so a handler can set Cancel. Only then is the entry stored, one other key holding an equal
	/// hot key is cleared, and PropertyChanged fires. An absent key compares against the type's
	/// default, and an unchanged value (by ==) returns silently.
	/// </summary>
	protected void SetHotKey(HotKeyData hotKey, string key)
	{
		key = key ?? string.Empty;

		Keys.TryGetValue(key, out HotKeyData oldHK);

		if (hotKey == oldHK)
			return;

		HotKeyEventArgs args = new HotKeyEventArgs(oldHK, hotKey);
		HotKeysChanged?.Invoke(this, args);

		if (args.Cancel)
			return;

		Keys[key] = hotKey;
		ClearConflictingHotKey(key, hotKey);
		RaisePropertyChanged(key);
	}

	/// <summary>
	/// Builds a new dictionary, so later edits to Keys don't reach the model until the next copy.
	/// </summary>
	protected void CopyKeysToModel(T0 model)
	{
		model.Keys = Keys.ToDictionary(x => x.Key, x => x.Value);
	}

	protected override void OnModelChanged(T0 model)
	{
		ApplyHotKeys(model.Keys);
	}

	public void LoadHotKeys()
	{
		T0 model = default;
		try
		{
			// A missing settings entry yields a fresh T0 from the factory.
			model = settingsGroup.Load<T0>(GetSettingsKey(), () => new T0(), null, null);
			Model = model;

			var tradingSettings = settingsGroup.Load<TradingHotKeysManagerSettings>(EmbeddedStringLoader.Lookup(1805373361), null, null);

			// Trading bindings are applied one at a time after the model, so they override it.
			// Each goes through the cancellable SetHotKey and can evict an equal binding from
			// another key.
			if (tradingSettings != null)
				foreach (var item in tradingSettings.Keys)
					SetHotKey(item.Value, item.Key);

			LogModelKeys(model);
		}
		catch (Exception ex)
		{
			// A failure in either load, or in a HotKeysChanged handler, is logged and replaced by
			// an empty model.
			LoggerHelper.LogError(this, EmbeddedStringLoader.Lookup(1805270228), ex, true);
			Model = new T0();
		}
	}

	public void SaveHotKeys()
	{
		CopyKeysToModel(Model);
		settingsGroup.Save(GetSettingsKey(), Model);
		LogModelKeys(Model);
	}

	public void RestoreDefault()
	{
		// Defaults go through ApplyHotKeys, so only names matching a public property survive, and
		// no HotKeysChanged event is raised.
		ApplyHotKeys(DefaultHotKeys);
	}

	public void RemoveHotKey(string customKey)
	{
		// A key with no default is left unchanged.
		if (DefaultHotKeys.TryGetValue(customKey, out HotKeyData hotKeyData))
			SetHotKey(hotKeyData, customKey);
	}

	/// <summary>
	/// Writes directly, unlike the protected overload: no HotKeysChanged, no cancel and no clearing
	/// of duplicates elsewhere.
	/// </summary>
	public void SetHotKey(string customKey, HotKeyData hotKey, bool raisePropertyChanged = true)
	{
		Keys[customKey] = hotKey;

		if (raisePropertyChanged)
			RaisePropertyChanged(customKey);
	}

	public void ClearHotKeys()
	{
		// Loops over a snapshot array because each entry is overwritten inside the loop. Every key
		// keeps its name but gets a new default-constructed HotKeyData.
		foreach (var item in Keys.ToArray())
		{
			Keys[item.Key] = new HotKeyData();
			RaisePropertyChanged(item.Key);
		}
	}

	public bool SetHotKeyEnabled(string key, bool raisePropertyChanged = true)
	{
		if (!Keys.ContainsKey(key))
			return false;

		Keys[key] = new HotKeyData();

		if (raisePropertyChanged)
			RaisePropertyChanged(key);

		return true;
	}

	public bool TryAssignHotKey(HotKeyData hotKey, bool raisePropertyChanged = true)
	{
		// FirstOrDefault on a dictionary returns a pair with a null key when nothing matches,
		// which is the not-found test below. With several equal values, the first in enumeration
		// order is taken.
		var kvp = this.Keys.FirstOrDefault(x => x.Value == hotKey);

		if (kvp.Key == null)
			return false;

		Keys[kvp.Key] = new HotKeyData();

		if (raisePropertyChanged)
			RaisePropertyChanged(kvp.Key);

		return true;
	}

	public bool TryGetHotKeyName(HotKeyData hotKeyData, out string? key)
	{
		var kvp = this.Keys.FirstOrDefault(x => x.Value == hotKeyData);

		if (kvp.Key == null)
		{
			key = null;
			return false;
		}

		key = kvp.Key;
		return true;
	}

	public void ReloadHotKeys()
	{
		Title = this.ToString();
	}

	private void ClearConflictingHotKey(string key, HotKeyData hotKey)
	{
		// Returns right after the first match, so at most one other key is cleared and enumeration
		// never resumes after the dictionary is written. Matching here uses Equals, while
		// SetHotKey's no-change check uses ==.
		foreach (var item in Keys)
		{
			if (item.Key == key)
				continue;

			HotKeyData itemHotKey = item.Value;

			if (itemHotKey.Equals(hotKey))
			{
				Keys[item.Key] = (HotKeyData)(Key[])null;
				RaisePropertyChanged(item.Key);
				return;
			}
		}
	}

	private void LogSeparator(string mesage)
	{
		// The looked-up text is padded with dashes on the left to 30 characters, then on the right
		// to 45, and the message is passed as its argument.
		LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805270206).PadLeft(30, '-').PadRight(45, '-'), new object[] { mesage });
	}

	private void LogModelKeys(T0 model)
	{
		// Runs on the thread pool without being awaited, and reads model.Keys when the task
		// executes, not when it is queued.
		Task.Run(delegate ()
		{
			Type type = model.GetType();

			LogSeparator(type.Name);

			foreach (var item in model.Keys)
				LoggerHelper.LogInfo(this, item.Key.LabelFormat(30), new object[] { item.Value.ToString() });

			LogSeparator(type.Name);
		});
	}

	/// <summary>
	/// Rebuilds Keys by reflection over the runtime type's public properties. For each name the
	/// given entry wins, then the default, otherwise the key stays absent. Example: with properties
	/// Buy and Sell, hotKeys {Buy} and defaults {Buy, Sell}, Keys becomes Buy from hotKeys and Sell
	/// from defaults. Entries matching no property are dropped, and PropertyChanged fires for every
	/// public property.
	/// </summary>
	private void ApplyHotKeys(IDictionary<string, HotKeyData> hotKeys)
	{
		Keys.Clear();

		foreach (var prop in GetType().GetProperties())
		{
			if (hotKeys.TryGetValue(prop.Name, out HotKeyData hk))
				Keys[prop.Name] = hk;
			else if (DefaultHotKeys.TryGetValue(prop.Name, out hk))
				Keys[prop.Name] = hk;

			RaisePropertyChanged(prop.Name);
		}
	}
}

/// <summary>
/// Wraps a ContractRecord sequence with value-style equality. Two sets are equal when their
/// sequences are equal by the sequence's own Equals, which for arrays and List&lt;T&gt; means the
/// same instance, not the same elements.
/// </summary>
internal sealed class ItemSet : IEquatable<ItemSet>
{
	private IEnumerable<ContractRecord> items;

	public ItemSet(IEnumerable<ContractRecord> items)
	{
		this.items = items;
	}

	protected ItemSet(ItemSet original)
	{
		// Clone uses this constructor, so a clone shares the same sequence reference.
		items = original.items;
	}

	protected Type GetEqualityContract()
	{
		return typeof(ItemSet);
	}

	public IEnumerable<ContractRecord> GetItems()
	{
		return this.items;
	}

	public void SetItems(IEnumerable<ContractRecord> items)
	{
		this.items = items;
	}

	public override string ToString()
	{
		System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(EmbeddedStringLoader.Lookup(1805324620));
		stringBuilder.Append(EmbeddedStringLoader.Lookup(1805328745));

		if (AppendItems(stringBuilder))
		{
			stringBuilder.Append(' ');
		}

		stringBuilder.Append('}');

		return stringBuilder.ToString();
	}

	protected bool AppendItems(System.Text.StringBuilder stringBuilder)
	{
		// Throws InsufficientExecutionStackException when the stack is nearly exhausted, rather
		// than overflowing during nested formatting.
		System.Runtime.CompilerServices.RuntimeHelpers.EnsureSufficientExecutionStack();

		stringBuilder.Append(EmbeddedStringLoader.Lookup(1805324587));
		// Append(object) writes the sequence's ToString, so most collections show their type name
		// rather than the records.
		stringBuilder.Append((object)this.GetItems());

		return true;
	}

	public static bool operator !=(ItemSet? left, ItemSet? right)
	{
		return !(left == right);
	}

	public static bool operator ==(ItemSet? left, ItemSet? right)
	{
		if ((object?)left == (object?)right)
			return true;

		if ((object?)left == null)
			return false;

		return left.Equals(right);
	}

	public override int GetHashCode()
	{
		// Combines the type's hash with the sequence's own hash, so equal sets hash alike. Calling
		// SetItems afterwards changes the hash.
		return (EqualityComparer<Type>.Default.GetHashCode(this.GetEqualityContract()) * -1521134295)
				   + EqualityComparer<IEnumerable<ContractRecord>>.Default.GetHashCode(this.items);
	}

	public override bool Equals(object? obj)
	{
		return this.Equals(obj as ItemSet);
	}

	public bool Equals(ItemSet? other)
	{
		if ((object)this == (object?)other)
			return true;

		if ((object?)other == null)
			return false;

		if (this.GetEqualityContract() != other.GetEqualityContract())
			return false;

		return EqualityComparer<IEnumerable<ContractRecord>>.Default.Equals(this.items, other.items);
	}

	public ItemSet Clone()
	{
		return new ItemSet(this);
	}

	public void ExportItems(out IEnumerable<ContractRecord> items)
	{
		items = this.GetItems();
	}
}
