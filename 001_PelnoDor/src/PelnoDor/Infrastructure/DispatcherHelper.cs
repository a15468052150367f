using System;
using System.Windows;

namespace PelnoDor.Infrastructure
{
    public static class DispatcherHelper
    {
        /// <summary>
        /// Runs the action on the application's dispatcher (the UI thread).
        /// </summary>
        public static void BeginInvoke(Action action)
        {
            Application.Current.Dispatcher.BeginInvoke(action);
        }
    }
}
