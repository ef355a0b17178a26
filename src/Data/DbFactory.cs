using System.Data;
using MySql.Data.MySqlClient;

namespace snaps_bk.Data
{
    public static class DbFactory
    {
        /// <summary>
        /// A new, closed MySqlConnection on the DefaultConnection string; Dapper opens it per call.
        /// </summary>
        public static IDbConnection Create(IConfiguration config)
        {
            return new MySqlConnection(config.GetConnectionString("DefaultConnection"));
        }
    }
}
