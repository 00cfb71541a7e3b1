/*
 * Event arguments that carry two integers set by the constructor. The first is stored in
 * _totalSelectedCells and the second in _intRenderingTime, and both can be read or replaced later
 * through the Get and Set accessors.
 */
using System;

internal sealed class RangeEventArgs : EventArgs
{
    #region properties

    private int _totalSelectedCells;
    private int _intRenderingTime;

    #endregion

    #region Constructors

    public RangeEventArgs(int intSelectedCells, int intRenderingTime)
    {
        SetFirst(intSelectedCells);

        SetSecond(intRenderingTime);
    }

    #endregion

    #region accessors

    public int GetFirst() => _totalSelectedCells;

    public void SetFirst(int intSelectedCells) => _totalSelectedCells = intSelectedCells;
   
    public int GetSecond() => _intRenderingTime;

    public void SetSecond(int intRenderingTime) => _intRenderingTime = intRenderingTime;

    #endregion
}
