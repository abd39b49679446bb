/*
 * Extends an incident report with name and campus, which FullDescription joins, so "A" and "B"
 * give "A - B".
 */
namespace BraveTo.Models
{
    public class EmergencyDetailModel : IncidentReportModel
    {
        public string name { get; set; }
        public string campus { get; set; }
        public string FullDescription
        {
            get
            {
                return name + " - " + campus;
            }
        }
    }
}
