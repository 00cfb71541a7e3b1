using System;
using System.Collections.Generic;
using System.Linq;
using BRARIVIA.Docking.DXSerialization;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.Factories;
using BRARIVIA.Docking.Settings;
using BRARIVIA.Localization;
using Utils.Common;
using Utils.Common.Logging;
using Utils.Common.Serialization;
using Utils.Common.Settings;
using Utils.Common.Settings.Exceptions;

namespace BRARIVIA.Docking.Providers
{
    /// <summary>
    /// Поставщик данных пространства приложения
    /// </summary>
    public abstract class WorkspaceProvider : IWorkspaceProvider
    {
        /// <summary>
        /// Правила работы с настройками
        /// </summary>
        private readonly SettingsGroup mainSettingsGroup;

        /// <summary>
        /// Правила работы с настройками резервных копий
        /// </summary>
        private readonly SettingsGroup backupSettingsGroup;

        /// <summary>
        /// Объект - разбиратель пространств приложения
        /// </summary>
        private readonly IXtraDocumentParser parser = null;

        /// <summary>
        /// Данные пространства по умолчанию
        /// </summary>
        private readonly byte[] defaultWorkspace;

        /// <summary>
        /// Проверяет пространство приложения на наличие проблем
        /// </summary>
        /// <param name="workspace">Пространство приложения</param>
        /// <returns>Возвращает найденные проблемы пространства приложения</returns>
        public abstract WorkspaceProblems CheckWorkspace(WorkspaceSettings workspace);

        /// <summary>
        /// Инициализирует экземпляр <c>WorkspaceProvider</c>
        /// </summary>
        /// <param name="settingsGroup">Правила работы с настройками</param>
        /// <param name="parser">Объект - разбиратель пространств приложения</param>
        /// <param name="defaultWorkspace">Данные пространства по умолчанию</param>
        public WorkspaceProvider(SettingsGroup settingsGroup, IXtraDocumentParser parser, byte[] defaultWorkspace)
        {
            if (settingsGroup == null)
            {
                throw new ArgumentNullException(nameof(settingsGroup));
            }

            if (parser == null)
            {
                throw new ArgumentNullException(nameof(parser));
            }

            this.mainSettingsGroup = settingsGroup;
            // Backups live in a subgroup of the main settings and are keyed by the same workspace
            // names.
            this.backupSettingsGroup = settingsGroup.GetSubGroup("Backups", "Backup");
            this.parser = parser;
            // The template may be null. CreateNewWorkspace then builds the workspace in code.
            this.defaultWorkspace = defaultWorkspace;
        }

