/*
 * Carries a status message with current and maximum progress counts.
 */
using System;

namespace EvvaZa.Services
{
    public class ProgressInfo
    {
        public String Message { get; set; }
        public Int64 CurProgress { get; set; }
        public Int64 MaxProgress { get; set; }
    }
}
