/*
 * Sale header with customer, status, total and its line items; Id, UserId, Date and Items are
 * nullable, so callers may leave them out.
 */
using System;
using System.Collections.Generic;

namespace snaps_bk.Models
{
    public class Sale
    {
        public Guid? Id { get; set; }
        public Guid? UserId { get; set; }
        public string? InvoiceNumber { get; set; }
        public string CustomerName { get; set; }
        public string CustomerPhone { get; set; }
        public DateTime? Date { get; set; }
        public DateTime CreatedAt { get; set; }
        public string Status { get; set; }
        public decimal TotalAmount { get; set; }
        public List<SaleItem>? Items { get; set; }

        /// <summary>
        /// System.Text.Json skips this property in both directions, so JSON clients neither see nor
        /// set it; Dapper mapping is not affected by this attribute.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore]
        public Guid? CompanyId { get; set; }
    }
}