        /// <summary>
        /// Переназначает устаревшие идентификаторы макетов на актуальные
        /// </summary>
        /// <param name="oldLayouts">Старые макеты</param>
        /// <param name="newLayouts">Новые макеты</param>
        /// <returns>Возвращает словарь связей</returns>
        private IDictionary<string, string> ReconnectLayouts(ICollection<LayoutSettings> oldLayouts, IEnumerable<LayoutSettings> newLayouts)
        {
            var result = new Dictionary<string, string>();

            /*
             * Устанавливаем в качестве главного макета этого пространства, тот, который активен
             */
            LayoutSettings mainLayout = oldLayouts.FirstOrDefault(c => c.IsActive);

            /*
             * Для каждого из новых макетов
             */
            foreach (LayoutSettings newLayout in newLayouts)
            {
                // A main layout from the secondary is mapped onto the primary's active layout
                // instead of being added. With no active layout, it is matched by name like any
                // other layout.
                if (newLayout.IsMain && mainLayout is not null)
                {
                    result.Add(newLayout.Id, mainLayout.Id);
                }
                else
                {
                    /*
                     * Ищем макет с таким же названием, как у старого
                     */
                    LayoutSettings existedLayout = oldLayouts.FirstOrDefault(c => c.Name == newLayout.Name);

                    /*
                     * Если такой макет не найден
                     */
                    if (existedLayout == null)
                    {
                        /*
                         * Обновляем идентификатор макета и добавляем его в пространство
                         */
                        string oldId = newLayout.Id;

                        newLayout.Id = Guid.NewGuid().ToString("N");

                        // The map goes from the secondary id to the id that is now in the merged
                        // workspace. A repeated source id makes Add throw.
                        oldLayouts.Add(newLayout);
                        result.Add(oldId, newLayout.Id);
                    }
                    else
                    {
                        /*
                         * Иначе переназначаем идентификатор существующего макета
                         */
                        result.Add(newLayout.Id, existedLayout.Id);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Десериализует данные пространства
        /// </summary>
        /// <param name="value">Данные пространства</param>
        /// <returns>Возвращает пространство приложения</returns>
        private WorkspaceSettings DeserializeWorkspaceData(byte[] value)
        {
            try
            {
                var workspace = this.mainSettingsGroup.Serializer.Deserialize<WorkspaceSettings>(value);

                // Only the template's window and panel data are kept. The name and layouts are
                // replaced so every new workspace starts with a single main, active layout that
                // has a fresh id.
                workspace.Name = Strings.DontLoadedWorkspace;

                workspace.Layouts = new List<LayoutSettings>
                {
                    new()
                    {
                        Id = Guid.NewGuid().ToString("N"),
                        Name = Strings.DefaultLayoutName,
                        IsMain = true,
                        IsActive = true
                    }
                };

                return workspace;
            }
            catch (Exception ex)
            {
                // If the template cannot be read, the new workspace is built from scratch instead
                // of the error reaching the caller.
                LoggerHelper.LogError(this, "Error when deserializing default asset data", ex, true);

                return this.GetDefaultWorkspace();
            }
        }

        /// <summary>
        /// Получает пространство приложения по умолчанию
        /// </summary>
        /// <returns>Возвращает пространство приложения по умолчанию</returns>
        private WorkspaceSettings GetDefaultWorkspace()
        {
            var workspace = new WorkspaceSettings
            {
                Name = Strings.DontLoadedWorkspace
            };

            workspace.Layouts.Add(new LayoutSettings
            {
                Id = Guid.NewGuid().ToString("N"),
                Name = Strings.DefaultLayoutName,
                IsMain = true,
                IsActive = true
            });

            return workspace;
        }

        /// <summary>
        /// Used for listing, so one broken workspace is logged and returned as null instead of
        /// failing the whole list. As in Get, the stored data passes through PrepareData.
        /// </summary>
        private WorkspaceSettings Deserialize(string name)
        {
            try
            {
                var workspace = this.mainSettingsGroup.Load<WorkspaceSettings>(name, prepareData: PrepareData);

                workspace.Name = name;

                return workspace;
            }
            catch (Exception ex)
            {
                string message = $"Workspace '{name}' contains invalid data";

                LoggerHelper.LogError(this, message, ex, true);

                return null;
            }
        }

        /// <summary>
        /// Получает пространство приложения по его названию
        /// </summary>
        /// <param name="name">Название пространства приложения</param>
        /// <returns>Возвращает пространство приложения</returns>
        public WorkspaceSettings Get(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }

            // The stored data passes through PrepareData before deserializing. The name is then
            // set from the storage key rather than from the stored data.
            var workspace = this.mainSettingsGroup.Load<WorkspaceSettings>(name, prepareData: PrepareData);

            workspace.Name = name;

            return workspace;
        }

        /// <summary>
        /// Сохраняет пространство приложения
        /// </summary>
        /// <param name="model">Пространство приложения</param>
        public void Save(WorkspaceSettings model)
        {
            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }

            this.mainSettingsGroup.Save(model.Name, model);

            this.OnSaved(model);
        }

        /// <summary>
        /// Удаляет пространство приложения
        /// </summary>
        /// <param name="name">Название пространства приложения</param>
        public void Delete(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }

            this.mainSettingsGroup.Delete(name);
        }

        /// <summary>
        /// Получает список пространств приложения
        /// </summary>
        /// <returns>Возвращает список пространств приложения</returns>
        public virtual IEnumerable<WorkspaceSettings> GetList()
        {
            // The entries can be null for workspaces whose data could not be read.
            List<WorkspaceSettings> list = this.mainSettingsGroup.GetNames().Select(this.Deserialize).ToList();

            return list;
        }

        /// <summary>
        /// Получает список названий пространств приложения
        /// </summary>
        /// <returns>Возвращает список названий пространств приложения</returns>
        public virtual IEnumerable<string> GetNames()
        {
            IEnumerable<string> list = this.mainSettingsGroup.GetNames();

            return list;
        }

        /// <summary>
        /// Определяет наличие пространства приложения
        /// </summary>
        /// <param name="name">Название пространства приложения</param>
        /// <returns>Возвращает <c>true</c>, если пространство приложения существует, иначе <c>false</c></returns>
        public bool Exists(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }

            bool exists = this.mainSettingsGroup.GetNames().Contains(name);

            return exists;
        }

