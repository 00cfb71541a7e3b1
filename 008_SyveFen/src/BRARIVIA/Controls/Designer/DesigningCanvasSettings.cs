/*
 * Holds the elements of a designer canvas together with an optional canvas size. The constructor
 * starts with an empty element list, so Elements is non-null unless a caller assigns null.
 */
using System.Collections.Generic;
using System.Windows;

namespace BRARIVIA.Controls.Designer
{
    public class DesigningCanvasSettings
    {
        #region Fields

        private List<DesigningCanvasElement> _elements;
        private Size? _actualSize;

        #endregion

        #region .ctor

        public DesigningCanvasSettings()
        {
            Elements = new List<DesigningCanvasElement>();
        }

        #endregion

        #region Properties

        public List<DesigningCanvasElement> Elements { get => _elements; set => _elements = value; }
        public Size? ActualSize { get => _actualSize; set => _actualSize = value; }

        #endregion
    }
}
