/*
 * Event data holding a set of columns and an integer, read and written through GetColumnCount and
 * SetColumnCount; both values can still be changed after construction.
 */
using System.Collections.Generic;
using SyveFen.TradingModule.Columns;
using System;

internal sealed class ColumnsEventArgs : EventArgs
{
    private int indexToInsert;
    private IEnumerable<IColumn> colls;

    public ColumnsEventArgs(IEnumerable<IColumn> colls)
    {
        SetColumns(colls);
    }

    public int GetColumnCount()
    {
        // Returns indexToInsert, which stays zero until SetColumnCount is called.
        return indexToInsert;
    }

    public void SetColumnCount(int indexToInsert)
    {
        this.indexToInsert = indexToInsert;
    }

    public IEnumerable<IColumn> GetColumns()
    {
        return colls;
    }

    public void SetColumns(IEnumerable<IColumn> colls)
    {
        this.colls = colls;
    }
}
