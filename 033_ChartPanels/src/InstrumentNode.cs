/*
 * Tree node for one instrument under an InstrumentGroupItem, named after its model and ordered by
 * that name. Subscription calls go straight to the parent. Replacing the model empties the child
 * list, and a definite check state is pushed down to the filtered child items.
 */
using DevExpress.Mvvm.Native;
using BRARIVIA.Core.Models;

internal class InstrumentNode : FilterNode, IEventSubscriber, IComparable, IComparable<InstrumentNode>
{
    private readonly IEventSubscriber _subscriber;
    private Instrument _model;

    public InstrumentNode(Instrument model, InstrumentGroupItem parent)
    {
        if (model == null)
            throw new ArgumentNullException(nameof(model));
        if (parent == null)
            throw new ArgumentNullException(nameof(parent));

        _subscriber = parent;
        Parent = parent;
        Model = model;
    }

    public override string Name => _model.Name;

    public virtual string GroupName => Parent.Name;

    public Instrument Model
    {
        get => _model;
        set
        {
            // Reassigning the same instance does nothing, so the existing children are kept and no
            // change notification fires.
            if (ReferenceEquals(_model, value))
                return;

            _model = value;
            ResetChildren();
            OnPropertyChanged(nameof(Model));
        }
    }

    public void Subscribe(IInstrumentItem item)
    {
        _subscriber.Subscribe(item);
    }

    public void Unsubscribe(IInstrumentItem item)
    {
        _subscriber.Unsubscribe(item);
    }

    private void ResetChildren()
    {
        ChildsSource = new DXObservableCollection<FilterNode>();
    }

    protected override void UpdateParentChecked(bool? isChecked)
    {
        base.UpdateParentChecked(isChecked);

        if (!isChecked.HasValue)
            return;

        // Unchecking clears every filtered child item, while checking ticks only items with a
        // continuous contract. With one continuous and one other contract, only the first is
        // ticked. A null filtered list yields nothing.
        var items = FilteredChildsSource?
            .OfType<IInstrumentItem>()
            .Where(x => isChecked == false || x.Contract.IsContinuos)
            ?? Enumerable.Empty<IInstrumentItem>();

        foreach (var item in items)
            item.IsChecked = isChecked;
    }

    public int CompareTo(InstrumentNode other)
    {
        if (ReferenceEquals(this, other))
            return 0;

        if (other == null)
            return 1;

        // Ordinal comparison is case-sensitive, so uppercase names sort first: "ZN" comes before
        // "es".
        return string.Compare(Model.Name, other.Model.Name, StringComparison.Ordinal);
    }

    int IComparable.CompareTo(object obj)
    {
        // Any object that is not an InstrumentNode is treated as null and sorts before this node.
        return CompareTo(obj as InstrumentNode);
    }
}
