using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using Expression = System.Linq.Expressions.Expression;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using DevExpress.Data.Filtering;
using DevExpress.Xpf.Grid;

namespace ChartPanels
{
    /// <summary>
    /// Логирование
    /// </summary>
    [Guid("21EE03CB-C7DE-4EC3-BD8E-824C030D009A")]
    internal sealed class LogGridView : UserControl, IComponentConnector
    {
        #region fields
        private readonly LogsViewModel viewModel;
        internal GridControl Grid;
        internal GridColumn FirstColumn;
        internal GridColumn SecondColumn;
        internal GridColumn ThirdColumn;
        private bool contentLoaded;
        #endregion fields
        #region constructors
        public LogGridView(LogsViewModel viewModel)
        {
            if ((object) viewModel == null)
            {
                throw (new ArgumentNullException(LocalizationHelper.Lookup(1805278827)));
            }
            this.viewModel = viewModel;
            this.InitializeComponent();
            base.IsVisibleChanged += new DependencyPropertyChangedEventHandler(this.OnIsVisibleChanged);
            ((DataControlBase) this.Grid).ItemsSourceChanged += new ItemsSourceChangedEventHandler(this.OnItemsSourceChanged);
            viewModel.PropertyChanged += new PropertyChangedEventHandler(this.OnViewModelPropertyChanged);
        }

        #endregion constructors
        #region private methods

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            LogsViewModel panelViewModel = this.viewModel;
            object newValue = e.NewValue;
            bool value = false;
            if (newValue is bool isVisible)
            {
                value = isVisible;
            }
            panelViewModel.IsVisible = value;
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if ((LocalizationHelper.Lookup(1805266187) == e.PropertyName || LocalizationHelper.Lookup(1805266197) == e.PropertyName) || (LocalizationHelper.Lookup(1805266416) == e.PropertyName || LocalizationHelper.Lookup(1805266407) == e.PropertyName))
            {
                this.UpdateFilter();
            }
        }

        private CriteriaOperator AppendCondition(CriteriaOperator clause, Expression<Func<LogEntry, bool>> condition)
        {
            CriteriaOperator criteriaOperator = CriteriaOperator.FromLambda<LogEntry>(condition);
            if (clause is null)
            {
                return (criteriaOperator);
            }
            return (CriteriaOperator.Or(clause, criteriaOperator));
        }

