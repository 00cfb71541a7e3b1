// Stand-in for DevExpress.Xpf.Grid.TreeList row data and DevExpress.Data sort order and filter criteria (DevExpress WPF
// data grid): a criterion wraps a predicate built from a lambda and combines with others by And and Or.
using System;
using System.Linq.Expressions;

namespace DevExpress.Xpf.Grid.TreeList
{
    public class TreeListRowData : RowData
    {
        public TreeListNode Node { get; set; }
    }
}

namespace DevExpress.Data
{
    public enum ColumnSortOrder
    {
        None,
        Ascending,
        Descending,
    }
}

namespace DevExpress.Data.Filtering
{
    public class CriteriaOperator
    {
        private readonly Func<object, bool> predicate;
        private readonly string text;

        private CriteriaOperator(Func<object, bool> predicate, string text)
        {
            this.predicate = predicate;
            this.text = text;
        }

        public static CriteriaOperator FromLambda<T>(Expression<Func<T, bool>> expression)
        {
            Func<T, bool> compiled = expression.Compile();
            return new CriteriaOperator(o => o is T t && compiled(t), expression.Body.ToString());
        }

        public static CriteriaOperator And(CriteriaOperator left, CriteriaOperator right)
        {
            if (left is null)
                return right;
            if (right is null)
                return left;
            return new CriteriaOperator(o => left.Fit(o) && right.Fit(o), $"({left}) And ({right})");
        }

        public static CriteriaOperator Or(CriteriaOperator left, CriteriaOperator right)
        {
            if (left is null)
                return right;
            if (right is null)
                return left;
            return new CriteriaOperator(o => left.Fit(o) || right.Fit(o), $"({left}) Or ({right})");
        }

        public bool Fit(object item) => predicate(item);

        /// <summary>
        /// Gives the lambda body's expression-tree text, or parenthesized And/Or joins of such
        /// text, whereas DevExpress's CriteriaOperator prints criteria-language text such as [Age]
        /// &gt; 5.
        /// </summary>
        public override string ToString() => text;
    }
}
