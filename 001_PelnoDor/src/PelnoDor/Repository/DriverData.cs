using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace PelnoDor.Repository
{
    /// <summary>
    /// A driver as stored in the data folder: the card, its holder and the files read from it.
    /// </summary>
    public class DriverData
    {
        [XmlAttribute]
        public string CardNumber { get; set; }

        [XmlAttribute]
        public string DriverName { get; set; }

        [XmlAttribute]
        public DateTime CardExpirationDate { get; set; }

        [XmlAttribute]
        public DateTime LastReadingDate { get; set; }

        public List<FileData> Files { get; set; } = new List<FileData>();
    }

    /// <summary>
    /// A download file kept in the data folder, with the XML of its parsed data beside it. Both
    /// names are relative to the data folder.
    /// </summary>
    public class FileData
    {
        [XmlAttribute]
        public string DDDFileName { get; set; }

        [XmlAttribute]
        public string LogFileName { get; set; }

        [XmlAttribute]
        public DateTime ReadingDate { get; set; }
    }

    /// <summary>
    /// A vehicle identified by a vehicle-unit download file, with the files read from it.
    /// </summary>
    public class VehicleData
    {
        [XmlAttribute]
        public string VIN { get; set; }

        [XmlAttribute]
        public string RegistrationNumber { get; set; }

        [XmlAttribute]
        public DateTime ReadingDate { get; set; }

        public List<FileData> Files { get; set; } = new List<FileData>();
    }

    public class TaskData
    {
        [XmlAttribute]
        public Guid Id { get; set; }

        [XmlAttribute]
        public DateTime Date { get; set; }

        [XmlAttribute]
        public string Type { get; set; }

        [XmlAttribute]
        public string Subject { get; set; }

        public string Description { get; set; }

        [XmlAttribute]
        public bool Done { get; set; }

        [XmlAttribute]
        public bool AutoTask { get; set; }

        [XmlAttribute]
        public bool CanDelete { get; set; }
    }
}
