/*
 * Maps the sale endpoints onto ISaleService. Reads are scoped by a userId query value, and writes
 * take a Sale from the JSON body. The controller itself only assigns ids and turns service results
 * into status codes: a null sale or invoice becomes 404, and so does a zero row count from marking
 * paid. Other writes answer 201 or 204.
 */
using Microsoft.AspNetCore.Mvc;
using snaps_bk.Models;
using snaps_bk.Services;

namespace snaps_bk.Controllers
{
    [ApiController]
    [Route("api/sales")]
    public class SalesController : ControllerBase
    {
        private readonly ISaleService _saleService;

        public SalesController(ISaleService saleService)
        {
            _saleService = saleService;
        }

        [HttpPost]
        public async Task<IActionResult> AddSaleAsync(Sale sale)
        {
            // Any Id the client sends is replaced, so the server alone picks the key that is
            // stored and returned.
            sale.Id = Guid.NewGuid();
            await _saleService.AddSaleAsync(sale);
            // The Location carries userId as a query value because GetSaleByIdAsync needs it to
            // find the sale.
            return Created($"/api/sales/{sale.Id}?userId={sale.UserId}", sale);
        }

        [HttpGet]
        public async Task<IActionResult> GetAllSalesAsync(Guid userId)
        {
            return Ok(await _saleService.GetAllSalesAsync(userId));
        }

        [HttpGet("{id}")]
        public async Task<IActionResult> GetSaleByIdAsync(Guid id, Guid userId)
        {
            var sale = await _saleService.GetSaleByIdAsync(id, userId);
            if (sale == null)
            {
                return NotFound();
            }
            return Ok(sale);
        }

        [HttpGet("{id}/invoice")]
        public async Task<IActionResult> GetSaleInvoiceByIdAsync(Guid id, Guid userId)
        {
            var invoice = await _saleService.GetSaleInvoiceByIdAsync(id, userId);
            if (invoice == null)
            {
                return NotFound();
            }
            return Ok(invoice);
        }

        [HttpPut("{id}")]
        public async Task<IActionResult> UpdateSaleAsync(Guid id, Sale sale)
        {
            // The route id wins over any Id in the body, while the owner comes from the body's
            // UserId.
            sale.Id = id;
            await _saleService.UpdateSaleAsync(sale);
            return NoContent();
        }

        [HttpDelete("{id}")]
        public async Task<IActionResult> DeleteSaleAsync(Guid id, Guid userId)
        {
            // Answers 204 whatever the service did, so the tests check a delete by reading the
            // sale back afterwards.
            await _saleService.DeleteSaleAsync(id, userId);
            return NoContent();
        }

        [HttpPut("{id}/paid")]
        public async Task<IActionResult> MarkAsPaidAsync(Guid id, Guid userId)
        {
            // MarkAsPaidAsync returns how many rows changed, and zero is treated as no such sale.
            if (await _saleService.MarkAsPaidAsync(id, userId) == 0)
            {
                return NotFound();
            }
            return NoContent();
        }
    }
}
