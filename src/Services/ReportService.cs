/*
 * Runs reporting stored procedures for one user and returns their rows as dynamic objects, whose
 * columns are whatever each procedure selects. Each method opens its own connection from the
 * injected DapperContext and disposes it when the method ends, so calls share no connection state.
 * Some procedures are called with CommandType.StoredProcedure and others through a text CALL
 * statement.
 */
using Dapper;
using snaps_bk.Data;
using System.Data;

namespace snaps_bk.Services
{
    public class ReportService : IReportsService
    {
        private readonly DapperContext _context;

        public ReportService(DapperContext context)
        {
            _context = context;
        }

        public async Task<IEnumerable<dynamic>> GetSalesByDateAsync(Guid userId, DateTime startDate, DateTime endDate)
        {
            using var conn = _context.CreateConnection();
            // Dapper takes the parameter names from the property names of the anonymous object:
            // userId, startDate and endDate.
            return await conn.QueryAsync("sp_GetSalesByDate", new { userId, startDate, endDate }, commandType: CommandType.StoredProcedure);
        }

        public async Task<IEnumerable<dynamic>> GetTopSellingProductsAsync(Guid userId)
        {
            // The procedure runs as a plain text command, and @UserId is bound from the anonymous
            // object.
            var sql = "CALL sp_GetTopSellingProducts(@UserId)";
            using var connection=_context.CreateConnection();
            return await connection.QueryAsync(sql, new { UserId = userId });
        }


        public async Task<IEnumerable<dynamic>> GetUnpaidSalesAsync(Guid userId)
        {
            var sql = "CALL sp_GetUnpaidSales(@UserId)";
            using var connection = _context.CreateConnection();
            return await connection.QueryAsync(sql, new { UserId = userId });
        }

        public async Task<IEnumerable<dynamic>> GetReportSummaryAsync(Guid userId)
        {
            using var connection = _context.CreateConnection();

            var parameters = new DynamicParameters();
            // The id is passed in its string form, not as a Guid.
            parameters.Add("p_userId", userId.ToString());

            return await connection.QueryAsync("sp_GetReportSummary", parameters, commandType: CommandType.StoredProcedure);
        }

        public async Task<IEnumerable<dynamic>> GetLowStockProducts(Guid userId)
        {
            using var connection = _context.CreateConnection();

            var parameters = new DynamicParameters();
            parameters.Add("p_userId", userId.ToString());

            return await connection.QueryAsync("sp_GetLowStockProducts", parameters, commandType: CommandType.StoredProcedure);
        }
    }
}
