/*
 * Pairs a studentId with a parentId under its own pairId.
 */
namespace BraveTo.Models;

public class StudentParentModel
{
    public int pairId { get; set; }
    public int studentId { get; set; }
    public int parentId { get; set; }
}
