using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Talrarel.Ctd.Data
{
    /// <summary>
    /// A cast file in the database. Its data stays in the processed file in the working files
    /// folder; the record holds what the file list, the map and the filter need.
    /// </summary>
    public class CtdFile
    {
        [XmlIgnore] internal DatabaseConnector Connector;

        public Guid Id { get; set; }
        /// <summary>File name without extension.</summary>
        public string FileName { get; set; }
        public DateTime CastTime { get; set; }
        public Guid DeviceId { get; set; }
        /// <summary>1 cast, 2 spot sample, 3 invalid.</summary>
        public int CastType { get; set; }
        public bool IsMarkedAsDeleted { get; set; }
        public double? StartLatitude { get; set; }
        public double? StartLongitude { get; set; }
        public double? EndLatitude { get; set; }
        public double? EndLongitude { get; set; }
        public double? UserLatitude { get; set; }
        public double? UserLongitude { get; set; }
        public float? UserAltitude { get; set; }

        [XmlIgnore]
        public CtdDevice Device
        {
            get { return Connector.DevicesTable.FirstOrDefault(d => d.Id == DeviceId); }
        }

        [XmlIgnore]
        public IEnumerable<ProjectCtdFile> ProjectCtdFiles
        {
            get { return Connector.ProjectCtdFilesTable.Where(pf => pf.CtdFileId == Id); }
        }
    }

    public class Project
    {
        [XmlIgnore] internal DatabaseConnector Connector;

        public Guid Id { get; set; }
        public string Name { get; set; }

        [XmlIgnore]
        public IEnumerable<ProjectCtdFile> ProjectCtdFiles
        {
            get { return Connector.ProjectCtdFilesTable.Where(pf => pf.ProjectId == Id); }
        }
    }

    /// <summary>Links a file to a project it belongs to.</summary>
    public class ProjectCtdFile
    {
        public Guid ProjectId { get; set; }
        public Guid CtdFileId { get; set; }
    }

    public class CtdDevice
    {
        public Guid Id { get; set; }
        public string SerialNumber { get; set; }
        /// <summary>False for a device that is known only from its files, or that the user has removed.</summary>
        public bool IsListed { get; set; }
    }
}
