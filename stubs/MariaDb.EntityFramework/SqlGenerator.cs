// Part of the stand-in for the MySQL EF6 provider package: turns EF6 command trees (queries, inserts,
// updates, deletes) into MariaDB SQL. Each relational node becomes one SELECT (Sel) that the node above
// extends when it can (WHERE, ORDER BY, LIMIT, GROUP BY on the same level) and wraps as a derived table
// when it cannot. Sorts stay on the outer level, because MariaDB drops ORDER BY in a derived table without LIMIT.
// APPLY (MariaDB has no LATERAL) is supported when its right side yields at most one row: each of its
// columns becomes a correlated scalar subquery, all sorted alike with ties broken by every column, so that they read one whole row.
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Globalization;
using System.Linq;
using System.Text;
using MySql.Data.MySqlClient;

namespace MariaDb.EntityFramework
{
    // The named values of a row; each value is a SQL expression (string) or a nested Row.
    internal sealed class Row : List<KeyValuePair<string, object>>
    {
        public void Add(string name, object value) { Add(new KeyValuePair<string, object>(name, value)); }

        public object Get(string name)
        {
            foreach (var p in this) if (p.Key == name) return p.Value;
            throw new InvalidOperationException("No column " + name + ".");
        }
    }

    // One SELECT being built. Out holds its result: a SQL expression over the aliases of From, or a Row of them.
    internal sealed class Sel
    {
        public object Out;
        public string From, Where, GroupBy, OrderBy, Limit, Offset; // GroupBy "" = aggregate without keys
        public bool Distinct, Joined;
        public bool Clean { get { return Where == null && GroupBy == null && OrderBy == null && Limit == null && Offset == null && !Distinct; } }
    }

    internal sealed class SqlGenerator
    {
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        private readonly MySqlCommand command;
        private readonly Dictionary<string, object> vars = new Dictionary<string, object>();
        private int aliases;
        private bool dml; // in insert/update/delete trees, constants go as parameters
        public Type[] ColumnTypes;

        public SqlGenerator(MySqlCommand command) { this.command = command; }

        public string Generate(DbCommandTree tree)
        {
            var query = tree as DbQueryCommandTree;
            if (query != null)
            {
                ColumnTypes = ClrTypes(((CollectionType)query.Query.ResultType.EdmType).TypeUsage);
                return Sql(Rel(query.Query));
            }
            dml = true;
            var m = (DbModificationCommandTree)tree;
            var set = ((DbScanExpression)m.Target.Expression).Target;
            var table = Quote(set.Table ?? set.Name);
            var columns = Columns(set.ElementType, null);
            vars[m.Target.VariableName] = columns;
            var insert = tree as DbInsertCommandTree;
            if (insert != null)
            {
                var clauses = insert.SetClauses.Cast<DbSetClause>().ToList();
                var sql = "INSERT INTO " + table + " (" + string.Join(", ", clauses.Select(c => Expr(c.Property))) +
                          ") VALUES (" + string.Join(", ", clauses.Select(c => Expr(c.Value))) + ")";
                if (insert.Returning == null) return sql;
                // Server-generated values are read in the same statement through RETURNING, a
                // MariaDB clause, whereas MySql.Data.Entity follows the INSERT with a SELECT keyed
                // on LAST_INSERT_ID(). The returned columns are aliased by property name and typed
                // through ColumnTypes.
                ColumnTypes = ClrTypes(insert.Returning.ResultType);
                var row = (Row)Val(insert.Returning);
                return sql + " RETURNING " + string.Join(", ", row.Select(p => (string)p.Value + " AS " + Quote(p.Key)));
            }
            var update = tree as DbUpdateCommandTree;
            if (update != null)
            {
                if (update.Returning != null)
                    throw new NotSupportedException("MariaDb.EntityFramework: UPDATE with server-generated values is not supported.");
                var sets = update.SetClauses.Cast<DbSetClause>().Select(c => Expr(c.Property) + " = " + Expr(c.Value)).ToList();
                if (sets.Count == 0) // nothing to change: still touch the row so that the found-rows count is right
                    sets.Add((string)columns[0].Value + " = " + (string)columns[0].Value);
                return "UPDATE " + table + " SET " + string.Join(", ", sets) + " WHERE " + Expr(update.Predicate);
            }
            return "DELETE FROM " + table + " WHERE " + Expr(((DbDeleteCommandTree)tree).Predicate);
        }

