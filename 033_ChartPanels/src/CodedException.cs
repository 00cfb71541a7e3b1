/*
 * Exception carrying only an integer error code, returned by GetErrorCode.
 */
using System;

internal sealed class CodedException : Exception {
    private readonly int _errorCode_;

    public CodedException(int errorCode) => _errorCode_ = errorCode;

    public int GetErrorCode() => _errorCode_;
}
