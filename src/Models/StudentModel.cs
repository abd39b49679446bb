/*
 * Holds a student's id, names, grade and building; FullName puts the last name first, so "Lee" and
 * "Ana" give "Lee, Ana".
 */
namespace BraveTo.Models
{
    public class StudentModel
    {
        public int studentId { get; set; }
        public string? firstName { get; set; }
        public string? lastName { get; set; }
        public string? gradeLevel { get; set; }
        public string? buildingId { get; set; }
        public string FullName { get { return lastName + ", " + firstName; } }
    }
}