        /// <summary>
        /// Создает новое пространство приложения
        /// </summary>
        /// <returns>Возвращает новое пространство приложения</returns>
        public WorkspaceSettings CreateNewWorkspace()
        {
            WorkspaceSettings workspace = null;

            try
            {
                WorkspaceSettings templateWorkspace = this.defaultWorkspace != null ? this.DeserializeWorkspaceData(this.defaultWorkspace) : this.GetDefaultWorkspace();

                workspace = templateWorkspace;
            }
            catch (Exception ex)
            {
                LoggerHelper.LogError(this, "An exception occurred while creating a new workspace from a templatе", ex, true);

                workspace = this.GetDefaultWorkspace();
            }

            return workspace;
        }

        /// <summary>
        /// Экспортирует пространство приложения
        /// </summary>
        /// <param name="model">Пространство приложения</param>
        /// <returns>Возвращает экспортированное пространство приложения</returns>
        public string Export(WorkspaceSettings model)
        {
            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }

            string data = this.mainSettingsGroup.Serializer.Serialize(model).GetString();

            return data;
        }

        /// <summary>
        /// Импортирует пространство приложения
        /// </summary>
        /// <param name="data">Экспортированные данные пространства приложения</param>
        /// <returns>Возвращает импортированное пространство приложения</returns>
        public WorkspaceSettings Import(string data)
        {
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            WorkspaceSettings workspace = this.mainSettingsGroup.Serializer.Deserialize<WorkspaceSettings>(data.ToBytes());

            return workspace;
        }

        /// <summary>
        /// Исправляет названия пространств приложения
        /// </summary>
        public void FixNames()
        {
            foreach (string name in this.mainSettingsGroup.GetNames())
            {
                // Only the stored name is read. A workspace whose stored name is set and differs
                // from its key is saved again under that name.
                WorkspaceSwitcher switcher = this.mainSettingsGroup.Load<WorkspaceSwitcher>(name, () => new WorkspaceSwitcher());

                string actualName = switcher.Name;

                if (!actualName.IsNullOrWhiteSpace() && name != actualName)
                {
                    // The save comes before the delete, so a failed save leaves the old entry in
                    // place. The full workspace data is carried into the new entry.
                    var workspace = this.mainSettingsGroup.Load<WorkspaceSettings>(name, prepareData: PrepareData);
                    this.mainSettingsGroup.Save(actualName, workspace);
                    this.mainSettingsGroup.Delete(name);
                }
            }
        }

