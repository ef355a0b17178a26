/*
 * Login credentials: the inherited Email plus a Password.
 */
namespace snaps_bk.Models
{
    public class LoginModel: ForgotPasswordRequest
    {
        public string Password { get; set; }
    }
}