        // ---- relational nodes -------------------------------------------------------------------

        private Sel Rel(DbExpression e)
        {
            Sel s;
            switch (e.ExpressionKind)
            {
                case DbExpressionKind.Scan:
                    var target = ((DbScanExpression)e).Target;
                    var alias = Alias();
                    return new Sel { From = Quote(target.Table ?? target.Name) + " AS " + alias, Out = Columns(target.ElementType, alias) };
                case DbExpressionKind.Filter:
                    var filter = (DbFilterExpression)e;
                    s = Input(filter.Input, x => x.Limit != null || x.Offset != null || x.Distinct || x.GroupBy != null);
                    var predicate = Expr(filter.Predicate);
                    s.Where = s.Where == null ? predicate : "(" + s.Where + " AND " + predicate + ")";
                    return s;
                case DbExpressionKind.Project:
                    var project = (DbProjectExpression)e;
                    s = Input(project.Input, x => x.Distinct);
                    s.Out = Val(project.Projection);
                    return s;
                case DbExpressionKind.Sort:
                    var sort = (DbSortExpression)e;
                    s = Input(sort.Input, x => x.Limit != null || x.Offset != null || x.Distinct);
                    s.OrderBy = Keys(sort.SortOrder);
                    return s;
                case DbExpressionKind.Skip:
                    var skip = (DbSkipExpression)e;
                    s = Input(skip.Input, x => x.Limit != null || x.Offset != null || x.Distinct);
                    s.OrderBy = Keys(skip.SortOrder);
                    s.Offset = Expr(skip.Count);
                    return s;
                case DbExpressionKind.Limit:
                    var limit = (DbLimitExpression)e;
                    s = Rel(limit.Argument);
                    if (s.Limit != null) s = Wrap(s);
                    s.Limit = Expr(limit.Limit);
                    return s;
                case DbExpressionKind.Distinct:
                    s = Rel(((DbDistinctExpression)e).Argument);
                    if (s.Limit != null || s.Offset != null || s.Distinct) s = Wrap(s);
                    s.Distinct = true;
                    s.OrderBy = null;
                    return s;
                case DbExpressionKind.GroupBy:
                    return GroupBy((DbGroupByExpression)e);
                case DbExpressionKind.InnerJoin:
                case DbExpressionKind.LeftOuterJoin:
                    var join = (DbJoinExpression)e;
                    var left = JoinInput(join.Left, false);
                    var right = JoinInput(join.Right, true);
                    return new Sel
                    {
                        From = left.From + (e.ExpressionKind == DbExpressionKind.InnerJoin ? " INNER JOIN " : " LEFT JOIN ") +
                               right.From + " ON " + Expr(join.JoinCondition),
                        Out = new Row { { join.Left.VariableName, left.Out }, { join.Right.VariableName, right.Out } },
                        Joined = true
                    };
                case DbExpressionKind.CrossJoin:
                    var inputs = ((DbCrossJoinExpression)e).Inputs;
                    var sels = inputs.Select((b, i) => JoinInput(b, i > 0)).ToList();
                    var outs = new Row();
                    for (var i = 0; i < inputs.Count; i++) outs.Add(inputs[i].VariableName, sels[i].Out);
                    return new Sel { From = string.Join(" CROSS JOIN ", sels.Select(x => x.From)), Out = outs, Joined = true };
                case DbExpressionKind.CrossApply:
                case DbExpressionKind.OuterApply:
                    return Apply((DbApplyExpression)e);
                case DbExpressionKind.UnionAll:
                case DbExpressionKind.Intersect:
                case DbExpressionKind.Except:
                    var binary = (DbBinaryExpression)e;
                    var l = Rel(binary.Left);
                    var r = Rel(binary.Right);
                    var op = e.ExpressionKind == DbExpressionKind.UnionAll ? " UNION ALL " : e.ExpressionKind == DbExpressionKind.Intersect ? " INTERSECT " : " EXCEPT ";
                    return Derived("(" + Sql(l) + ")" + op + "(" + Sql(r) + ")", l.Out);
                case DbExpressionKind.NewInstance: // a collection of constant rows
                    var rows = ((DbNewInstanceExpression)e).Arguments.Select(Val).ToList();
                    if (rows.Count == 0) throw new NotSupportedException("MariaDb.EntityFramework: empty constant collection.");
                    return Derived(string.Join(" UNION ALL ", rows.Select(x => "SELECT " + SelectList(x))), rows[0]);
                default:
                    throw new NotSupportedException("MariaDb.EntityFramework cannot translate " + e.ExpressionKind + ".");
            }
        }

