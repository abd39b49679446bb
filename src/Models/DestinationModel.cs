/*
 * Destination record with an integer id, whose name validation rejects when null, empty or
 * whitespace-only.
 */
using System.ComponentModel.DataAnnotations;

namespace BraveTo.Models
{
    public class DestinationModel
    {
        public int id { get; set; }

        [Required(ErrorMessage = "Destination can not be empty.")]
        public string destination { get; set; }
    }
}
