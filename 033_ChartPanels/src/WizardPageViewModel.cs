using System.Threading.Tasks;

/// <summary>
/// Base for wizard pages: holds the title, button visibility and captions, error text, and the
/// checks run before entering, leaving and validating a page.
/// </summary>
abstract class WizardPageViewModel : DevExpress.Mvvm.ViewModelBase
{
    string title;

    /// <summary>
    /// Наименование.
    /// </summary>
    public string Title
    {
        get { return title; }
        set
        {
            SetValue(ref title, value, nameof(Title));
        }
    }

    bool allowFinish;

    /// <summary>
    /// Показывать кнопку "Готово".
    /// </summary>
    public bool AllowFinish
    {
        get { return allowFinish; }
        set
        {
            SetValue(ref allowFinish, value, nameof(AllowFinish));
        }
    }

    /// <summary>
    /// The Next, Back and Skip actions start out allowed; a page turns them off when needed.
    /// </summary>
    bool allowNext = true;

    /// <summary>
    /// Показывать кнопку "Далее".
    /// </summary>
    public bool AllowNext
    {
        get { return allowNext; }
        set
        {
            SetValue(ref allowNext, value, nameof(AllowNext));
        }
    }

    bool hasError;

    /// <summary>
    /// Содержит элементы, требующие от пользователя исправления.
    /// </summary>
    public bool HasError
    {
        get { return hasError; }
        set
        {
            SetValue(ref hasError, value, nameof(HasError));
        }
    }

    string errorMessage;

    /// <summary>
    /// Отображаемая на форме информация об ошибках.
    /// </summary>
    public string ErrorMessage
    {
        get { return errorMessage; }
        set
        {
            // The callback runs only when SetValue actually changes the value, so HasError follows
            // ErrorMessage. Empty, null or whitespace-only text clears the error flag.
            SetValue(ref errorMessage, value, () =>
            {
                HasError = !string.IsNullOrWhiteSpace(errorMessage);
            }, nameof(ErrorMessage));
        }
    }

    bool allowBack = true;

    /// <summary>
    /// Разрешить возврат на предыдущий шаг.
    /// </summary>
    public bool AllowBack
    {
        get { return allowBack; }
        set
        {
            SetValue(ref allowBack, value, nameof(AllowBack));
        }
    }

    bool allowSkip = true;

    /// <summary>
    /// Разрешить пропуск.
    /// </summary>
    public bool AllowSkip
    {
        get { return allowSkip; }
        set
        {
            SetValue(ref allowSkip, value, nameof(AllowSkip));
        }
    }

    bool showSkip;

    /// <summary>
    /// Показать кнопку "Пропустить".
    /// </summary>
    public bool ShowSkip
    {
        get { return showSkip; }
        set
        {
            SetValue(ref showSkip, value, nameof(ShowSkip));
        }
    }

    string nextTitle;

    /// <summary>
    /// Заголовок кнопки "Далее".
    /// </summary>
    public string NextTitle
    {
        get { return nextTitle; }
        set
        {
            SetValue(ref nextTitle, value, nameof(NextTitle));
        }
    }

    string finishText;

    /// <summary>
    /// Заголовок кнопки "Готово".
    /// </summary>
    public string FinishText
    {
        get { return finishText; }
        set
        {
            SetValue(ref finishText, value, nameof(FinishText));
        }
    }

    /// <summary>
    /// The properties from here on have plain setters that raise no PropertyChanged, unlike the
    /// ones above.
    /// </summary>
    bool showFooter = true;

    /// <summary>
    /// Показывать ли подвал.
    /// </summary>
    public bool ShowFooter
    {
        get { return showFooter; }
        set { showFooter = value; }
    }

    bool showBack = true;

    /// <summary>
    /// Показывать ли кнопку "Назад"
    /// </summary>
    public bool ShowBack
    {
        get { return showBack; }
        set { showBack = value; }
    }

    bool showNext = true;

    /// <summary>
    /// Показывать ли кнопку "Далее"
    /// </summary>
    public bool ShowNext
    {
        get { return showNext; }
        set { showNext = value; }
    }

    /// <summary>
    /// Only the Finish button starts hidden; the footer, Back, Next and Cancel buttons start
    /// visible.
    /// </summary>
    bool showFinish;

    /// <summary>
    /// Показывать ли кнопку "Готово"
    /// </summary>
    public bool ShowFinish
    {
        get { return showFinish; }
        set { showFinish = value; }
    }

    bool showCancel = true;

    /// <summary>
    /// Показывать ли кнопку "Отменить"
    /// </summary>
    public bool ShowCancel
    {
        get { return showCancel; }
        set { showCancel = value; }
    }

    bool hasSideContent;

    /// <summary>
    /// Имеется ли отдельный контент слева от содержимого.
    /// </summary>
    public bool HasSideContent
    {
        get { return hasSideContent; }
        set { hasSideContent = value; }
    }

    bool hasTitle;

    /// <summary>
    /// Имеется ли Заголовок отдельно от шаблона.
    /// </summary>
    public bool HasTitle
    {
        get { return hasTitle; }
        set { hasTitle = value; }
    }

    object header;

    /// <summary>
    /// Заголовок страницы.
    /// </summary>
    public object Header
    {
        get { return header; }
        set { header = value; }
    }

    /// <summary>
    /// By default a page can always be left; override this to block navigation, for example while
    /// input is invalid.
    /// </summary>
    public virtual Task<bool> CanLeaveAsync(object parameter)
    {
        return System.Threading.Tasks.Task.FromResult(true);
    }

    /// <summary>
    /// Each page must supply its own validation; the result is false when the page is not ready to
    /// move on.
    /// </summary>
    public abstract Task<bool> ValidateAsync(object parameter);

    /// <summary>
    /// This method is not virtual, so every page can always be entered.
    /// </summary>
    public Task<bool> CanEnterAsync(object parameter)
    {
        return System.Threading.Tasks.Task.FromResult(true);
    }

    protected WizardPageViewModel()
    {
    }
}
