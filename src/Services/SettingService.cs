/*
 * Reads and writes one user's settings. A read is a direct SELECT by UserId that returns the first
 * matching row or null. Writes go through two stored procedures, and each is given every settings
 * field as a p_-prefixed parameter. The single connection built in the constructor from
 * configuration is reused for every call.
 */
using System;
using System.Data;
using Dapper;
using Microsoft.Extensions.Configuration;
using MySql.Data.MySqlClient;
using snaps_bk.Data;
using snaps_bk.Models;

namespace snaps_bk.Services
{
    public class SettingService : ISettingService
    {
        private readonly IDbConnection _db;

        public SettingService(IConfiguration config)
        {
            _db = DbFactory.Create(config);
        }

        public async Task<UserSettings?> GetSettingsAsync(Guid userId)
        {
            var sql = "SELECT * FROM Settings WHERE UserId = @UserId";
            // QueryFirstOrDefault returns null when the user has no settings row, and it takes the
            // first row if there are several.
            return await _db.QueryFirstOrDefaultAsync<UserSettings>(sql, new { UserId = userId });
        }

        public async Task AddSettingsAsync(UserSettings settings)
        {
            var parameters = new DynamicParameters();
            // The insert passes the caller's Id, while the update below passes no Id and only
            // p_userId among the identifiers.
            parameters.Add("p_id", settings.Id);
            parameters.Add("p_userId", settings.UserId);
            parameters.Add("p_fullName", settings.FullName);
            parameters.Add("p_mobile", settings.Mobile);
            parameters.Add("p_businessName", settings.BusinessName);
            parameters.Add("p_businessAddress", settings.BusinessAddress);
            parameters.Add("p_businessEmail", settings.BusinessEmail);
            parameters.Add("p_primaryMobile", settings.PrimaryMobile);
            // Parameter names must match the names the procedure declares, including this
            // spelling.
            parameters.Add("p_alterNetMobile", settings.AlternetMobile);
            parameters.Add("p_currencySymbol", settings.CurrencySymbol);
            parameters.Add("p_theme", settings.Theme);
            parameters.Add("p_timeZone", settings.TimeZone);
            parameters.Add("p_darkMode", settings.DarkMode);

            await _db.ExecuteAsync("sp_AddSettings", parameters, commandType: CommandType.StoredProcedure);
        }

        public async Task UpdateSettingsAsync(UserSettings settings)
        {
            var parameters = new DynamicParameters();
            
            parameters.Add("p_userId", settings.UserId);
            parameters.Add("p_fullName", settings.FullName);
            parameters.Add("p_mobile", settings.Mobile);
            parameters.Add("p_businessName", settings.BusinessName);
            parameters.Add("p_businessAddress", settings.BusinessAddress);
            parameters.Add("p_businessEmail", settings.BusinessEmail);
            parameters.Add("p_primaryMobile", settings.PrimaryMobile);
            parameters.Add("p_alterNetMobile", settings.AlternetMobile);
            parameters.Add("p_currencySymbol", settings.CurrencySymbol);
            parameters.Add("p_theme", settings.Theme);
            parameters.Add("p_timeZone", settings.TimeZone);
            parameters.Add("p_darkMode", settings.DarkMode);

            // The update sends the same fields as the insert, except for p_id.
            await _db.ExecuteAsync("sp_UpdateSettings", parameters, commandType: CommandType.StoredProcedure);
        }
    }
}
