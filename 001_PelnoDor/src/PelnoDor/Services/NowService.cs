/*
 * Serves the current time and raises NowChanged after the calendar date changes. A timer first
 * checks one minute after construction and then once every minute.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading;

namespace PelnoDor.Services
{
    /// <summary>
    /// The current time; NowChanged is raised when the date turns, checked once a minute.
    /// </summary>
    [Export(typeof(INowService))]
    public class NowService : INowService
    {
        /// <summary>
        /// Kept in a field so the timer stays referenced and keeps firing.
        /// </summary>
        private readonly Timer timer;
        private DateTime today = DateTime.Today;

        public NowService()
        {
            timer = new Timer(CheckDate, null, TimeSpan.FromMinutes(1), TimeSpan.FromMinutes(1));
        }

        public DateTime Now
        {
            get { return DateTime.Now; }
        }

        public event Action NowChanged;

        private void CheckDate(object state)
        {
            // CheckDate runs on a thread-pool thread, so NowChanged handlers run there too, up to
            // a minute after the date turns.
            if (DateTime.Today == today)
                return;
            today = DateTime.Today;
            var handler = NowChanged;
            if (handler != null)
                handler();
        }
    }
}
