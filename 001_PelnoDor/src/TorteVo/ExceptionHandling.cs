using System;
using System.IO;
using System.Threading.Tasks;

namespace TorteVo
{
    /// <summary>
    /// Logs errors to a file in the temp folder and shows unexpected ones to the user.
    /// </summary>
    public static class ExceptionHandling
    {
        public static readonly string LogFileName = Path.Combine(Path.GetTempPath(), "PelnoDor.log");

        private static readonly object logLock = new object();

        public static void Log(Exception ex)
        {
            lock (logLock)
                File.AppendAllText(LogFileName, string.Format("{0:u} {1}{2}", DateTime.Now, ex, Environment.NewLine));
        }

        public static void Handler(Exception ex)
        {
            Log(ex);
            Show(ex);
        }

        /// <summary>
        /// For ContinueWith: handles only a faulted task.
        /// </summary>
        public static void Handler(Task task)
        {
            if (task.IsFaulted)
                Handler(task.Exception);
        }

        // WPF is touched only here, so the other paths load where WPF is missing.
        private static void Show(Exception ex)
        {
            var error = ex is AggregateException ? ex.GetBaseException() : ex;
            System.Windows.MessageBox.Show(error.Message, "Ошибка", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
        }
    }
}
