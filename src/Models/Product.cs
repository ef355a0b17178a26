/*
 * Product owned by one user, with price and stock count; LowStockThreshold starts at 10 on
 * construction unless a caller or mapping sets it.
 */
using System;

namespace snaps_bk.Models
{
    public class Product
    {
        public Guid Id { get; set; }
        public Guid UserId { get; set; }
        public string Name { get; set; }
        public string? Description { get; set; }
        public string? SKU { get; set; }
        public decimal Price { get; set; }
        public int Stock { get; set; }
        public int LowStockThreshold { get; set; } = 10;
        public DateTime CreatedAt { get; set; }
    }
}
