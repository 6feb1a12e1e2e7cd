// Stand-in for the MySQL EF6 provider package (MySql.Data.Entity), which no registry here serves:
// the code-based EF6 configuration that registers the provider for "MySql.Data.MySqlClient".
// Web.config names it: <entityFramework codeConfigurationType="MariaDb.EntityFramework.MariaDbConfiguration, MariaDb.EntityFramework">.
using System.Data.Entity;
using MySql.Data.MySqlClient;

namespace MariaDb.EntityFramework
{
    public class MariaDbConfiguration : DbConfiguration
    {
        public const string ProviderName = "MySql.Data.MySqlClient";

        public MariaDbConfiguration()
        {
            SetProviderFactory(ProviderName, MySqlClientFactory.Instance);
            SetProviderServices(ProviderName, MariaDbProviderServices.Instance);
        }
    }
}
