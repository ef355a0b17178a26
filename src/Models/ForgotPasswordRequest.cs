/*
 * Request body that carries only the email address for a password reset.
 */
namespace snaps_bk.Models
{
        public class ForgotPasswordRequest
        {
            public string Email { get; set; }
        }
    
}
