namespace BraveTo.Models
{

    /// <summary>
    /// represents student status records without the status descriptions, image, etc.
    /// that are on the udpate status panel or report
    /// </summary>
    public class StudentStatusModel
    {
        /// <summary>
        /// One student's status within one incident; studentStatus and username are the only
        /// non-nullable text fields.
        /// </summary>
        public int incidentId { get; set; }
        public int studentId { get; set; }
        public string? buildingId { get; set; }
        public string studentStatus { get; set; }
        public string? notes { get; set; }
        public string? bus { get; set; }
        public string? location { get; set; }
        public string? destination { get; set; }
        public string? pickupPerson { get; set; }
        public string username { get; set; }
        /// <summary>
        /// Offset-aware timestamp, unlike statusUpdateDate in the info model.
        /// </summary>
        public DateTimeOffset lastUpdated  { get; set; }
    }
}
