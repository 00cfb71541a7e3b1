/*
 * Keeps per-property validation errors for WPF through INotifyDataErrorInfo. Setters route through
 * DevExpress SetProperty and validate only when the value actually changed. Every mutation path
 * then recomputes HasErrors from the number of stored keys and raises ErrorsChanged for that
 * property. Validators replace a property's errors, SetError replaces them, and AddError merges
 * into them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Controls;
using DevExpress.Mvvm;
using Utils.Common.Logging;
using INotifyDataErrorInfo = System.ComponentModel.INotifyDataErrorInfo;
using DataErrorsChangedEventArgs = System.ComponentModel.DataErrorsChangedEventArgs;
using BrowsableAttribute = System.ComponentModel.BrowsableAttribute;
using EventHandler = System.EventHandler<System.ComponentModel.DataErrorsChangedEventArgs>;

namespace BRARIVIA.Docking.ViewModels
{
	public abstract class NotifyDataErrorInfoViewModel : LoggerSourceViewModelBase, INotifyDataErrorInfo
	{
		/// <summary>
		/// Maps a property name to its current error objects; the key count alone decides
		/// HasErrors.
		/// </summary>
		private readonly IDictionary<string, HashSet<Object>> _bindings;
		private Boolean _hasErrors;
		private EventHandler _errorsChanged;

		protected NotifyDataErrorInfoViewModel()
		{
			_bindings = new Dictionary<string, HashSet<Object>>();
		}

		protected void RaiseErrorsChanged(String propertyName)
		{
			var handler = _errorsChanged;
			if (handler == null) return;
			handler(this, new DataErrorsChangedEventArgs(propertyName));
		}

		protected void SetValidatableProperty<TProperty>(Expression<Func<TProperty>> property, TProperty value, Func<TProperty, ValidationResult> validate)
		{
			// The validation callback runs only when SetProperty accepts a new value, so assigning
			// an equal value keeps the old errors.
			SetProperty(property, value, () => ValidateProperty(property, value, validate));
		}

		protected void SetValidatableProperty<TProperty>(ref TProperty store, TProperty value, Func<TProperty, ValidationResult> validate, Action onChanged = null,
			[CallerMemberName] String propertyName = null)
		{
			SetProperty(ref store, value, propertyName, () =>
			{
				// onChanged runs before validation, so the validator sees any state that the
				// callback updates.
				if (onChanged != null) onChanged();
				ValidateProperty(propertyName, value, validate);
			});
		}

		protected virtual void ValidateProperty<TProperty>(String propertyName, TProperty value, Func<TProperty, ValidationResult> validate)
		{
			// Old errors go first, so a null validator, a null result or a valid result leaves the
			// property error-free.
			_bindings.Remove(propertyName);
			var result = validate == null ? null : validate(value);

			if (result != null)
			{
				if (!result.IsValid)
					BindError(propertyName, new[] { result.ErrorContent }, true);
			}

			HasErrors = _bindings.Count > 0;
			RaiseErrorsChanged(propertyName);
		}

		protected void ValidateProperty<TProperty>(Expression<Func<TProperty>> property, TProperty value, Func<TProperty, ValidationResult> validate)
		{
			var propertyName = GetPropertyName(property);
			ValidateProperty(propertyName, value, validate);
		}

		protected void SetError(String propertyName, IEnumerable errors)
		{
			BindError(propertyName, errors, true);
			// The recompute and the notification run after binding, so handlers calling GetErrors
			// see the new set.
			HasErrors = _bindings.Count > 0;
			RaiseErrorsChanged(propertyName);
		}

		protected void SetError<TProperty>(Expression<Func<TProperty>> property, IEnumerable errors)
		{
			var propertyName = GetPropertyName(property);
			SetError(propertyName, errors);
		}

		protected void AddError(String propertyName, IEnumerable errors)
		{
			// Merges without clearing: {"a"} plus AddError {"b"} gives {"a","b"}, and SetError
			// {"c"} afterwards gives {"c"}.
			BindError(propertyName, errors, false);
			HasErrors = _bindings.Count > 0;
			RaiseErrorsChanged(propertyName);
		}

		protected void ClearError(String propertyName)
		{
			_bindings.Remove(propertyName);
			HasErrors = _bindings.Count > 0;
			RaiseErrorsChanged(propertyName);
		}

		private void BindError(String bindingName, IEnumerable errors, bool clear)
		{
			HashSet<Object> store;

			// For a new key the set is built directly from the errors, so the clear flag only
			// matters for existing keys.
			if (!_bindings.TryGetValue(bindingName, out store))
			{
				// OfType adapts the non-generic sequence to objects and skips null entries.
				_bindings[bindingName] = new HashSet<Object>(errors.OfType<Object>());
				return;
			}

			if (clear) store.Clear();

			foreach (var error in errors)
			{
				// HashSet ignores errors already present, so repeated AddError calls don't
				// duplicate entries.
				store.Add(error);
			}
		}

		[Browsable(false)]
		public Boolean HasErrors
		{
			get { return _hasErrors; }
			// DevExpress SetValue raises PropertyChanged for HasErrors only when the flag actually
			// flips.
			protected set { SetValue(ref _hasErrors, value); }
		}

		public event EventHandler ErrorsChanged
		{
			add
			{
				EventHandler appending, newValue;

				do
				{
					appending = _errorsChanged;
					newValue = (EventHandler)Delegate.Combine(appending, value);
				} while (Interlocked.CompareExchange(ref _errorsChanged, newValue, appending) != appending);
			}
			remove
			{
				EventHandler appending, newValue;

				do
				{
					appending = _errorsChanged;
					newValue = (EventHandler)Delegate.Remove(appending, value);
				} while (Interlocked.CompareExchange(ref _errorsChanged, newValue, appending) != appending);
			}
		}

		public IEnumerable GetErrors(String propertyName)
		{
			HashSet<Object> store;
			// A null name maps to the empty-string key for object-level errors. The method returns
			// null when nothing is stored, and otherwise the live set itself.
			if (!_bindings.TryGetValue(propertyName ?? String.Empty, out store)) return null;
			return store;
		}
	}
}
