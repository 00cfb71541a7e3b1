/*
 * Holds a parsed layout document: the root's Version and Application attributes and the top-level
 * property items beneath it.
 */
using System.Collections.ObjectModel;

namespace BRARIVIA.Docking.DXSerialization;

public class XtraDocument
{
    #region Свойства

    public string Version { get; set; }

    public string Application { get; set; }

    public Collection<XtraProperty> Children { get; set; }

    #endregion

    #region Конструкторы

    public XtraDocument()
    {
        Children = new();
    }

    #endregion
}
