/*
 * Holds a row note's settings (text, fill and text colours, and alert options) and edits its text
 * one key at a time. ProcessKeyDown works with SelectionMode: when all the text is selected, the
 * next accepted key replaces it and switches the mode to Selected, so following keys append.
 */
using System;
using System.Drawing;
using System.Windows.Input;
using BRARIVIA.Localization;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Settings;
using BRARIVIA.Rendering.Tools;

namespace SyveFen.TradingModule.Columns
{
    public class RowNote
    {
        private SelectionTypes _selectionTypes;

        public bool WaitPrice = true;


        private string _text=String.Empty;

        [System.ComponentModel.DataAnnotations.Display(ResourceType = typeof(Strings), Name = nameof(Strings.TextTxt), Order = 10)]
        public string Text { get => _text; set => _text = value; }

        private int _approximationFilter=3;

        [System.ComponentModel.DataAnnotations.Display(ResourceType = typeof(Strings), Name = nameof(Strings.Color), Order = 20)]
        public System.Windows.Media.Color Color { get => _rowBrush.To(); set => _rowBrush = value.To(); }
        [System.ComponentModel.DataAnnotations.Display(ResourceType = typeof(Strings), Name = nameof(Strings.TextColor), Order = 25)]
        public System.Windows.Media.Color TextColor { get => _textBrush.To(); set => _textBrush = value.To(); }
      

        [System.ComponentModel.DataAnnotations.Display(ResourceType = typeof(Strings), Name = nameof(Strings.UseAlert), GroupName = "Alerts", Order = 30)]
        public bool UseApproximationAlert { get => _useApproximationAlert; set => _useApproximationAlert = value; }

        [System.ComponentModel.DataAnnotations.Display(ResourceType = typeof(Strings), Name = nameof(Strings.ApproximationFilter), GroupName = "Alerts", Order = 40)]
        public int ApproximationFilter { get => _approximationFilter; set => _approximationFilter = value; }

        [System.ComponentModel.DataAnnotations.Display(ResourceType = typeof(Strings), Name = nameof(Strings.AlertFile), GroupName = "Alerts", Order = 50)]
        public string AlertFile { get => _alert; set => _alert = value; }

        /// <summary>
        /// Default value for AlertFile; this class only stores it and exposes it through the
        /// property.
        /// </summary>
        private string _alert= "approximation";

        private System.Drawing.Color _rowBrush = System.Drawing.Color.Crimson;
        private System.Drawing.Color _textBrush = System.Drawing.Color.Black;
        private bool _useApproximationAlert;

        [System.ComponentModel.Browsable(false)]
        public SelectionTypes SelectionMode { get => _selectionTypes; set => _selectionTypes = value; }

        /// <summary>
        /// SelectedAll makes the next accepted key replace the whole text; Selected and None both
        /// let keys append.
        /// </summary>
        public enum SelectionTypes
        {
            None = 0,
            Selected=1,
            SelectedAll=2,
        }

        public System.Drawing.Color RowBrush() => _rowBrush;

        public System.Drawing.Color TextBrush() => _textBrush;

        /// <summary>
        /// Returns false, leaving Text unchanged, when CharCodeName does not yield exactly one
        /// character; true means the key was applied to Text.
        /// </summary>
        public bool ProcessKeyDown(KeyEventArgs e)
        {
            var key = e.Key.CharCodeName().ToString();

            if (key.Length != 1) return false;
            if (key == nameof(Key.System) && e.Key != Key.Space) return false;
            // Typing over a full selection clears the text first and then applies the key, e.g.
            // "abc" fully selected plus key x gives "x".
            if (SelectionMode == SelectionTypes.SelectedAll)
            {
                Text = string.Empty;
                SelectionMode = SelectionTypes.Selected;
            }
               
            // Backspace on non-empty text drops the last character with a range slice, so "abc"
            // becomes "ab"; any other accepted key's text is appended.
            if (e.Key == Key.Back && Text.Length > 0)
                Text = Text[..^1];
            else
                Text += key;
            
            return true;
        }
    }
}
