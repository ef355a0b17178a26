/*
 * Report queries scoped to one user. Rows are dynamic, so their columns are fixed by the
 * implementation rather than this contract; the tests read them as one shared record.
 */
namespace snaps_bk.Services
{
    public interface IReportsService
    {
        Task<IEnumerable<dynamic>> GetSalesByDateAsync(Guid userId, DateTime startDate, DateTime endDate);
        Task<IEnumerable<dynamic>> GetTopSellingProductsAsync(Guid userId);
        Task<IEnumerable<dynamic>> GetUnpaidSalesAsync(Guid userId);
        Task<IEnumerable<dynamic>> GetReportSummaryAsync(Guid userId);
        Task<IEnumerable<dynamic>> GetLowStockProducts(Guid userId);
    }
}
