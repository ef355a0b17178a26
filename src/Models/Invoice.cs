namespace snaps_bk.Models
{
    /// <summary>
    /// A sale with its items and the business details of the settings row its CompanyId names.
    /// </summary>
    public class Invoice : Sale
    {
        public UserSettings? Company { get; set; }
    }
}
