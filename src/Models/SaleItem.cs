/*
 * One line of a sale: product id and name, quantity and price, linked to its sale through SaleId.
 */
using System;

namespace snaps_bk.Models
{
    public class SaleItem
    {
        public Guid Id { get; set; }
    
        public Guid SaleId { get; set; }
        public Guid ProductId { get; set; }
        public string ProductName { get; set; }
        public int Quantity { get; set; }
        public decimal Price { get; set; }
    }
}
