/*
 * Flattened view of one student: identity, grade and gender, campus, and current status with its
 * description, notes, image and colors. It also carries bus, destination and pickup details, who
 * updated the status and when, and the incident it belongs to with that incident's building,
 * campus and status. Two computed names are built from these fields.
 */
namespace BraveTo.Models
{
    public class StudentStatusInfoModel
    {
        public int studentId { get; set; }
        public string? firstName { get; set; }
        public string? middleName { get; set; }
        public string? lastName { get; set; }
        public string? grade { get; set; }
        public string? gender { get; set; }
        public string? studentBuildingId { get; set; }
        public string? studentCampus { get; set; }
        public string? studentCampusName { get; set; }
        public string? studentStatus { get; set; }
        public string? statusDesc { get; set; }
        public string? statusNotes { get; set; }
        public string? bus { get; set; }
        public string? destination { get; set; }
        public string? pickupPerson { get; set; }
        public string? statusUpdatedBy { get; set; }
        public DateTime? statusUpdateDate { get; set; }
        public string? statusImage { get; set; }
        public string? statusColor { get; set; }
        public string? statusTextColor { get; set; }
        public string statusID { get; set; }
        public int incidentId { get; set; }
        public string? incidentBuildingId { get; set; }
        public string? incidentCampusName { get; set; }
        public string? incidentStatus { get; set; }
        /// <summary>
        /// Puts the last name first and leaves out middleName, so lastName "Doe" and firstName
        /// "Jan" give "Doe, Jan"; a null part becomes empty text.
        /// </summary>
        public string FullName { get { return lastName + ", " + firstName; } }
        /// <summary>
        /// Joins first name, last name and id with spaces, e.g. "Jan Doe 42"; null names leave
        /// extra spaces.
        /// </summary>
        public string FullNameWithID{ get { return $"{firstName} {lastName} {studentId}"; } }
    }
}