        // The input of a node: extended in place unless the node may not go on the same level.
        private Sel Input(DbExpressionBinding binding, Func<Sel, bool> mustWrap)
        {
            var s = Rel(binding.Expression);
            if (mustWrap(s)) s = Wrap(s);
            vars[binding.VariableName] = s.Out;
            return s;
        }

        private Sel JoinInput(DbExpressionBinding binding, bool right)
        {
            var s = Rel(binding.Expression);
            if (!s.Clean) s = Wrap(s);
            else if (right && s.Joined) s.From = "(" + s.From + ")";
            vars[binding.VariableName] = s.Out;
            return s;
        }

        private Sel GroupBy(DbGroupByExpression g)
        {
            var s = Rel(g.Input.Expression);
            if (s.Limit != null || s.Offset != null || s.Distinct || s.GroupBy != null) s = Wrap(s);
            vars[g.Input.VariableName] = vars[g.Input.GroupVariableName] = s.Out;
            var keys = g.Keys.Select(Expr).ToList();
            var props = Props(((CollectionType)g.ResultType.EdmType).TypeUsage.EdmType);
            var row = new Row();
            for (var i = 0; i < keys.Count; i++) row.Add(props[i].Name, keys[i]);
            for (var i = 0; i < g.Aggregates.Count; i++) row.Add(props[keys.Count + i].Name, Aggregate(g.Aggregates[i]));
            s.Out = row;
            s.GroupBy = string.Join(", ", keys);
            s.OrderBy = null;
            return s;
        }

        private string Aggregate(DbAggregate aggregate)
        {
            var f = aggregate as DbFunctionAggregate;
            if (f == null) throw new NotSupportedException("MariaDb.EntityFramework: nested collections in GROUP BY are not supported.");
            var name = f.Function.Name.ToUpperInvariant();
            if (name == "BIGCOUNT") name = "COUNT";
            return name + "(" + (f.Distinct ? "DISTINCT " : "") + string.Join(", ", f.Arguments.Select(Expr)) + ")";
        }

        // APPLY whose right side yields at most one row (LIMIT 1, or an aggregate without keys).
        private Sel Apply(DbApplyExpression e)
        {
            var left = JoinInput(e.Input, false);
            var r = Rel(e.Apply.Expression);
            if (r.Offset != null || r.Distinct || !(r.Limit == "1" || r.GroupBy == ""))
                throw new NotSupportedException("MariaDb.EntityFramework: APPLY is supported only with at most one row on its right side.");
            if (r.Limit == "1") r.OrderBy = (r.OrderBy == null ? "" : r.OrderBy + ", ") + string.Join(", ", Leaves(r.Out));
            var s = new Sel
            {
                From = left.From,
                Out = new Row { { e.Input.VariableName, left.Out }, { e.Apply.VariableName, MapLeaves(r.Out, (leaf, i) => "(" + Sql(r, leaf) + ")") } },
                Joined = left.Joined
            };
            if (e.ExpressionKind == DbExpressionKind.CrossApply && r.GroupBy != "") s.Where = "EXISTS (" + Sql(r, "1") + ")";
            return s;
        }

        private Sel Wrap(Sel s)
        {
            return Derived(Sql(s), s.Out);
        }

        private Sel Derived(string sql, object shape)
        {
            var alias = Alias();
            var names = Names(shape);
            return new Sel { From = "(" + sql + ") AS " + alias, Out = MapLeaves(shape, (leaf, i) => alias + "." + Quote(names[i])) };
        }

        private string Sql(Sel s, string onlyColumn = null)
        {
            var sb = new StringBuilder("SELECT ");
            if (s.Distinct) sb.Append("DISTINCT ");
            sb.Append(onlyColumn ?? SelectList(s.Out));
            sb.Append(" FROM ").Append(s.From);
            if (s.Where != null) sb.Append(" WHERE ").Append(s.Where);
            if (!string.IsNullOrEmpty(s.GroupBy)) sb.Append(" GROUP BY ").Append(s.GroupBy);
            if (s.OrderBy != null) sb.Append(" ORDER BY ").Append(s.OrderBy);
            if (s.Limit != null) sb.Append(" LIMIT ").Append(s.Limit);
            else if (s.Offset != null) sb.Append(" LIMIT 18446744073709551615");
            if (s.Offset != null) sb.Append(" OFFSET ").Append(s.Offset);
            return sb.ToString();
        }

