/*
 * Reads and writes sales and their line items for one user, mostly through direct SQL that filters
 * on UserId. Creation goes through stored procedures in two ways: one call sends the items as
 * JSON, and the other sends the header and then inserts each item row by row. Updates and deletes
 * check ownership first and change item rows only after that check. A single connection, created
 * from configuration in the constructor, is used by every method of the instance.
 */
using Dapper;
using MySql.Data.MySqlClient;
using snaps_bk.Data;
using snaps_bk.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace snaps_bk.Services
{
    public class SaleService : ISaleService
    {

        /// <summary>
        /// This one connection, built once, serves every query this service runs.
        /// </summary>
        private readonly IDbConnection _db;

        public SaleService(IConfiguration config)
        {
            _db = DbFactory.Create(config);
        }
        public async Task<IEnumerable<Sale>> GetAllSalesAsync(Guid userId)
        {
            // Rows from the procedure map onto Sale by column name, and userId is the only
            // parameter.
            return await _db.QueryAsync<Sale>("sp_GetTodaySalesByUser", new { userId }, commandType: CommandType.StoredProcedure);
            
        }

        public async Task<Sale?> GetSaleByIdAsync(Guid id, Guid userId)
        {
            // The UserId filter limits the lookup to the caller's own sales; when nothing matches,
            // the method returns null and the item query is skipped.
            var sale = await _db.QueryFirstOrDefaultAsync<Sale>(
                @"SELECT * FROM Sales WHERE Id = @Id AND UserId = @UserId", new { Id = id, UserId = userId });

            if (sale != null)
            {
                var items = await _db.QueryAsync<SaleItem>(
                    @"SELECT * FROM SaleItems WHERE SaleId = @SaleId", new { SaleId = id });

                // Once a sale is found, Items is never null; it becomes an empty list when the
                // sale has no item rows.
                sale.Items = items.ToList();
            }

            return sale;
        }

        public async Task<Invoice?> GetSaleInvoiceByIdAsync(Guid id, Guid userId)
        {
            // Same lookup as GetSaleByIdAsync, but the row is mapped onto Invoice so that the
            // company details can be attached.
            var sale = await _db.QueryFirstOrDefaultAsync<Invoice>(
                @"SELECT * FROM Sales WHERE Id = @Id AND UserId = @UserId", new { Id = id, UserId = userId });

            if (sale != null)
            {
                var items = await _db.QueryAsync<SaleItem>(
                    @"SELECT * FROM SaleItems WHERE SaleId = @SaleId", new { SaleId = id });

                sale.Items = items.ToList();
                // Company is the settings row whose Id equals the sale's CompanyId; if no row
                // matches, Company is left null.
                sale.Company=await _db.QueryFirstOrDefaultAsync<UserSettings>(@"SELECT * FROM settings WHERE Id = @Id", new { Id = sale.CompanyId });
            }

            return sale;
        }

        /// <summary>
        /// Both sale.Id and sale.Items must be non-null: the loop calls sale.Id.Value and
        /// enumerates Items, so either null throws. The scalar that the procedure returns is
        /// discarded.
        /// </summary>
        public async Task AddSaleItemByItemAsync(Sale sale)
        {
            var parameters = new DynamicParameters();
            parameters.Add("p_userId", sale.UserId);
            parameters.Add("p_saleId", sale.Id);
            parameters.Add("p_customerName", sale.CustomerName);
            parameters.Add("p_customerPhone", sale.CustomerPhone);
            parameters.Add("p_status", sale.Status);
            parameters.Add("p_totalAmount", sale.TotalAmount);

            await _db.ExecuteScalarAsync<string>(
                "sp_CreateSaleWithInvoiceUniquePerUser",
                parameters,
                commandType: CommandType.StoredProcedure
            );

            foreach (var item in sale.Items)
            {
                // Each item gets a fresh Guid and the sale's id, which overwrite any values the
                // caller posted.
                item.Id = Guid.NewGuid();
                item.SaleId = sale.Id.Value;

                await _db.ExecuteAsync(
                    @"INSERT INTO SaleItems (Id, SaleId, ProductId, ProductName, Quantity, Price) VALUES (@Id, @SaleId, @ProductId, @ProductName, @Quantity, @Price)", item);
            }
        }

        public async Task AddSaleAsync(Sale sale)
        {
           
            // Serialize items list to JSON string
            var itemsJson = JsonSerializer.Serialize(sale.Items);

            // All items travel in one call as JSON in p_items_json; when Items is null, the
            // serializer produces the text null.
            var parameters = new DynamicParameters();
            parameters.Add("p_userId", sale.UserId);
            parameters.Add("p_saleId", sale.Id);
            parameters.Add("p_customerName", sale.CustomerName);
            parameters.Add("p_customerPhone", sale.CustomerPhone);
            parameters.Add("p_status", sale.Status);
            parameters.Add("p_totalAmount", sale.TotalAmount);
            parameters.Add("p_items_json", itemsJson);

            await _db.ExecuteScalarAsync<string>(
                "sp_AddSaleWithItems",
                parameters,
                commandType: CommandType.StoredProcedure
            );
        }


        public async Task UpdateSaleAsync(Sale sale)
        {
            // The count makes the method return quietly, with no exception, when the sale is
            // missing or belongs to another user.
            var owned = await _db.ExecuteScalarAsync<int>(
                @"SELECT COUNT(*) FROM Sales WHERE Id = @Id AND UserId = @UserId", new { Id = sale.Id, UserId = sale.UserId });

            if (owned == 0)
            {
                return;
            }

            // The whole Sale is bound by property name, so InvoiceNumber and Date are written even
            // when they are null in the request.
            await _db.ExecuteAsync(
                @"UPDATE Sales SET InvoiceNumber = @InvoiceNumber, CustomerName = @CustomerName, CustomerPhone = @CustomerPhone, 
                        Date = @Date, Status = @Status, TotalAmount = @TotalAmount WHERE Id = @Id AND UserId = @UserId", sale);

            // Items are replaced, not merged: all old rows are deleted and the posted list is
            // inserted with new ids; a null Items list leaves the old rows as they are.
            if (sale.Items == null)
            {
                return;
            }

            await _db.ExecuteAsync(
                @"DELETE FROM SaleItems WHERE SaleId = @SaleId", new { SaleId = sale.Id });

            foreach (var item in sale.Items)
            {
                item.Id = Guid.NewGuid();
                // Id cannot be null here, because a null Id matches no row in the ownership count
                // and the method would already have returned.
                item.SaleId = sale.Id.Value;

                await _db.ExecuteAsync(
                    @"INSERT INTO SaleItems (Id, SaleId, ProductId, ProductName, Quantity, Price) VALUES (@Id, @SaleId, @ProductId, @ProductName, @Quantity, @Price)", item);
            }
        }

        public async Task DeleteSaleAsync(Guid id, Guid userId)
        {
            // The subquery deletes items only when the sale belongs to userId, so another user's
            // id removes nothing; items are deleted first so that no SaleItems row is left
            // pointing at a deleted sale.
            await _db.ExecuteAsync(
                @"DELETE FROM SaleItems WHERE SaleId = @SaleId AND SaleId IN (SELECT Id FROM Sales WHERE Id = @SaleId AND UserId = @UserId)", new { SaleId = id, UserId = userId });

            await _db.ExecuteAsync(
                @"DELETE FROM Sales WHERE Id = @Id AND UserId = @UserId", new { Id = id, UserId = userId });
        }

        public async Task<int> MarkAsPaidAsync(Guid saleId, Guid userId)
        {
            string sql = @"UPDATE Sales SET Status = 'Paid' WHERE Id = @SaleId AND UserId = @UserId";
            // Returns the row count the provider reports, which is 0 when no owned sale with this
            // id exists.
            return await _db.ExecuteAsync(sql, new { SaleId = saleId, UserId = userId });
        }


    }
}
