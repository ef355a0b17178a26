/*
 * Record of one failed API request: its path and method, the error text and stack trace, the
 * optional user, and the time.
 */
namespace snaps_bk.Models
{
    public class ApiErrorLog
    {
        public int Id { get; set; }
        public string? Path { get; set; }
        public string? Method { get; set; }
        public string? ErrorMessage { get; set; }
        public string? StackTrace { get; set; }
        public string? UserId { get; set; } // nullable
        public DateTime Timestamp { get; set; }
    }
}