        private static string SelectList(object shape)
        {
            var leaves = Leaves(shape);
            var names = Names(shape);
            return string.Join(", ", leaves.Select((x, i) => x + " AS " + Quote(names[i])));
        }

        private string Keys(IEnumerable<DbSortClause> keys)
        {
            return string.Join(", ", keys.Select(k => Expr(k.Expression) + (k.Ascending ? "" : " DESC")));
        }

        // ---- shapes -----------------------------------------------------------------------------

        private static List<string> Leaves(object shape)
        {
            var list = new List<string>();
            MapLeaves(shape, (leaf, i) => { list.Add(leaf); return leaf; });
            return list;
        }

        // Column names of a shape's leaves: the property names, made unique (MariaDB ignores their case).
        private static List<string> Names(object shape)
        {
            var names = new List<string>();
            Action<object, string> walk = null;
            walk = (x, name) =>
            {
                var row = x as Row;
                if (row == null) names.Add(name);
                else foreach (var p in row) walk(p.Value, p.Key);
            };
            walk(shape, "X");
            return names.Select((n, i) => names.Count(m => string.Equals(m, n, StringComparison.OrdinalIgnoreCase)) > 1 ? n + "_" + i : n).ToList();
        }

        private static object MapLeaves(object shape, Func<string, int, string> f)
        {
            var count = 0;
            Func<object, object> map = null;
            map = x =>
            {
                var row = x as Row;
                if (row == null) return f((string)x, count++);
                var copy = new Row();
                foreach (var p in row) copy.Add(p.Key, map(p.Value));
                return copy;
            };
            return map(shape);
        }

        private static Row Columns(EdmType type, string alias)
        {
            var row = new Row();
            foreach (var p in Props(type)) row.Add(p.Name, (alias == null ? "" : alias + ".") + Quote(p.Name));
            return row;
        }

        private static List<EdmProperty> Props(EdmType type)
        {
            return ((StructuralType)type).Members.OfType<EdmProperty>().ToList();
        }

        private static Type[] ClrTypes(TypeUsage type)
        {
            var list = new List<Type>();
            Action<EdmType> walk = null;
            walk = t =>
            {
                if (t is PrimitiveType) list.Add(((PrimitiveType)t).ClrEquivalentType);
                else if (t is StructuralType) foreach (var p in Props(t)) walk(p.TypeUsage.EdmType);
                else list.Add(null);
            };
            walk(type.EdmType);
            return list.ToArray();
        }

        private string Alias() { return "a" + ++aliases; }

        private static string Quote(string name) { return "`" + name.Replace("`", "``") + "`"; }

        // ---- scalar expressions -----------------------------------------------------------------

        // A value that may be a row: variables, their properties, and row constructors.
        private object Val(DbExpression e)
        {
            switch (e.ExpressionKind)
            {
                case DbExpressionKind.VariableReference:
                    return vars[((DbVariableReferenceExpression)e).VariableName];
                case DbExpressionKind.Property:
                    var p = (DbPropertyExpression)e;
                    var row = Val(p.Instance) as Row;
                    if (row == null) throw new NotSupportedException("MariaDb.EntityFramework: property " + p.Property.Name + " of a non-row value.");
                    return row.Get(p.Property.Name);
                case DbExpressionKind.NewInstance:
                    if (!(e.ResultType.EdmType is StructuralType)) break;
                    var args = ((DbNewInstanceExpression)e).Arguments;
                    var props = Props(e.ResultType.EdmType);
                    var result = new Row();
                    for (var i = 0; i < args.Count; i++) result.Add(props[i].Name, Val(args[i]));
                    return result;
            }
            return Expr(e);
        }

        private static readonly Dictionary<DbExpressionKind, string> Operators = new Dictionary<DbExpressionKind, string>
        {
            { DbExpressionKind.Equals, " = " }, { DbExpressionKind.NotEquals, " <> " }, { DbExpressionKind.LessThan, " < " },
            { DbExpressionKind.LessThanOrEquals, " <= " }, { DbExpressionKind.GreaterThan, " > " }, { DbExpressionKind.GreaterThanOrEquals, " >= " },
            { DbExpressionKind.And, " AND " }, { DbExpressionKind.Or, " OR " },
            { DbExpressionKind.Plus, " + " }, { DbExpressionKind.Minus, " - " }, { DbExpressionKind.Multiply, " * " }, { DbExpressionKind.Modulo, " % " }
        };

