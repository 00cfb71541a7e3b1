/*
 * A settings-aware logger node for view models, kept in a tree through ParentLoggerSource and the
 * child list. Setting a parent moves this instance from the old parent's child list to the new
 * one. Renaming or changing the level notifies subscribers of LoggerSettingsChanged. Settings
 * pushed in through SetSourceSettings are kept so that child settings can later be looked up by
 * id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DevExpress.Mvvm;
using Utils.Common;
using Utils.Common.Collections.Synchronized;
using Utils.Common.Logging;
using BrowsableAttribute = System.ComponentModel.BrowsableAttribute;

namespace BRARIVIA.Docking.ViewModels
{
	public class LoggerSourceViewModelBase : ViewModelBase, ILoggerSource, ISettingsSource<LoggerSourceSettings>
	{
		/// <summary>
		/// Children register themselves here when their ParentLoggerSource is set to this instance.
		/// </summary>
		private readonly SyncList<ILoggerSource> _childLoggerSources;
		private ILoggerSource _parentLoggerSource;
		private string _loggerName;
		private LoggingLevel _loggingLevel;
		private LoggerSourceSettings _settings;
		private Guid _loggerId;
		private Action _loggerSettingsChanged;

		protected LoggerSourceViewModelBase()
		{
			_childLoggerSources = new SyncList<ILoggerSource>();
			// Each instance gets a fresh id, so SearchSettingsById matches only settings that
			// carry an id assigned afterwards through the LoggerId setter.
			LoggerId = Guid.NewGuid();
			// The setter runs here, so an override of RaiseLoggingSettingsChanged is called before
			// any derived constructor body.
			LoggerName = GetType().Name;
		}

		[Browsable(false)]
		public Guid LoggerId
		{
			get { return _loggerId; }
			// Changing the id raises no settings-changed notification, unlike the name and level.
			set { _loggerId = value; }
		}

		[Browsable(false)]
		public string LoggerName
		{
			get { return _loggerName; }
			set
			{
				if (_loggerName == value) return;
				_loggerName = value;
				RaiseLoggingSettingsChanged();
			}
		}

		[Browsable(false)]
		public LoggingLevel LoggingLevel
		{
			get { return _loggingLevel; }
			set
			{
				if (_loggingLevel == value) return;
				_loggingLevel = value;
				RaiseLoggingSettingsChanged();
			}
		}

		[Browsable(false)]
		public ILoggerSource ParentLoggerSource
		{
			get { return _parentLoggerSource; }
			set
			{
				// Re-assigning the same parent returns early, so this instance is never added
				// twice to one parent's children.
				if (ReferenceEquals(_parentLoggerSource, value)) return;
				var oldParent = _parentLoggerSource;
				if (oldParent != null) oldParent.ChildLoggerSources.Remove(this);
				_parentLoggerSource = value;
				var newParent = _parentLoggerSource;
				if (newParent != null) newParent.ChildLoggerSources.Add(this);
			}
		}

		[Browsable(false)]
		public ICachedCollection<ILoggerSource> ChildLoggerSources
		{
			get { return _childLoggerSources; }
		}

		void ISettingsSource<LoggerSourceSettings>.SetSourceSettings(LoggerSourceSettings settings)
		{
			if (settings == null) throw new ArgumentNullException("settings");
			_settings = settings;
			// The settings are stored before this call so that SearchSettingsById already sees
			// them.
			Logger.SetSettings(this, settings);
		}

		LoggerSourceSettings ISettingsSource<LoggerSourceSettings>.SearchSettingsById(Guid id)
		{
			// Yields null while no settings have been applied or the settings have no child list,
			// and otherwise the first child whose id matches.
			return _settings?.ChildLoggerSources?.FirstOrDefault(child => child.LoggerId == id);
		}

		[Browsable(false)]
		public event Action LoggerSettingsChanged
		{
			add
			{
				Action appending, newValue;
				// Lock-free subscribe: if another thread swapped the delegate between the read and
				// the exchange, the loop retries with the fresh value.
				do
				{
					appending = _loggerSettingsChanged;
					newValue = (Action)Delegate.Combine(appending, value);
				} while (Interlocked.CompareExchange(ref _loggerSettingsChanged, newValue, appending) != appending);
			}
			remove
			{
				Action appending, newValue;
				do
				{
					appending = _loggerSettingsChanged;
					newValue = (Action)Delegate.Remove(appending, value);
				} while (Interlocked.CompareExchange(ref _loggerSettingsChanged, newValue, appending) != appending);
			}
		}

		protected virtual void RaiseLoggingSettingsChanged()
		{
			// Copying to a local keeps a concurrent unsubscribe from nulling the field between the
			// check and the call.
			var handler = _loggerSettingsChanged;
			if (handler == null) return;
			handler();
		}
	}
}
