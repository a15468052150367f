/*
 * Bundles a set of drivers and a set of driver/file pairs into one result object. Each input is
 * copied into a read-only collection, so callers can read the entries but cannot add or remove
 * any.
 */
using PelnoDor.Repository;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace PelnoDor.Models
{
    public class StaleData
    {
        internal static StaleData Create(IEnumerable<DriverData> staleDrivers, 
            IEnumerable<System.Tuple<DriverData, FileData>> staleFiles)
        {
            // ToList runs each sequence once, here, so a lazy query is evaluated at creation time.
            // A null argument makes ToList throw.
            return new StaleData()
                {
                    Drivers = new ReadOnlyCollection<DriverData>(staleDrivers.ToList()),
                    Files = new ReadOnlyCollection<Tuple<DriverData, FileData>>(staleFiles.ToList())
                };
        }

        /// <summary>
        /// The ReadOnlyCollection behind this IList throws NotSupportedException on Add or Remove.
        /// </summary>
        public IList<DriverData> Drivers
        {
            get;
            private set;
        }

        public IList<Tuple<DriverData, FileData>> Files
        {
            get;
            private set;
        }
    }
}
