/*
 * Holds one bus's data for an incident: its ids, optional coordinates, its destination with that
 * destination's id and active flag, and emergency and campus text.
 */
namespace BraveTo.Models
{
    public class BusInfoModel
    {
        public int busId { get; set; }
        public int incidentId { get; set; }
        public string? altBusId { get; set; }
        public string? bus { get; set; }
        public double? latitude { get; set; }
        public double? longitude { get; set; }
        public int? destinationId { get; set; }
        public string? destination { get; set; }
        public bool? destinationActive { get; set; }
        public string? emergency { get; set; }
        public string? campus { get; set; }

    }
}