        /// <summary>
        /// Объединяет пространства приложения
        /// </summary>
        /// <param name="primary">Пространство приложения, в которое будет произведено объединение</param>
        /// <param name="secondary">Пространство приложения, которое будет объединено</param>
        public WorkspaceSettings Merge(WorkspaceSettings primary, WorkspaceSettings secondary)
        {
            if (primary == null)
            {
                throw new ArgumentNullException(nameof(primary));
            }

            if (secondary == null)
            {
                throw new ArgumentNullException(nameof(secondary));
            }

            /*
             * Создаем копию целевого пространства
             */
            var merged = new WorkspaceSettings
            {
                Name = primary.Name,
                WindowMaximizedRect = primary.WindowMaximizedRect,
                WindowNormalRect = primary.WindowNormalRect,
                WindowStartupLocation = primary.WindowStartupLocation,
                WindowState = primary.WindowState,
                WindowTopmost = primary.WindowTopmost,
                SinglePanels = primary.SinglePanels.ToList(),
                ExtendedParameters = primary.ExtendedParameters.ToArray(),
                Layouts = primary.Layouts.ToList(),
                Panels = primary.Panels.ToList()
            };

            /* Заменяем ложные макеты в секции панелей целевого пространства, реальными макетами */
            IDictionary<string, string> mereged2Input = this.ReconnectLayouts(merged.Layouts, secondary.Layouts);

            /*
             * Находим активный макет пространства
             */
            LayoutSettings originalMainLayout = merged.Layouts.FirstOrDefault(c => c.IsActive);

            /*
             * Находим главный макет пространства
             */
            LayoutSettings mainLayout2Remove = merged.Layouts.FirstOrDefault(c => c.IsMain);

            /*
             * Если в пространстве макетов
             */
            if (merged.Layouts.Count > 1)
            {
                /*
                 * Удаляем привязку панелей к главному макету в целевом пространстве
                 */
                foreach (PanelSettings panel in merged.Panels.Where(c => c.LayoutId == mainLayout2Remove?.Id))
                {
                    panel.LayoutId = null;
                    panel.IsVisible = true;
                }

                merged.Layouts.Remove(mainLayout2Remove);
            }

            XtraDocument xtraDocument1 = this.parser.FromString(primary.LayoutString);

            // Every panel taken from the secondary workspace is attached under this main frame.
            // Only the primary document is written back into the merged result.
            XtraProperty mainFrame1 = this.parser.FindPropertyByName(xtraDocument1, PropertyNames.MainFrame);

            XtraDocument xtraDocument2 = this.parser.FromString(secondary.LayoutString);

            var clones = new Dictionary<string, XtraProperty>();


            /*
             * Если целевое пространство имеет главный макет
             */
            if (originalMainLayout?.IsMain ?? false)
            {
                // Привязываем к нему панели, скопированного пространства

                LayoutSettings mergedMainLayout = merged.Layouts.FirstOrDefault(c => c.IsActive);

                if (mergedMainLayout is not null)
                {
                    foreach (PanelSettings panel in merged.Panels.Where(c => c.LayoutId == originalMainLayout.Id))
                    {
                        panel.LayoutId = mergedMainLayout.Id;
                    }
                }
            }

            // The secondary's panels are changed in place and then added to the merged workspace.
            foreach (PanelSettings panel in secondary.Panels)
            {
                /*
                 * Присваиваем новый идентификатор панели
                 */
                panel.Id = Guid.NewGuid().ToString("N");

                /*
                 * Изменяем идентификатор макета панели, если этот макет входит в список новых макетов
                 */
                if (!panel.LayoutId.IsNullOrEmpty() && mereged2Input.TryGetValue(panel.LayoutId, out string newMerged2InputId))
                {
                    panel.LayoutId = newMerged2InputId;
                }

                XtraProperty oldPanelProperty = this.parser.FindPropertyByObjectName(xtraDocument2, panel.Name);

                // The walk upward from the panel stops at a layout control, at the main frame
                // reference, or at an element with no parent reference. The path collects the
                // containers that must come along with the panel.
                XtraPropertySearchResult pathToOldPanelInstance = this.parser.FindParent(xtraDocument2, oldPanelProperty, p => p[PropertyNames.Type] == PropertyValues.DevExpressXtraLayout || p[PropertyNames.Ref] == PanelViewModelFactory.ToTargetName(MainWindowRegions.MainFrame) || p[PropertyNames.Ref].IsNullOrWhiteSpace());

                /*
                 * Если панель в копии имеет свойство DevExpress.XtraLayout.LayoutControlItem, то копируем истинное свойство, чтобы взять имя контейнера
                 */
                if (pathToOldPanelInstance.Exists)
                {
                    foreach (KeyValuePair<string, XtraProperty> keyValuePair in pathToOldPanelInstance.Path)
                    {
                        // The panel itself, the main frame and containers already cloned for an
                        // earlier panel are skipped. Panels that share a container therefore share
                        // one clone of it.
                        if (keyValuePair.Key != oldPanelProperty[PropertyNames.Number]
                            && keyValuePair.Key != PanelViewModelFactory.ToTargetName(MainWindowRegions.MainFrame)
                            && !clones.ContainsKey(keyValuePair.Key))
                        {
                            XtraProperty newElement = keyValuePair.Value.Clone();

                            // Each clone gets a new object name of its type followed by a fresh
                            // GUID, so it cannot collide with names already in the primary
                            // document.
                            newElement[PropertyNames.Number] = $"{newElement[PropertyNames.Type]}{Guid.NewGuid():N}";

                            clones.Add(keyValuePair.Key, newElement);

                            // A clone with no parent reference that is not a layout control is
                            // renamed to the fixed layout item name and is not added to the main
                            // frame. Every other clone becomes a child of the primary main frame.
                            if (newElement[PropertyNames.Ref].IsNullOrWhiteSpace() && newElement[PropertyNames.Type] != PropertyValues.DevExpressXtraLayout)
                            {
                                newElement[PropertyNames.Number] = "DevExpress.XtraLayout.LayoutControlItem";
                            }
                            else
                            {
                                mainFrame1.Children.Add(newElement);
                                this.parser.ReindexForItems(mainFrame1);
                            }
                        }
                    }

                    // This second pass runs only after all clones on the path exist. Each clone's
                    // parent reference can then be pointed at the clone of its parent rather than
                    // at the element in the secondary document.
                    foreach (KeyValuePair<string, XtraProperty> keyValuePair in pathToOldPanelInstance.Path)
                    {
                        if (clones.ContainsKey(keyValuePair.Key))
                        {
                            XtraProperty newElement = clones[keyValuePair.Key];

                            if (newElement[PropertyNames.Type] != PropertyValues.DevExpressXtraLayout)
                            {
                                if (clones.ContainsKey(newElement[PropertyNames.Ref]))
                                {
                                    newElement[PropertyNames.Ref] = clones[newElement[PropertyNames.Ref]][PropertyNames.Number];
                                }
                            }
                        }
                    }
                }

                {
                    // If the panel's parent was cloned, the panel is re-parented onto that clone.
                    // Otherwise it keeps its old reference.
                    if (clones.TryGetValue(oldPanelProperty[PropertyNames.Ref], out XtraProperty newProperty))
                    {
                        oldPanelProperty[PropertyNames.Ref] = newProperty[PropertyNames.Number];
                    }

                    // The object name is built from the new panel id. The layout element and the
                    // panel settings keep the same name, which later lookups by object name depend
                    // on.
                    string newObjectName = $"{PropertyValues.DevExpressXtraDockXtraPanel}{panel.Id}";

                    oldPanelProperty[PropertyNames.Number] = newObjectName;
                    panel.Name = newObjectName;

                    // The panel element is moved out of the secondary document into the primary
                    // main frame. Items are reindexed after every insertion so their indices stay
                    // in sequence.
                    mainFrame1.Children.Add(oldPanelProperty);
                    this.parser.ReindexForItems(mainFrame1);

                    merged.Panels.Add(panel);
                }

            }

            /*
             * Устанавливаем пространство с добавленными панелями
             */
            merged.LayoutString = this.parser.ConvertToString(xtraDocument1);

            return merged;
        }

