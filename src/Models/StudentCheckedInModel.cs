/*
 * Student record from StudentModel, extended with the id of a note.
 */
namespace BraveTo.Models
{
    public class StudentCheckedInModel : StudentModel
    {
        public int noteId { get; set; }
    }
}
