/*
 * Describes a course with its booking rules, web settings, site and activity group, and a list of
 * sessions, each with a start time, free spaces and an end time.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace MeldaRen.Core.Transport.ResultObjects
{
    public class Course
    {
        public string CourseId { get; set; }
        public string CourseDescription { get; set; }
        public string CourseDescriptionSecondLanguage { get; set; }
        public DateTime CourseStartDateTime { get; set; }
        public bool AllowMakeUpSession { get; set; }
        public bool ProduceOneSale { get; set; }
        public bool ChargeProductsOnce { get; set; }
        public string WhoPays { get; set; }
        public int MaxBookees { get; set; }
        public string WebComments { get; set; }
        public bool WebBookable { get; set; }
        public List<Session> Sessions { get; set; }
        public string SiteId { get; set; }
        public string ActivityGroupId { get; set; }
    }

    public class Session
    {
        public DateTime SessionDateTime { get; set; }
        public int AvailableSpaces { get; set; }
        /// <summary>
        /// XmlSerializer skips this property, so XML output leaves out the end time, and after
        /// reading back from XML it stays DateTime.MinValue.
        /// </summary>
        [XmlIgnore]
        public DateTime SessionEndDateTime { get; set; }
    }
}
