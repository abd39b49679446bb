/*
 * Status note for one student, with status, notes, bus, location, destination, pickup person and a
 * username, plus an optional incident id and update time.
 */
namespace BraveTo.Models
{
    public class StudentStatusNoteModel
    {
        public int noteId { get; set; }
        public int? incidentId { get; set; }
        public int studentId { get; set; }
        public string? studentStatus { get; set; }
        public string? notes { get; set; }
        public string? bus { get; set; }
        public string? location { get; set; }
        public string? destination { get; set; }
        public string? pickupPerson { get; set; }
        public DateTimeOffset? lastUpdated { get; set; }
        public string username { get; set; }
    }
}
