/*
 * Contract supplying the current time and an event raised when it changes.
 */
using System;

namespace PelnoDor.Services
{
    public interface INowService
    {
        DateTime Now { get; }

        event Action NowChanged;
    }
}
