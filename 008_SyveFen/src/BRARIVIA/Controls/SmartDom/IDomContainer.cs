using OBVENO.Types;
using SyveFen.TradingModule;
using SyveFen.TradingModule.Columns;

namespace BRARIVIA.Controls.SmartDom
{
    /// <summary>
    /// Allow to get data from container.
    /// </summary>
    public interface IDomContainer
    {
        /// <summary>
        /// Returns candle with concrete histogram interval.
        /// </summary>
        /// <param name="interval">Requested interval.</param>
        Candle GetCandle(HistogramInterval interval);

        /// <summary>
        /// Returns candle of current day.
        /// </summary>
        Candle GetCurrentDay();

        /// <summary>
        /// Sets time that script will wait before auto-align.
        /// </summary>
        /// <param name="seconds">Seconds to wait.</param>
        void SetTimeToAutoCenter(int seconds);

        /// <summary>
        ///     Opens the note settings.
        /// </summary>
        /// <param name="note">Row note</param>
        /// <param name="column">Notes column</param>
        void OpenNoteSettings(RowNote note, NotesColumn column);
    }
}
