/*
 * Carries only the name of one status option.
 */
namespace BraveTo.Models
{
    public class StatusOptionModel
    {
        public string? name { get; set; }
    }
}
