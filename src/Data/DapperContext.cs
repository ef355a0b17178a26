/*
 * Holds only configuration, so one instance can be shared. Each CreateConnection call returns a
 * new connection that the caller owns.
 */
using System.Data;

namespace snaps_bk.Data
{
    public class DapperContext
    {
        private readonly IConfiguration _configuration;

        public DapperContext(IConfiguration configuration)
        {
            _configuration = configuration;
        }

        public IDbConnection CreateConnection()
        {
            return DbFactory.Create(_configuration);
        }
    }
}
