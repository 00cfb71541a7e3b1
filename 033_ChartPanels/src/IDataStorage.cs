using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using OBVENO.DataFeedsCore;
using OBVENO.DataFeedsCore.Database;
using Utils.Common.Logging;

/// <summary>
/// Owns the storage registries and backups; disposing releases the storage.
/// </summary>
internal interface IDataStorage : IEntityFactory, ILoggerSource, IDisposable
{
	IReadOnlyList<IDataFeedBase> GetRegistries();

	IReadOnlyList<string> Backups { get; }

	bool IsInitialized();

	bool IsLoaded();

	string GetDatabasePath();

	bool CanStart();

	bool IsRunning();

	/// <summary>
	/// Typed lookup of one registry; TRegistry must be a class implementing IDataFeedBase.
	/// </summary>
	TRegistry GetRegistry<TRegistry>() where TRegistry : class, IDataFeedBase;

	void Reset();

	/// <summary>
	/// True while the old settings database waits to be moved into the storage.
	/// </summary>
	bool IsMigrationRequired();

	Task InitializeAsync();

	void Start();

	void SetDatabaseManager(IDatabaseManager p0);

	void Stop2();

	Task LoadAsync();

	/// <summary>
	/// Loads state from the backup named by the argument.
	/// </summary>
	Task LoadBackupAsync(string p0);

	void Save();

	void Shutdown();

	void Refresh();

	Task SaveAsync();

	IReadOnlyList<string> GetBackupNames();

	/// <summary>
	/// Restores from the given list of backup names.
	/// </summary>
	Task RestoreAsync(IReadOnlyList<string> p0);

	/// <summary>
	/// Removes the stored data, so the next Reset starts with empty repositories.
	/// </summary>
	Task ClearAsync();
}
