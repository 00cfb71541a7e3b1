using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using BRARIVIA.Core.Server;
using Utils.Common;
using Utils.Common.Collections.Synchronized;
using Utils.Common.Logging;
using Utils.Common.Localization;

/// <summary>
/// Caches item types found in *.dll files of one folder; each file's items are kept together so a
/// changed file can be unregistered and loaded again. TL is the base type a class must be
/// assignable to in order to become an item.
/// </summary>
internal abstract class FileBackedCache<T, TL> : EntityRegistryBase<T>, IAsyncItemSource<T>, IItemSource<T>
	where T : IDescribedItem
{
	#region Fields

	private readonly FileSystemWatcher _fileSystemWatcher;
    private readonly string _path;
    private readonly SyncDictionary<string, SyncList<T>> _types;
	private readonly SyncHashSet<string> _eventPaths;
	private Action _changeTypes;

	#endregion

	#region Properties

	/// <summary>
	/// Добавить/Удалить обработчик события
	/// </summary>
	/// <param name="action">обработчик события</param>
    public event Action Loaded
	{
		// Lock-free add: retries the compare-exchange until no other thread swapped the handler in
		// between, so concurrent subscribers are never lost.
		add
		{
			Action eventHandler = _changeTypes, prevHandler;
			do
			{
				prevHandler = eventHandler;
				Action newHandler = (Action)Delegate.Combine(prevHandler, value);
				eventHandler = Interlocked.CompareExchange(ref _changeTypes, newHandler, prevHandler);
			} while (eventHandler != prevHandler);
		}
		remove
		{
			Action eventHandler = _changeTypes, prevHandler, newHandler;
			do
			{
				prevHandler = eventHandler;
				newHandler = (Action)Delegate.Remove(prevHandler, value);
				eventHandler = Interlocked.CompareExchange(ref _changeTypes, newHandler, prevHandler);
			} while (eventHandler != prevHandler);
		}
	}

	#endregion

	#region Constructors

	/// <summary>
	/// Инициализация
	/// </summary>
	/// <param name="path">Путь к папке</param>
	/// <param name="accountInfoProvider">Провайдер учетных записей</param>
	/// <exception cref="ArgumentNullException">path или accountInfoProvider равно null</exception>
	protected FileBackedCache(string path, IAccountInfoProvider accountInfoProvider)
		: base(accountInfoProvider)
	{
		_types = new SyncDictionary<string, SyncList<T>>();
		_eventPaths = new SyncHashSet<string>();
		// The fields above are set before this check, so a null path throws only after they exist.
		if (path == null)
		{
			throw new ArgumentNullException("path");
		}
		_path = path;

		if (!Directory.Exists(_path))
		{
			Directory.CreateDirectory(_path);
		}

        // Only top-level *.dll files are watched; every change kind goes to the same handler,
        // which only records the path.
        _fileSystemWatcher = new FileSystemWatcher(_path, "*.dll");
        _fileSystemWatcher.Changed += FileSystemWatcher_Changed;
		_fileSystemWatcher.Created += FileSystemWatcher_Changed;
		_fileSystemWatcher.Deleted += FileSystemWatcher_Changed;
		_fileSystemWatcher.Renamed += FileSystemWatcher_Changed;
	}

	#endregion

	#region Protected methods

	/// <summary>
	/// Создание инстанца.
	/// </summary>
	/// <param name="type">Тип данных</param>
	/// <param name="smallAssembly">Маленькая сборка</param>
	/// <returns>Инстанц</returns>
	protected abstract T CreateItem(Type type, bool smallAssembly);

	/// <summary>
	/// Действия перед загрузкой типов
	/// </summary>
	/// <param name="exceptions">Коллекция, в которой сохраняются исключения</param>
	protected abstract void BeforeLoad(ICollection<Exception> exceptions);

	/// <summary>
	/// Перезагрузить информацию об источниках
	/// </summary>
	/// <returns></returns>
	public Task ReloadAsync()
	{
		try
		{
			// Events are suspended while reloading so files written by the load itself do not
			// queue new paths; the finally re-enables them even when loading throws.
			_fileSystemWatcher.EnableRaisingEvents = false;

			// Unregistering must run before loading, while _eventPaths still holds the changed
			// files; loading clears that set.
			ChangeType();
			Task ret = ReloadLocalAsync();
			return ret;
		}
		finally
		{
			_fileSystemWatcher.EnableRaisingEvents = true;
		}
	}

	/// <summary>
	/// Действия после первоначальной загрузки
	/// </summary>
	protected virtual void AfterLoad()
	{
	}

	/// <summary>
	/// Выполнение инициализации в асинхронном режиме 
    /// </summary>
	/// <returns></returns>
    protected override async Task InitializeAsync()
	{
		// Subscribed before the first load so dependencies of plug-in assemblies can be resolved
		// while their types are read.
		AppDomain.CurrentDomain.AssemblyResolve += OnCurrentDomainAssemblyResolve;
		try
		{
			_fileSystemWatcher.EnableRaisingEvents = false;
			await ReloadLocalAsync();
			AfterLoad();
		}
		finally
		{
			_fileSystemWatcher.EnableRaisingEvents = true;
		}
	}

	/// <summary>
	/// Обработка типов, найденных в указанном источнике
	/// </summary>
	/// <param name="typesPath">Папка с типами</param>
	/// <param name="searchPattern">Шаблон для поиска</param>
	/// <param name="inMemory">Признак загрузки сборки в память</param>
	/// <param name="isSmallAssembly">Признак маленькой сборки</param>
	/// <param name="exceptions">Коллекция, в которой сохраняются исключения</param>
	protected void LoadDirectory(string typesPath, string searchPattern, bool inMemory, bool isSmallAssembly, ICollection<Exception> exceptions)
	{
		// Subfolders are not searched here; satellite resource assemblies in culture subfolders
		// are found by the resolve handler instead.
		string[] files = Directory.GetFiles(typesPath, searchPattern, SearchOption.TopDirectoryOnly);
		foreach (string fileName in files)
		{
			LoadAssembly(fileName, inMemory, isSmallAssembly, exceptions);
		}
	}

	/// <summary>
	/// Загрузка типов, найденных в указанной борке
	/// </summary>
	/// <param name="fileName">Файл с типами</param>
	/// <param name="inMemory">Признак загрузки сборки в память</param>
	/// <param name="isSmallAssembly">Признак маленькой сборки</param>
	/// <param name="exceptions">Коллекция, в которой сохраняются исключения</param>
	protected void LoadAssembly(string fileName, bool inMemory, bool isSmallAssembly, ICollection<Exception> exceptions)
	{
		Assembly assembly = default(Assembly);
		try
		{
			assembly = GetAssemblyFromFile(fileName, inMemory);
			LoadTypes(fileName, assembly, isSmallAssembly);
		}
		catch (ReflectionTypeLoadException ex)
		{
			LogTypeLoaderException(fileName, ex);
		}
		catch (Exception ex)
		{
			exceptions.Add(ex);
			LoggerHelper.LogError(this, "Source " + fileName + " not loaded", ex, true);
		}
	}

	/// <summary>
	/// Обработка сборки, найденных в указанной сборке
	/// </summary>
	/// <param name="assemblyPath">Сборка с типами</param>
	/// <param name="assembly">Файл с типами</param>
	/// <param name="isSmallAssembly">Признак маленькой сборки</param>
	protected void LoadTypes(string assemblyPath, Assembly assembly, bool isSmallAssembly)
	{
		Type[] exportedTypes = assembly.GetTypes();
		// Only concrete classes can become items; abstract types and interfaces are skipped.
		foreach (Type l in exportedTypes.Where(t => typeof(TL).IsAssignableFrom(t)
												&& !t.IsAbstract && !t.IsInterface).ToArray())
		{
			AddItemType(assemblyPath, l, isSmallAssembly);
		}
	}

	#endregion

	#region Private methods

	private Task ReloadLocalAsync()
	{
		var exceptions = new List<Exception>();
		BeforeLoad(exceptions);

		// With no recorded events everything in the folder is loaded; otherwise only the files
		// that changed.
		if (_eventPaths.Count == 0)
		{
			LoadDirectory(_path, "*.dll", true, true, exceptions);
		}
		else
		{
			LoadPathOfEvent(exceptions);
		}

		if (exceptions.Count != 0)
		{
			// Loading has already finished; failures are reported through a faulted task, not
			// thrown from the call.
			return Task.FromException(new AggregateException(exceptions));
		}

		return Task.FromResult<object>(null);
	}

	private void LoadPathOfEvent(ICollection<Exception> exceptions)
	{
		foreach (string filePath in _eventPaths.Cache)
		{
			// Deleted or renamed-away files are skipped, so their items stay unregistered.
			if (File.Exists(filePath))
			{
				LoadAssembly(filePath, true, true, exceptions);
			}
		}
		_eventPaths.Clear();
	}

	private void ChangeType()
	{
		foreach (string fileName in _eventPaths.Cache)
		{
			// GetOrAdd leaves an empty list for a path never loaded; the old items stay in the
			// list after being unregistered.
			foreach (T itemType in _types.GetOrAdd(fileName, k => new SyncList<T>()))
			{
				Unregister(itemType, false);
			}
		}
	}

	private void AddItemType(string fileName, Type type, bool smallAssembly)
	{
		T item = CreateItem(type, smallAssembly);
		_types.GetOrAdd(fileName, k => new SyncList<T>()).Add(item);
		Register(item, true);
	}

	private void FileSystemWatcher_Changed(object sender, FileSystemEventArgs e)
    {
		LoggerHelper.LogInfo(this, "File event - {event} {filename}", e.ChangeType, e.FullPath);
		// Loaded is raised only the first time a path is recorded; repeated events for the same
		// file before a reload stay silent.
		if (_eventPaths.Add(e.FullPath))
        {
			Action resetEventHandler = _changeTypes;
			resetEventHandler?.Invoke();
		}
	}

    private void LogTypeLoaderException(string fileName, ReflectionTypeLoadException ex)
    {
        LoggerHelper.LogError(this, L.GetString("DataSourceLib_TypeLoadError"), fileName,
            Environment.NewLine, ex, String.Join(Environment.NewLine, ex.LoaderExceptions.Select(x => x.ToString())));
    }

    private static Assembly GetAssemblyFromFile(string fileName, bool inMemory)
	{
		// Loading from bytes does not keep the file locked, so the folder's dlls can be replaced
		// while the program runs.
		return inMemory ? Assembly.Load(File.ReadAllBytes(fileName)) : Assembly.LoadFrom(fileName);
	}

	/// <summary>
	/// Find the assembly on AppDomain
	/// </summary>
	/// <param name="sender">Sender</param>
	/// <param name="args">Arguments</param>
	/// <returns>Assembly</returns>
    private Assembly OnCurrentDomainAssemblyResolve(object sender, ResolveEventArgs args)
	{
		var domain = (AppDomain)sender;
		try
		{
			AssemblyName name = new AssemblyName(args.Name);
			// Matched by simple name only, so an already loaded assembly of any version is
			// returned.
			Assembly foundAssembly = domain.GetAssemblies().FirstOrDefault(_ => _.GetName().Name == name.Name);
			if (foundAssembly != null)
			{
				return foundAssembly;
			}

			if (args.Name.Contains(".resource"))
			{
				// Resource assemblies are looked up as <folder>/<culture>/<name>.dll.
				string filename = Path.Combine(_path, name.CultureName, name.Name + ".dll");
				if (File.Exists(filename))
				{
					return GetAssemblyFromFile(filename, true);
				}
			}

            return null;
		}
		catch
		{
			return null;
		}
	}

	#endregion
}
