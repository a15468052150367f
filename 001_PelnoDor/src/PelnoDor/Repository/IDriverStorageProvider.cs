/*
 * Contract for driver storage: reading drivers as a sequence or as a list, updating a driver from
 * card number, card expiration date, reading date and name, deleting drivers or their files, and
 * persisting changes through Save.
 */
using PelnoDor.Repository;
using System;
using System.Collections.Generic;

namespace PelnoDor.Repository
{
    public interface IDriverStorageProvider
    {
        IEnumerable<DriverData> GetDrivers();
        IList<DriverData> Drivers { get; }
        DriverData UpdateDriver(string cardNumber, DateTime cardExpirationDate, DateTime readingDate, string driverName);
        bool Save();
        void DeleteDriver(string p);
        void DeleteDriverFile(string p1, string p2);
    }
}
