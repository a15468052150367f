/*
 * Reads the program's settings from appSettings and throws ConfigurationErrorsException for any
 * required key that is missing. The data folder is resolved and created once, at construction.
 * Every other property reads and parses its setting again on each access, so nothing is cached.
 * Numbers are parsed as invariant-culture integers, and the day intervals become TimeSpans.
 * Colours are converted with WPF's ColorConverter.
 */
using System;
using System.ComponentModel.Composition;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Windows.Media;

namespace PelnoDor.Services
{
    /// <summary>
    /// The settings of App.config (appSettings); intervals are in days.
    /// </summary>
    [Export(typeof(IConfigurationService))]
    public class ConfigurationService : IConfigurationService
    {
        /// <summary>
        /// A task type's colour key is this prefix followed by the type name.
        /// </summary>
        private const string TaskTypeColorPrefix = "TaskTypeColor.";

        public ConfigurationService()
        {
            // The path is taken relative to the program's folder; Path.Combine returns the setting
            // itself when it is an absolute path.
            DataDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Setting("DataDir"));
            // CreateDirectory does nothing when the folder already exists.
            Directory.CreateDirectory(DataDir);
        }

        public string DataDir { get; private set; }

        /// <summary>
        /// This interval stays an int, because the caller adds it as days to a date.
        /// </summary>
        public int CardExpirationInterval { get { return Number("CardExpirationInterval"); } }
        public TimeSpan CardReadingInterval { get { return TimeSpan.FromDays(Number("CardReadingInterval")); } }
        public TimeSpan CardDueReadingInterval { get { return TimeSpan.FromDays(Number("CardDueReadingInterval")); } }
        public TimeSpan ExportDefaultInterval { get { return TimeSpan.FromDays(Number("ExportDefaultInterval")); } }
        public int VencleSKZIDueReplacingInterval { get { return Number("VencleSKZIDueReplacingInterval"); } }
        public int FilesStalePeriodInMonth { get { return Number("FilesStalePeriodInMonth"); } }

        public Color CardExpirationColor { get { return ToColor(Setting("CardExpirationColor")); } }
        public Color DueReadingCardsColor { get { return ToColor(Setting("DueReadingCardsColor")); } }
        public Color OverdueReadingCardsColor { get { return ToColor(Setting("OverdueReadingCardsColor")); } }
        public Color VencleSKZIDueReplacingColor { get { return ToColor(Setting("VencleSKZIDueReplacingColor")); } }
        public Color DoneTaskColor { get { return ToColor(Setting("DoneTaskColor")); } }

        public bool TryGetTaskTypeColor(string taskType, out Color color)
        {
            // The key is read directly rather than through Setting, so a missing type colour gives
            // false and the default colour instead of an exception.
            var value = ConfigurationManager.AppSettings[TaskTypeColorPrefix + taskType];
            color = value == null ? default(Color) : ToColor(value);
            return value != null;
        }

        private static string Setting(string key)
        {
            var value = ConfigurationManager.AppSettings[key];
            if (value == null)
                throw new ConfigurationErrorsException("Не задан параметр " + key + ".");
            return value;
        }

        private static int Number(string key)
        {
            // A value that is not an integer throws FormatException at the property that is read.
            return int.Parse(Setting(key), CultureInfo.InvariantCulture);
        }

        private static Color ToColor(string value)
        {
            // ColorConverter accepts a named colour or a hex string; an unrecognised value throws.
            return (Color)ColorConverter.ConvertFromString(value);
        }
    }
}
