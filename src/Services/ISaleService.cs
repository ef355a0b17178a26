/*
 * Sale storage behind SalesController. Both lookups return null when nothing matches, and
 * MarkAsPaidAsync returns a row count that the controller maps to 404 at zero.
 */
using snaps_bk.Models;

namespace snaps_bk.Services
{
    public interface ISaleService
    {
        Task<IEnumerable<Sale>> GetAllSalesAsync(Guid userId);
        Task<Sale?> GetSaleByIdAsync(Guid id, Guid userId);
        Task<Invoice?> GetSaleInvoiceByIdAsync(Guid id, Guid userId);
        Task AddSaleAsync(Sale sale);
        Task UpdateSaleAsync(Sale sale);
        Task DeleteSaleAsync(Guid id, Guid userId);
        Task<int> MarkAsPaidAsync(Guid saleId, Guid userId);
    }
}
