using System;

namespace BRARIVIA.Docking.Providers
{
    /// <summary>
    /// A scope of resolution: what is resolved in it is released when it is disposed.
    /// </summary>
    public interface IResolveScope : IDisposable
    {
    }
}