        private void UpdateFilter()
        {
            CriteriaOperator op11 = null;
            if (this.viewModel.IsDebug)
            {
                CriteriaOperator op = op11;
                ParameterExpression param = Expression.Parameter(typeof (LogEntry), LocalizationHelper.Lookup(1805278838));
                CriteriaOperator op1 = this.AppendCondition(op, Expression.Lambda<Func<LogEntry, bool>>(Expression.Equal(Expression.Convert(Expression.Property(param, typeof (LogEntry).GetMethod("get_LogLevel", new Type[0])), typeof (int)), Expression.Constant(1, typeof (int))), new ParameterExpression[]{param}));
                op11 = op1;
            }
            if (this.viewModel.IsError)
            {
                CriteriaOperator op2 = op11;
                ParameterExpression param2 = Expression.Parameter(typeof (LogEntry), LocalizationHelper.Lookup(1805278838));
                CriteriaOperator op3 = this.AppendCondition(op2, Expression.Lambda<Func<LogEntry, bool>>(Expression.OrElse(Expression.Equal(Expression.Convert(Expression.Property(param2, typeof (LogEntry).GetMethod("get_LogLevel", new Type[0])), typeof (int)), Expression.Constant(4, typeof (int))), Expression.Equal(Expression.Convert(Expression.Property(param2, typeof (LogEntry).GetMethod("get_LogLevel", new Type[0])), typeof (int)), Expression.Constant(5, typeof (int)))), new ParameterExpression[]{param2}));
                op11 = op3;
            }
            if (this.viewModel.IsWarning)
            {
                CriteriaOperator op4 = op11;
                ParameterExpression param4 = Expression.Parameter(typeof (LogEntry), LocalizationHelper.Lookup(1805278838));
                op11 = this.AppendCondition(op4, Expression.Lambda<Func<LogEntry, bool>>(Expression.Equal(Expression.Convert(Expression.Property(param4, typeof (LogEntry).GetMethod("get_LogLevel", new Type[0])), typeof (int)), Expression.Constant(3, typeof (int))), new ParameterExpression[]{param4}));
            }
            if (this.viewModel.IsInfo)
            {
                CriteriaOperator op5 = op11;
                ParameterExpression param5 = Expression.Parameter(typeof (LogEntry), LocalizationHelper.Lookup(1805278838));
                op11 = this.AppendCondition(op5, Expression.Lambda<Func<LogEntry, bool>>(Expression.Equal(Expression.Convert(Expression.Property(param5, typeof (LogEntry).GetMethod("get_LogLevel", new Type[0])), typeof (int)), Expression.Constant(2, typeof (int))), new ParameterExpression[]{param5}));
            }
            ParameterExpression param6 = Expression.Parameter(typeof (LogEntry), LocalizationHelper.Lookup(1805278838));
            CriteriaOperator op6 = CriteriaOperator.FromLambda<LogEntry>(Expression.Lambda<Func<LogEntry, bool>>(Expression.Equal(Expression.Property(param6, typeof (LogEntry).GetMethod("get_IsVisible", new Type[0])), Expression.Constant(true, typeof (bool))), new ParameterExpression[]{param6}));
            CriteriaOperator op7;
            if (op11 is null)
            {
                op7 = op6;
            }
            else
            {
                op7 = CriteriaOperator.And(op11, op6);
            }
            op11 = op7;
            ((DataControlBase) this.Grid).FilterCriteria = op11;
        }

        private void OnItemsSourceChanged(object sender, ItemsSourceChangedEventArgs e)
        {
            if (e.OldItemsSource is INotifyCollectionChanged notifyCollectionChanged)
            {
                notifyCollectionChanged.CollectionChanged -= new NotifyCollectionChangedEventHandler(this.OnCollectionChanged);
            }
            if (e.NewItemsSource is INotifyCollectionChanged notifyCollectionChanged1)
            {
                notifyCollectionChanged1.CollectionChanged += new NotifyCollectionChangedEventHandler(this.OnCollectionChanged);
            }
            this.ScrollToLatest(e.NewItemsSource as IReadOnlyCollection<LogEntry>);
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                this.ScrollToLatest(sender as IReadOnlyCollection<LogEntry>);
            }
        }

        private void ScrollToLatest(IReadOnlyCollection<LogEntry> entries)
        {
            if (this.viewModel.AllowAutoScrolling && this.viewModel.LastAdded != this.viewModel.LastScrolled)
            {
                LogEntry latestEntry = entries != null ? entries.FirstOrDefault<LogEntry>() : null;
                if (latestEntry == null)
                {
                    return;
                }
                this.viewModel.LastScrolled = latestEntry;
                this.Grid.View.ScrollIntoView(latestEntry);
            }
        }

        #endregion private methods
        #region public methods

        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "7.0.0.0")]
        public void InitializeComponent()
        {
            if (this.contentLoaded)
            {
                return;
            }
            this.contentLoaded = true;
            Application.LoadComponent(this, new Uri(LocalizationHelper.Lookup(1805278846), UriKind.Relative));
        }

        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "7.0.0.0")]
        internal Delegate CreateHandlerDelegate(Type delegateType, string handler)
        {
            return Delegate.CreateDelegate(delegateType, this, handler);
        }

        [DebuggerNonUserCode]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [GeneratedCode("PresentationBuildTasks", "7.0.0.0")]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    this.Grid = (GridControl) target;
                    return;
                case 2:
                    this.FirstColumn = (GridColumn) target;
                    return;
                case 3:
                    this.SecondColumn = (GridColumn) target;
                    return;
                case 4:
                    this.ThirdColumn = (GridColumn) target;
                    return;
                default:
                    this.contentLoaded = true;
                    return;
            }
        }

        #endregion public methods
    }
}