        private string Expr(DbExpression e)
        {
            string op;
            if (Operators.TryGetValue(e.ExpressionKind, out op))
            {
                var b = e as DbBinaryExpression;
                return "(" + (b != null ? Expr(b.Left) + op + Expr(b.Right) : string.Join(op, ((DbArithmeticExpression)e).Arguments.Select(Expr))) + ")";
            }
            switch (e.ExpressionKind)
            {
                case DbExpressionKind.VariableReference:
                case DbExpressionKind.Property:
                case DbExpressionKind.NewInstance:
                    var v = Val(e) as string;
                    if (v == null) throw new NotSupportedException("MariaDb.EntityFramework: a row where a single value is expected.");
                    return v;
                case DbExpressionKind.Constant:
                    return Literal(((DbConstantExpression)e).Value);
                case DbExpressionKind.Null:
                    return "NULL";
                case DbExpressionKind.ParameterReference:
                    return "@" + ((DbParameterReferenceExpression)e).ParameterName;
                case DbExpressionKind.Not:
                    var not = ((DbNotExpression)e).Argument; // Any() arrives as NOT IsEmpty
                    if (not.ExpressionKind == DbExpressionKind.IsEmpty) return "EXISTS (" + Sql(Rel(((DbIsEmptyExpression)not).Argument)) + ")";
                    return "(NOT " + Expr(not) + ")";
                case DbExpressionKind.IsNull: return "(" + Expr(((DbIsNullExpression)e).Argument) + " IS NULL)";
                case DbExpressionKind.Divide:
                    var kind = ((PrimitiveType)e.ResultType.EdmType).PrimitiveTypeKind;
                    var integer = kind == PrimitiveTypeKind.Int32 || kind == PrimitiveTypeKind.Int64 || kind == PrimitiveTypeKind.Int16 || kind == PrimitiveTypeKind.Byte || kind == PrimitiveTypeKind.SByte;
                    var args = ((DbArithmeticExpression)e).Arguments;
                    return "(" + Expr(args[0]) + (integer ? " DIV " : " / ") + Expr(args[1]) + ")";
                case DbExpressionKind.UnaryMinus: return "(-" + Expr(((DbArithmeticExpression)e).Arguments[0]) + ")";
                case DbExpressionKind.Case:
                    var c = (DbCaseExpression)e;
                    var sb = new StringBuilder("CASE");
                    for (var i = 0; i < c.When.Count; i++) sb.Append(" WHEN ").Append(Expr(c.When[i])).Append(" THEN ").Append(Expr(c.Then[i]));
                    return sb.Append(" ELSE ").Append(Expr(c.Else)).Append(" END").ToString();
                case DbExpressionKind.Cast:
                    return "CAST(" + Expr(((DbCastExpression)e).Argument) + " AS " + CastType(e.ResultType) + ")";
                case DbExpressionKind.Like:
                    var like = (DbLikeExpression)e;
                    return "(" + Expr(like.Argument) + " LIKE " + Expr(like.Pattern) +
                           (like.Escape.ExpressionKind == DbExpressionKind.Null ? "" : " ESCAPE " + Expr(like.Escape)) + ")";
                case DbExpressionKind.In:
                    var @in = (DbInExpression)e;
                    return "(" + Expr(@in.Item) + " IN (" + string.Join(", ", @in.List.Select(Expr)) + "))";
                case DbExpressionKind.IsEmpty:
                    return "NOT EXISTS (" + Sql(Rel(((DbIsEmptyExpression)e).Argument)) + ")";
                case DbExpressionKind.Element:
                    return "(" + Sql(Rel(((DbElementExpression)e).Argument)) + ")";
                case DbExpressionKind.Function:
                    return Function((DbFunctionExpression)e);
            }
            throw new NotSupportedException("MariaDb.EntityFramework cannot translate " + e.ExpressionKind + ".");
        }

