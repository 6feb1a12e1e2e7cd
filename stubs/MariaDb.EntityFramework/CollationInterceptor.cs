// Part of the stand-in for the MySQL EF6 provider package: lets MySql.Data 6.9.12 open connections to MariaDB 10.11.
// On Open() MySql.Data reads SHOW COLLATION, which on MariaDB lists collations with a NULL Id and the charset
// name utf8mb3 that MySql.Data does not know. This interceptor answers that statement from
// information_schema.COLLATIONS instead, without the NULL ids and with utf8mb3 named utf8.
// Named in the connection string: CommandInterceptors=MariaDb.EntityFramework.CollationInterceptor, MariaDb.EntityFramework
using System;
using System.Data;
using MySql.Data.MySqlClient;

namespace MariaDb.EntityFramework
{
    public class CollationInterceptor : BaseCommandInterceptor
    {
        private const string Collations =
            "SELECT COLLATION_NAME AS `Collation`, " +
            "IF(CHARACTER_SET_NAME = 'utf8mb3', 'utf8', CHARACTER_SET_NAME) AS `Charset`, " +
            "ID AS `Id`, IS_DEFAULT AS `Default`, IS_COMPILED AS `Compiled`, SORTLEN AS `Sortlen` " +
            "FROM information_schema.COLLATIONS WHERE ID IS NOT NULL ORDER BY ID";

        public override bool ExecuteReader(string sql, CommandBehavior behavior, ref MySqlDataReader returnValue)
        {
            if (sql == null || !sql.Trim().Equals("SHOW COLLATION", StringComparison.OrdinalIgnoreCase))
                return false;
            returnValue = new MySqlCommand(Collations, ActiveConnection).ExecuteReader(behavior);
            return true;
        }
    }
}
