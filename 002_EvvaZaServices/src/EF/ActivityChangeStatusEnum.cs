/*
 * Two states; an unset field holds 0, which means Single.
 */
using System;

namespace EvvaZa.Services.EF
{
    public enum ActivityChangeStatusEnum : int
    {
        Single = 0,
        Crew = 1
    }
}
