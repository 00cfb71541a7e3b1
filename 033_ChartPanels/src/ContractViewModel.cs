/*
 * Wraps a non-null Contract as a bindable item. The contract's security id, code and exchange are
 * exposed read-only. A checked flag, a windows count and empty subscription periods change through
 * notifying setters.
 */
using System;
using System.Linq;

using DevExpress.Mvvm;

using BRARIVIA.Core.Models;

internal sealed class ContractViewModel : ViewModelBase {
    private bool isChecked_;
    private int windowsCount_;
    private SubscriptionPeriod[]? emptyPeriods_;
    private bool hasEmptyPeriods_;
    private readonly Contract _contract_;

    public ContractViewModel(Contract contract) {
        // Rejecting null here keeps the pass-through properties from dereferencing a missing
        // contract.
        if (contract == null) {
            throw new ArgumentNullException(nameof(contract));
        }

        _contract_ = contract;
    }
    public bool IsChecked {
        get => isChecked_;
        set => SetValue(ref isChecked_, value, nameof(IsChecked));
    }
    public string Title => Contract.SecurityId;
    public string Code => Contract.Code;
    public string Exchange => Contract.Exchange;
    public int WindowsCount {
        get => windowsCount_;
        set => SetValue(ref windowsCount_, value, nameof(WindowsCount));
    }
    public Contract Contract => _contract_;

    public bool HasEmptyPeriods {
        get => hasEmptyPeriods_;
        set => SetValue(ref hasEmptyPeriods_, value, nameof(HasEmptyPeriods));
    }

    public SubscriptionPeriod[]? EmptyPeriods {
        get => emptyPeriods_;
        // When EmptyPeriods changes, the callback recomputes HasEmptyPeriods: null or an empty
        // array gives false, and any element gives true.
        set => SetValue(ref emptyPeriods_, value, () => HasEmptyPeriods = value?.Any() == true, nameof(EmptyPeriods));
    }
}