        private string Literal(object value)
        {
            if (dml) // values written by SaveChanges go as parameters
            {
                var name = "p" + command.Parameters.Count;
                command.Parameters.Add(new MySqlParameter(name, value ?? DBNull.Value));
                return "@" + name;
            }
            if (value is bool) return (bool)value ? "1" : "0";
            if (value is string) return "'" + ((string)value).Replace("\\", "\\\\").Replace("'", "''") + "'";
            if (value is DateTime) return "'" + ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.ffffff", Inv) + "'";
            if (value is double || value is float)
            {
                var text = Convert.ToDouble(value).ToString("R", Inv);
                return text.Contains("E") ? text : text + "E0";
            }
            return Convert.ToString(value, Inv);
        }

        private static string CastType(TypeUsage type)
        {
            switch (((PrimitiveType)type.EdmType).PrimitiveTypeKind)
            {
                case PrimitiveTypeKind.Boolean:
                case PrimitiveTypeKind.Byte:
                case PrimitiveTypeKind.SByte:
                case PrimitiveTypeKind.Int16:
                case PrimitiveTypeKind.Int32:
                case PrimitiveTypeKind.Int64: return "SIGNED";
                case PrimitiveTypeKind.Double: return "DOUBLE";
                case PrimitiveTypeKind.Single: return "FLOAT";
                case PrimitiveTypeKind.DateTime: return "DATETIME(6)";
                case PrimitiveTypeKind.Decimal:
                    Facet p, s;
                    var precision = type.Facets.TryGetValue("Precision", false, out p) && p.Value is byte ? (byte)p.Value : 38;
                    var scale = type.Facets.TryGetValue("Scale", false, out s) && s.Value is byte ? (byte)s.Value : 8;
                    return "DECIMAL(" + precision + ", " + scale + ")";
                default: return "CHAR";
            }
        }

        private string Function(DbFunctionExpression e)
        {
            var a = e.Arguments.Select(Expr).ToList();
            var name = e.Function.Name;
            if (e.Function.NamespaceName != "Edm") return name + "(" + string.Join(", ", a) + ")";
            switch (name)
            {
                case "Year": case "Month": case "Day": case "Hour": case "Minute": case "Second": case "DayOfYear":
                case "Abs": case "Ceiling": case "Floor": case "Power": case "Round": case "Truncate":
                case "Left": case "Right": case "Replace": case "Reverse": case "Substring": case "Concat":
                case "Trim": case "LTrim": case "RTrim":
                    return name.ToUpperInvariant() + "(" + string.Join(", ", a) + ")";
                case "Millisecond": return "(MICROSECOND(" + a[0] + ") DIV 1000)";
                case "CurrentDateTime": case "CurrentDateTimeOffset": return "NOW()";
                case "CurrentUtcDateTime": return "UTC_TIMESTAMP()";
                case "TruncateTime": return "CAST(DATE(" + a[0] + ") AS DATETIME)";
                case "AddYears": case "AddMonths": case "AddDays": case "AddHours": case "AddMinutes": case "AddSeconds":
                    return "DATE_ADD(" + a[0] + ", INTERVAL " + a[1] + " " + name.Substring(3, name.Length - 4).ToUpperInvariant() + ")";
                case "DiffDays": return "DATEDIFF(" + a[1] + ", " + a[0] + ")";
                case "DiffYears": case "DiffMonths": case "DiffHours": case "DiffMinutes": case "DiffSeconds":
                    return "TIMESTAMPDIFF(" + name.Substring(4, name.Length - 5).ToUpperInvariant() + ", " + a[0] + ", " + a[1] + ")";
                case "Length": return "CHAR_LENGTH(" + a[0] + ")";
                case "ToLower": return "LOWER(" + a[0] + ")";
                case "ToUpper": return "UPPER(" + a[0] + ")";
                case "IndexOf": return "LOCATE(" + a[0] + ", " + a[1] + ")";
                case "Contains": return "(LOCATE(" + a[1] + ", " + a[0] + ") > 0)";
                case "StartsWith": return "(LOCATE(" + a[1] + ", " + a[0] + ") = 1)";
                case "EndsWith": return "(RIGHT(" + a[0] + ", CHAR_LENGTH(" + a[1] + ")) = " + a[1] + ")";
            }
            // Canonical functions not listed above, such as NewGuid or the bitwise ones, throw
            // here, while MySql.Data.Entity translates them.
            throw new NotSupportedException("MariaDb.EntityFramework cannot translate the function " + name + ".");
        }
    }
}
