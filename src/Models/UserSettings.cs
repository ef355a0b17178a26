/*
 * One user's profile and business details, found by UserId, with Id assigned by the controller on
 * creation. Invoice.Company reuses this type, so these fields are what an invoice carries about
 * the business.
 */
using System;

namespace snaps_bk.Models
{
    public class UserSettings
    {
        public Guid Id { get; set; }
        public Guid UserId { get; set; }
        public string? FullName { get; set; }
        public string? Mobile { get; set; }
        public string? BusinessName { get; set; }
        public string? BusinessAddress { get; set; }
        public string? BusinessEmail { get; set; }
        public string? PrimaryMobile { get; set; }
        public string? AlternetMobile { get; set; }
        public string? CurrencySymbol { get; set; }
        public string? Theme { get; set; }
        public string? TimeZone { get; set; }
        public bool DarkMode { get; set; }
    }
}