        /// <summary>
        /// Получает резервную копию пространства приложения
        /// </summary>
        /// <param name="name">Название пространства приложения</param>
        /// <returns>Возвращает резервную копию пространства приложения</returns>
        public WorkspaceSettings GetBackup(string name)
        {
            WorkspaceSettings backup = this.backupSettingsGroup.Load<WorkspaceSettings>(name);

            return backup;
        }

        /// <summary>
        /// Создает резервную копию пространства приложения
        /// </summary>
        /// <param name="name">Название пространства приложения</param>
        /// <returns>Возвращает <c>true</c>, если резервная копия создана, иначе <c>false</c></returns>
        public bool TryCreateBackup(string name)
        {
            try
            {
                // A missing workspace yields null here, and false is returned instead of an empty
                // backup being written.
                WorkspaceSettings original = this.mainSettingsGroup.Load<WorkspaceSettings>(name, () => null, prepareData: PrepareData);

                if (original == null)
                {
                    return false;
                }

                /*
                 * Сохраняем макет в каталог резервных копий
                 */
                this.backupSettingsGroup.Save(name, original);

                return true;
            }
            catch (Exception ex)
            {
                LoggerHelper.LogError(this, "An error occurred while trying to backup a workspace ", ex, true);

                return false;
            }
        }

