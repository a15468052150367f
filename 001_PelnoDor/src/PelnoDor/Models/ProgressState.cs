/*
 * Immutable snapshot of a progress display that can only be built through two factories. One gives
 * an indeterminate state with just a message; the other gives a maximum and a current value.
 */
namespace PelnoDor.Models
{
    public class ProgressState
    {
        /// <summary>
        /// Private so that instances come only from the factory methods.
        /// </summary>
        private ProgressState() { }

        public string Message
        {
            get;
            private set;
        }

        public bool IsIndeterminate
        {
            get;
            private set;
        }

        public double Maximum
        {
            get;
            private set;
        }

        public double Value
        {
            get;
            private set;
        }

        internal static ProgressState CreateIndeterminate(string message)
        {
            // Maximum and Value stay 0 in the indeterminate state.
            return new ProgressState
            {
                Message = message,
                IsIndeterminate = true
            };
        }

        internal static ProgressState Create(string message, double maximum,double value)
        {
            return new ProgressState
            {
                Message = message,
                IsIndeterminate = false,
                Maximum = maximum,
                Value = value
            };
        }
    }
}
