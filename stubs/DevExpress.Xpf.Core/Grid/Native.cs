// Stand-in for DevExpress.Xpf.Grid.Native view behaviors (DevExpress WPF data grid): the object a table view delegates
// its dialogs to, here the conditional-formatting manager.
namespace DevExpress.Xpf.Grid.Native
{
    using DevExpress.Xpf.Core.ConditionalFormatting;
    using DevExpress.Xpf.Core.ConditionalFormattingManager;

    public class AnonymousEqualityComparer<T> : System.Collections.Generic.IEqualityComparer<T>
    {
        private readonly System.Func<T, T, bool> equals;
        private readonly System.Func<T, int> getHashCode;

        public AnonymousEqualityComparer(System.Func<T, T, bool> equals, System.Func<T, int> getHashCode)
        {
            this.equals = equals;
            this.getHashCode = getHashCode;
        }

        public bool Equals(T x, T y) => equals(x, y);

        public int GetHashCode(T obj) => getHashCode(obj);
    }

    public abstract class DataViewBehavior
    {
        protected DataViewBehavior()
        {
        }

        protected DataViewBehavior(DataViewBase view)
        {
            View = view;
        }

        public DataViewBase View { get; internal set; }

        public DataControlBase DataControl => View.DataControl;
    }

    public class GridTableViewBehavior : DataViewBehavior
    {
        protected GridTableViewBehavior()
        {
        }

        public GridTableViewBehavior(TableView view)
            : base(view)
        {
        }

        public void ShowConditionalFormattingManager(ColumnBase column) => ShowConditionalFormattingManagerCore(column);

        protected virtual void ShowConditionalFormattingManagerCore(ColumnBase column)
        {
            var manager = ManagerViewModel.Factory(new DataControlDialogContext(column, DataControl));
            var window = new DevExpress.Xpf.Core.DXDialogWindow(manager.Description) { DataContext = manager, Content = new ConditionalFormattingManagerView() };
            window.ShowDialog();
        }
    }
}

namespace DevExpress.Xpf.Core.ConditionalFormatting
{
    using DevExpress.Xpf.Grid;

    public enum ConditionalFormattingStringId
    {
        MessageBoxButtonApply,
    }

    public class DataControlDialogContext
    {
        public DataControlDialogContext(ColumnBase column)
            : this(column, null)
        {
        }

        public DataControlDialogContext(ColumnBase column, DataControlBase dataControl)
        {
            Column = column;
            DataControl = dataControl;
        }

        public ColumnBase Column { get; }

        public DataControlBase DataControl { get; }
    }

    /// <summary>
    /// The look a format condition gives a grid cell; an unset brush keeps the grid's own.
    /// </summary>
    public class Format
    {
        public System.Windows.Media.Brush Background { get; set; }

        public System.Windows.Media.Brush Foreground { get; set; }
    }
}

namespace DevExpress.Xpf.Core.ConditionalFormattingManager
{
    using System;
    using System.Windows.Controls;
    using DevExpress.Xpf.Core.ConditionalFormatting;

    public class ManagerViewModel : DevExpress.Mvvm.BindableBase
    {
        private bool hasChanges;

        protected ManagerViewModel(DataControlDialogContext context)
        {
            Context = context;
        }

        public static Func<DataControlDialogContext, ManagerViewModel> Factory { get; set; } = context => new ManagerViewModel(context);

        public DataControlDialogContext Context { get; }

        public string Description { get; set; } = "Conditional Formatting Rules Manager";

        public bool CanApply => hasChanges;

        public void ApplyChanges()
        {
            hasChanges = false;
            RaisePropertyChanged(nameof(CanApply));
        }
    }

    public class ConditionalFormattingManagerView : UserControl
    {
    }
}

namespace DevExpress.Utils.Localization
{
    using System;
    using System.Collections.Generic;

    public abstract class XtraLocalizer<T> where T : struct, Enum
    {
        private static XtraLocalizer<T> active = new DefaultLocalizer();

        public static XtraLocalizer<T> Active
        {
            get => active;
            set => active = value ?? new DefaultLocalizer();
        }

        public abstract string GetLocalizedString(T id);

        private sealed class DefaultLocalizer : XtraLocalizer<T>
        {
            /// <summary>
            /// This fallback returns the enum member's name, such as MessageBoxButtonApply, whereas
            /// DevExpress's default localizers return display text for each id.
            /// </summary>
            public override string GetLocalizedString(T id) => id.ToString();
        }
    }
}
