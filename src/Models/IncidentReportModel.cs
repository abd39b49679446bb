/*
 * Incident report record with incident and emergency ids, a username and building id, a start time
 * and optional end time with offsets, coordinates, location and status text.
 */
namespace BraveTo.Models
{
    public class IncidentReportModel
    {
        public int incidentId { get; set; }
        public int emergencyId { get; set; }
        public string username { get; set; }
        public string buildingId { get; set; }
        public DateTimeOffset startTime { get; set; }
        public DateTimeOffset? endTime { get; set; }
        public double latitude { get; set; }
        public double longitude { get; set; }
        public string location { get; set; }
        public string status { get; set; }
    }
}
