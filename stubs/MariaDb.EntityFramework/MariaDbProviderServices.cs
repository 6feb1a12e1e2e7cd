// Stand-in for the MySQL EF6 provider package (MySql.Data.Entity), which no registry here serves:
// the DbProviderServices for MariaDB over MySql.Data 6.9.12 and its provider manifest (store types).
using System;
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using MySql.Data.MySqlClient;

namespace MariaDb.EntityFramework
{
    public class MariaDbProviderServices : DbProviderServices
    {
        public static readonly MariaDbProviderServices Instance = new MariaDbProviderServices();

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            var command = new MariaDbCommand(new MySqlCommand());
            var generator = new SqlGenerator(command.Inner);
            command.CommandText = generator.Generate(commandTree);
            command.ColumnTypes = generator.ColumnTypes;
            if (commandTree is DbQueryCommandTree)
            {
                // EF sets the values of query parameters by name on each clone of this prototype.
                foreach (var p in commandTree.Parameters)
                    command.Inner.Parameters.Add(new MySqlParameter { ParameterName = p.Key });
            }
            return CreateCommandDefinition(command);
        }

        protected override string GetDbProviderManifestToken(DbConnection connection)
        {
            // The token is the same for every connection, and the connection is never opened or
            // read; MySql.Data.Entity derives its token from the server's version.
            return "MariaDB";
        }

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            return new MariaDbProviderManifest();
        }
    }

    internal sealed class MariaDbProviderManifest : DbXmlEnabledProviderManifest
    {
        // Store type name -> (EDM kind, facet descriptions of the manifest XML).
        private static readonly string[][] Types =
        {
            new[] { "bool", "Boolean", "" },
            new[] { "int", "Int32", "" },
            new[] { "bigint", "Int64", "" },
            new[] { "float", "Single", "" },
            new[] { "double", "Double", "" },
            new[] { "decimal", "Decimal", "<Precision Minimum=\"1\" Maximum=\"65\" DefaultValue=\"18\" Constant=\"false\" /><Scale Minimum=\"0\" Maximum=\"30\" DefaultValue=\"2\" Constant=\"false\" />" },
            new[] { "varchar", "String", "<MaxLength Minimum=\"1\" Maximum=\"65535\" DefaultValue=\"255\" Constant=\"false\" /><Unicode DefaultValue=\"true\" Constant=\"true\" /><FixedLength DefaultValue=\"false\" Constant=\"true\" />" },
            new[] { "longtext", "String", "<MaxLength DefaultValue=\"2147483647\" Constant=\"true\" /><Unicode DefaultValue=\"true\" Constant=\"true\" /><FixedLength DefaultValue=\"false\" Constant=\"true\" />" },
            new[] { "datetime", "DateTime", "<Precision Minimum=\"0\" Maximum=\"6\" DefaultValue=\"0\" Constant=\"false\" />" },
        };

        public MariaDbProviderManifest() : base(ManifestXml()) { }

        // Built when a manifest is asked for, not kept in a static field.
        private static XmlReader ManifestXml()
        {
            var xml = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\"?><ProviderManifest Namespace=\"MariaDb\" " +
                "xmlns=\"http://schemas.microsoft.com/ado/2006/04/edm/providermanifest\"><Types>");
            foreach (var t in Types)
                xml.AppendFormat("<Type Name=\"{0}\" PrimitiveTypeKind=\"{1}\">{2}</Type>", t[0], t[1],
                    t[2].Length == 0 ? "" : "<FacetDescriptions>" + t[2] + "</FacetDescriptions>");
            xml.Append("</Types><Functions /></ProviderManifest>");
            return XmlReader.Create(new StringReader(xml.ToString()));
        }

        public override bool SupportsEscapingLikeArgument(out char escapeCharacter)
        {
            escapeCharacter = '~';
            return true;
        }

        public override string EscapeLikeArgument(string argument)
        {
            var sb = new StringBuilder();
            foreach (var c in argument)
            {
                if (c == '~' || c == '%' || c == '_') sb.Append('~');
                sb.Append(c);
            }
            return sb.ToString();
        }

        public override bool SupportsInExpression()
        {
            return true;
        }

        protected override XmlReader GetDbInformation(string informationType)
        {
            // This throws for every information type, so requests for the store schema definition
            // and mapping fail here, whereas MySql.Data.Entity's manifest supplies them.
            throw new NotSupportedException("MariaDb.EntityFramework has no " + informationType + ".");
        }

        public override TypeUsage GetEdmType(TypeUsage storeType)
        {
            var edm = PrimitiveType.GetEdmPrimitiveType(((PrimitiveType)storeType.EdmType).PrimitiveTypeKind);
            Facet f;
            switch (storeType.EdmType.Name)
            {
                case "varchar":
                    return storeType.Facets.TryGetValue("MaxLength", false, out f) && f.Value is int && !f.IsUnbounded
                        ? TypeUsage.CreateStringTypeUsage(edm, true, false, (int)f.Value)
                        : TypeUsage.CreateStringTypeUsage(edm, true, false);
                case "longtext":
                    return TypeUsage.CreateStringTypeUsage(edm, true, false);
                case "decimal":
                    Facet s;
                    return storeType.Facets.TryGetValue("Precision", false, out f) && f.Value is byte
                           && storeType.Facets.TryGetValue("Scale", false, out s) && s.Value is byte
                        ? TypeUsage.CreateDecimalTypeUsage(edm, (byte)f.Value, (byte)s.Value)
                        : TypeUsage.CreateDecimalTypeUsage(edm);
                default:
                    return TypeUsage.CreateDefaultTypeUsage(edm);
            }
        }

        public override TypeUsage GetStoreType(TypeUsage edmType)
        {
            var kind = ((PrimitiveType)edmType.EdmType).PrimitiveTypeKind.ToString();
            Facet f;
            if (kind == "String")
            {
                if (edmType.Facets.TryGetValue("MaxLength", false, out f) && f.Value is int && !f.IsUnbounded && (int)f.Value <= 16383)
                    return TypeUsage.CreateStringTypeUsage(StoreType("varchar"), true, false, (int)f.Value);
                return TypeUsage.CreateStringTypeUsage(StoreType("longtext"), true, false);
            }
            if (kind == "Decimal")
            {
                Facet s;
                if (edmType.Facets.TryGetValue("Precision", false, out f) && f.Value is byte
                    && edmType.Facets.TryGetValue("Scale", false, out s) && s.Value is byte)
                    return TypeUsage.CreateDecimalTypeUsage(StoreType("decimal"), (byte)f.Value, (byte)s.Value);
                return TypeUsage.CreateDecimalTypeUsage(StoreType("decimal"), 18, 2);
            }
            // Kinds other than String and Decimal take the first row with the same EDM kind, such
            // as Boolean to bool or Int32 to int. Kinds with no row, such as Int16, Byte, Guid or
            // Binary, throw here, whereas MySql.Data.Entity maps them to store types.
            var row = Types.FirstOrDefault(t => t[1] == kind);
            if (row == null)
                throw new NotSupportedException("MariaDb.EntityFramework does not map the type " + kind + ".");
            return TypeUsage.CreateDefaultTypeUsage(StoreType(row[0]));
        }

        private PrimitiveType StoreType(string name)
        {
            return StoreTypeNameToStorePrimitiveType[name];
        }
    }
}
