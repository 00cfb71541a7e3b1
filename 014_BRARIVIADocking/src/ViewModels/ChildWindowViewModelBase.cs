using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using DevExpress.Mvvm;
using BRARIVIA.Docking.Extensions;
using Utils.Xaml.Localization;

namespace BRARIVIA.Docking.ViewModels
{
  /// <summary>
  /// Базовый класс для ViewModel окна какой-либо функции
  /// </summary>
  public abstract class ChildWindowViewModelBase : ViewModelBase, IWithDefaultDialogSize, ISupportInitializeAsync
  {
    /// <summary>
    /// Title is typed as object so a view can bind either plain text or other content.
    /// </summary>
    private object title;
    private Size defaultDialogSize;
    private LocalizationProvider localizationProvider;

    /// <summary>
    /// Every dialog gets a default size of 500 by 400, which derived view models may overwrite
    /// after construction.
    /// </summary>
    protected ChildWindowViewModelBase()
    {
      DefaultDialogSize = new Size(500, 400);
      // The closing command is created once and kept in a readonly field, so the view always binds
      // to the same instance.
      closingCommand = new DelegateCommand<CancelEventArgs>(OnClosing);
    }
    
    /// <summary>
    /// Заголовок
    /// </summary>
    public object Title
    {
      get => title;
      set => SetValue(ref title, value);
    }

    /// <summary>
    /// Размер окна по умолчанию. Если OwnerWindow не установлен, то используется размер окна по умолчанию. 
    /// Например, в OpenViewModelBase.OnCreated устанавливается размер окна в зависимотси от типа открываемой 
    /// формы и его можно переопределить, вручную установив размер диалогового окна (с сохранением родительского значения)
    /// </summary>
    public Size DefaultDialogSize
    {
      get => defaultDialogSize;
      set => SetValue(ref defaultDialogSize, value);
    }

    /// <summary>
    /// Поставщик локализации
    /// </summary>
    protected LocalizationProvider LocalizationProvider => localizationProvider;

    #region Инициализация

    /// <summary>
    /// Вызывается для установки "environment" свойств во время выполнения на основе IDocumentManagerService.AssociatedService
    /// </summary>
    protected override void OnInitializeInRuntime()
    {
      base.OnInitializeInRuntime();
      // The localization provider only becomes available here, in runtime initialization; before
      // that LocalizationProvider is null.
      localizationProvider = this.Resolve<LocalizationProvider>();
      // This subscription holds the view model alive through the provider until OnClosing removes
      // it; each subscribe must be matched by that one unsubscribe.
      localizationProvider.CultureChanged += OnCultureChanged;
    }

    /// <summary>
    /// Called on every culture change between runtime initialization and closing; override it to
    /// refresh localized text.
    /// </summary>
    protected virtual void OnCultureChanged()
    {
    }

    public bool IsInitialized { get; private set; }

    /// <summary>
    /// Вызывает метод-обработчик OnInitialize, если он не был вызван для текущего экземпляра модели представления
    /// </summary>
    public async Task InitializeAsync()
    {
      // The flag is set only after OnInitializeAsync completes, so if it throws, the next call
      // runs setup again. Two overlapping calls made before the first one finishes will both run
      // it.
      if (!IsInitialized)
      {
        await OnInitializeAsync();

        IsInitialized = true;
      }
    }

    /// <summary>
    /// The default setup finishes at once; override it for async loading that should happen only
    /// once.
    /// </summary>
    protected virtual Task OnInitializeAsync()
    {
      return Task.FromResult(true);
    }
    
    #endregion

    #region Closing: Сохранение настроек при закрытии окна

    protected virtual void OnRestoreState()
    {
    }

    protected virtual void OnSaveState()
    {
    }

    // Возвращает команду, которая должна выполняться при закрытии страницы. 
    // Таким образом, открывающийся диалог объединяет во ViewModel'и два события,
    // которые могут быть вызваны пользователем, а именно: OnNavigatedFrom и OnViewClosing.

    private readonly ICommand closingCommand;

    public ICommand ClosingCommand => closingCommand;

    /// <summary>
    /// State is saved before unsubscribing and whether or not e.Cancel is later set, so a cancelled
    /// close still saves. If OnInitializeInRuntime never ran, LocalizationProvider is null and the
    /// unsubscribe throws.
    /// </summary>
    public virtual void OnClosing(CancelEventArgs e)
    {
      OnSaveState();
      
      LocalizationProvider.CultureChanged -= OnCultureChanged;
    }

    #endregion
  }
}
