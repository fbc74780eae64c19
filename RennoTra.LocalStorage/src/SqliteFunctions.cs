/*
 * Defines .NET scalar functions for SQLite, named by their SQLiteFunction attributes. upper and
 * lower reuse the names of SQLite's built-ins, and inValues is a membership test for queries.
 */
using System;
using System.Data.SQLite;

namespace RennoTra.LocalStorage
{
    public static class SqliteFunctions
    {
        [SQLiteFunction(Name = "upper", Arguments = 1, FuncType = FunctionType.Scalar)]
        public class UCase : SQLiteFunction
        {
            public override object Invoke(object[] args)
            {
                if (args.Length == 0 || args[0] == null)
                    return null;

                // ToUpper follows the current culture and also folds non-ASCII letters such as
                // Cyrillic, unlike SQLite's built-in upper.
                return args[0].ToString().ToUpper();
            }
        }

        [SQLiteFunction(Name = "lower", Arguments = 1, FuncType = FunctionType.Scalar)]
        public class LCase : SQLiteFunction
        {
            public override object Invoke(object[] args)
            {
                if (args.Length == 0 || args[0] == null)
                    return null;

                return args[0].ToString().ToLower();
            }
        }

        [SQLiteFunction(Name = "inValues", Arguments = -1, FuncType = FunctionType.Scalar)]
        public class InValues : SQLiteFunction
        {
            /// <summary>
            /// Returns 1 when the first argument matches any later one, otherwise 0. For example,
            /// inValues(Code, 'A', 'B') with Code 'B' gives 1. Fewer than two arguments or a NULL
            /// first value give 0.
            /// </summary>
            public override object Invoke(object[] args)
            {
                if (args.Length < 2 || args[0] == DBNull.Value)
                    return 0;

                for (int i = 1; i < args.Length; i++)
                {
                    //для строк - строковые
                    if (args[i] is string v2 && args[0] is string v0 && v2.EqualsInvariant(v0))
                        return 1;

                    // Non-strings use Equals, which needs the same boxed type, so integer 5 and
                    // real 5.0 do not match.
                    if (args[i].Equals(args[0]))
                        return 1;
                }

                return 0;
            }
        }
    }
}
