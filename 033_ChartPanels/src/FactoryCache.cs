/*
 * Caches model editors by key, building each missing one with the delegate given to the
 * constructor, which rejects null.
 */
using System;
using System.Linq.Expressions;

public sealed class FactoryCache<T0, T1> : ViewModelCache<T0, T1>
    where T0 : class, IModelEditor<T1>
{
    private readonly Func<T1, T0> _lambdaInvoker;

    public FactoryCache(Func<T1, T0> lambdaInvoker)
    {
        if (lambdaInvoker == null)
            throw new ArgumentNullException(nameof(lambdaInvoker));

        _lambdaInvoker = lambdaInvoker;
    }

    #region Overrides of ViewModelCache<T0,T1>

    /// <summary>
    /// The cache base class calls this to build the editor for a key; the delegate's result is
    /// returned as is.
    /// </summary>
    protected override T0 CreateViewModel(T1 key) => _lambdaInvoker(key);

    #endregion
}
