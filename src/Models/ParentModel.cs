/*
 * Holds one parent record; fullName joins first and last name with one space, a null part giving
 * nothing.
 */
namespace BraveTo.Models
{
    public class ParentModel
    {
        public int parentId { get; set; }
        public string? firstName { get; set; }
        public string? lastName { get; set; }
        public string fullName { get { return firstName + " " + lastName; } }
    }
}
