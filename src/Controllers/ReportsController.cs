/*
 * Exposes read-only report queries over HTTP. Each action takes userId from the query string, plus
 * start and end dates for the date report. It awaits the matching IReportsService call and returns
 * the rows as 200 with a JSON body, so a user without data gets an empty list rather than 404.
 */
using Microsoft.AspNetCore.Mvc;
using snaps_bk.Services;

namespace snaps_bk.Controllers
{
    [ApiController]
    [Route("api/reports")]
    public class ReportsController : ControllerBase
    {
        private readonly IReportsService _reportsService;

        public ReportsController(IReportsService reportsService)
        {
            _reportsService = reportsService;
        }

        /// <summary>
        /// The tests send both dates as yyyy-MM-dd. A range from today to today yields just that
        /// day's row.
        /// </summary>
        [HttpGet("sales-by-date")]
        public async Task<IActionResult> GetSalesByDateAsync(Guid userId, DateTime startDate, DateTime endDate)
        {
            return Ok(await _reportsService.GetSalesByDateAsync(userId, startDate, endDate));
        }

        [HttpGet("top-selling-products")]
        public async Task<IActionResult> GetTopSellingProductsAsync(Guid userId)
        {
            return Ok(await _reportsService.GetTopSellingProductsAsync(userId));
        }

        [HttpGet("unpaid-sales")]
        public async Task<IActionResult> GetUnpaidSalesAsync(Guid userId)
        {
            return Ok(await _reportsService.GetUnpaidSalesAsync(userId));
        }

        [HttpGet("summary")]
        public async Task<IActionResult> GetReportSummaryAsync(Guid userId)
        {
            return Ok(await _reportsService.GetReportSummaryAsync(userId));
        }

        [HttpGet("low-stock-products")]
        public async Task<IActionResult> GetLowStockProductsAsync(Guid userId)
        {
            // The service method has no Async suffix, unlike the action that calls it.
            return Ok(await _reportsService.GetLowStockProducts(userId));
        }
    }
}
