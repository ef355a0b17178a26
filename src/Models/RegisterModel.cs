/*
 * Sign-up data: full name, email and password for a new account.
 */
namespace snaps_bk.Models
{
    public class RegisterModel
    {
        public string FullName { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
    }
}
