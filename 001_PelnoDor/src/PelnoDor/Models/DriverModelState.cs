/*
 * Bit flags describing problems with a driver's card; zero means no problem.
 */
using System;

namespace PelnoDor.Models
{
    [Flags]
    public enum DriverModelState
    {
        CleanDriver=0,
        CardExpiration=1,
        CardOverdueReading=2,
        /// <summary>
        /// Values are powers of two so they combine, for example CardExpiration plus CardDueReading
        /// gives 5.
        /// </summary>
        CardDueReading=4
    }
}
