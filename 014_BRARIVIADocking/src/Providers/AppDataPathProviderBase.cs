using System.Collections.Generic;
using System.IO;

namespace BRARIVIA.Docking.Providers
{
    /// <summary>
    /// Поставщик путей AppData
    /// </summary>
    public abstract class AppDataPathProviderBase<TKey> : IAppDataPathProvider<TKey>
    {
        /// <summary>
        /// Пути
        /// </summary>
        private readonly System.Lazy<IDictionary<TKey, string>> paths;

        /// <summary>
        /// Конструктор - создаёт экземпляр типа <see cref="AppDataPathProviderBase{TKey}"/>
        /// </summary>
        protected AppDataPathProviderBase()
        {
            // The map is loaded on first access, not here, because the constructor calls the
            // abstract LoadPaths only lazily. This lets derived fields be initialized before it
            // runs.
            this.paths = new System.Lazy<IDictionary<TKey, string>>(this.LoadPaths);
        }

        /// <summary>
        /// Возвращает ключ корневой папки
        /// </summary>
        /// <returns>Возвращает ключ корневой папки</returns>
        protected abstract TKey GetRootKey();

        /// <summary>
        /// Возвращает путь в целевой папке из конфигурационного файла
        /// </summary>
        /// <param name="folder">Ключ папки</param>
        /// <param name="isFullPath">Флаг полного пути</param>
        /// <returns>Путь</returns>
        public string GetPath(TKey folder, bool isFullPath)
        {
            //полный путь
            string path = this.TryGetPath(folder);
            // A rooted mapping is returned as is even when isFullPath is false. For example, a
            // mapping to "C:\Data\Logs" is returned unchanged.
            if(Path.IsPathRooted(path))
            {
                return path;
            }

            //относительный путь
            if(isFullPath == false)
            {
                // The relative value is returned unchanged, e.g. "Layouts".
                return path;
            }

            //соединяем с корневым каталогом
            return Path.Combine(this.GetRootPath(), path);
        }

        /// <summary>
        /// Возвращает полный путь до файла заданной папки
        /// </summary>
        /// <param name="folder">Папка</param>
        /// <param name="file">Файл</param>
        /// <param name="isFullPath">Флаг полного пути</param>
        /// <returns>Полный путь до файла</returns>
        public string GetPath(TKey folder, string file, bool isFullPath)
        {
            // For example, a folder "C:\Data\Layouts" and the file "a.xml" give
            // "C:\Data\Layouts\a.xml". A rooted file replaces the folder part entirely.
            return Path.Combine(this.GetPath(folder, isFullPath), file);
        }

        /// <summary>
        /// Возвращает путь к корневой папке данных
        /// </summary>
        /// <returns>Путь к корневой папке данных</returns>
        protected string GetRootPath()
        {
            // false is passed so the root is not combined with itself, which would recurse. A
            // relative root makes every full path relative too.
            return this.GetPath(this.GetRootKey(), false);
        }

        /// <summary>
        /// Возвращает путь к папке данных из конфигурационного файла. 
        /// Если соответствие не найдено, то возвращает ключ на основу которого сформировано значение.
        /// </summary>
        /// <param name="folder">Папка</param>
        /// <returns>Путь к папке данных</returns>
        protected string TryGetPath(TKey folder)
        {
            string path;
            // An unmapped key falls back to its own ToString(). For example, a key Layouts with no
            // entry yields the path "Layouts".
            return this.paths.Value.TryGetValue(folder, out path) ?
                path :
                folder.ToString();
        }

        /// <summary>
        /// This is called at most once, on first access to a path.
        /// </summary>
        protected abstract IDictionary<TKey, string> LoadPaths();
    }
}
