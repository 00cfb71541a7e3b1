using System;

/// <summary>
/// Exposes its integer code through a method rather than a property.
/// </summary>
internal sealed class CodedException : Exception {
    private readonly int _errorCode_;

    public int GetErrorCode() => _errorCode_;
}