        /// <summary>
        /// Пытается восстановить пространство приложения из резервной копии
        /// </summary>
        /// <param name="name">Название пространства приложения</param>
        /// <returns>Возвращает <c>true</c>, если восстановление успешно выполнено, иначе <c>false</c></returns>
        public bool TryRestore(string name)
        {
            try
            {
                // The backup is saved under the same name in the main group and replaces any
                // current workspace with that name.
                WorkspaceSettings backup = this.backupSettingsGroup.Load<WorkspaceSettings>(name, () => null);

                if (backup == null)
                {
                    return false;
                }

                /*
                 * Сохраняем макет в текущий каталог
                 */
                this.mainSettingsGroup.Save(name, backup);

                return true;
            }
            catch (Exception ex)
            {
                LoggerHelper.LogError(this, "When restoring the workspace, an error occurred ", ex, true);

                return false;
            }
        }

        /// <summary>
        /// Определяет наличие резервной копии пространства приложения
        /// </summary>
        /// <param name="name">Название пространства приложения</param>
        /// <returns>Возвращает <c>true</c>, если резервная копия существует, иначе <c>false</c></returns>
        public bool ExistsBackup(string name)
        {
            bool exists = this.backupSettingsGroup.GetNames().Contains(name);

            return exists;
        }

        /// <summary>
        /// Обрабатывает событие успешного сохранения настроек
        /// </summary>
        /// <param name="model">Пространство приложения</param>
        protected virtual void OnSaved(WorkspaceSettings model)
        {
        }

        /// <summary>
        /// Подготавливает данные
        /// </summary>
        /// <param name="value">Данные</param>
        /// <returns>Возвращает подготовленные данные</returns>
        static string PrepareData(string value)
        {
            // Empty or whitespace input is passed through. Non-empty input that is not JSON is
            // rejected before any namespace fixing is done.
            if (!value.IsNullOrWhiteSpace() && !value.IsValidJson())
            {
                throw new SettingsDeserializationException("Values to be deserialized are not in JSON format.");
            }

            return value.FixStrategiesNamespaces();
        }

        /// <summary>
        /// Данные для определения актуального названия пространства приложения
        /// </summary>
        private sealed class WorkspaceSwitcher
        {
            /// <summary>
            /// Название пространства приложения
            /// </summary>
            public string Name { get; set; }
        }
    }
}
