/*
 * Read-only application settings: card expiration and reading intervals with their highlight
 * colors, the data directory, the default export interval, the vehicle SKZI replacement interval
 * and color, the file staleness period in months, and colors per task type.
 */
using System;
using System.Windows.Media;

namespace PelnoDor.Services
{
    public interface IConfigurationService
    {
        /// <summary>
        /// Given as an int, unlike the reading intervals, which are TimeSpan values.
        /// </summary>
        int CardExpirationInterval { get; }
        Color CardExpirationColor { get; }

        TimeSpan CardReadingInterval { get; }

        TimeSpan CardDueReadingInterval { get; }

        Color  DueReadingCardsColor { get; }

        Color OverdueReadingCardsColor { get; }
        string DataDir { get; }

        TimeSpan ExportDefaultInterval { get; }


        int VencleSKZIDueReplacingInterval { get; }
        Color VencleSKZIDueReplacingColor { get; }
        /// <summary>
        /// Try pattern: the result tells whether a color is configured for the given task type, so
        /// callers need a fallback when it is false.
        /// </summary>
        bool TryGetTaskTypeColor(string p, out Color color);
        Color DoneTaskColor { get; }
        int FilesStalePeriodInMonth { get; }
    }
}
