/*
 * Lists the CLR types that count as supported column types, and checks a type against them.
 */
using System;

namespace ZalnoVel.Common.Misc
{
    /// <summary>
    /// 扩展支持的类型
    /// </summary>
    public static class SqlType
    {
        /// <summary>
        /// Uses exact Type equality, so derived types and nullable forms such as int? are not
        /// valid. The fields are writable, so reassigning one changes what passes.
        /// </summary>
        public static bool IsValid(Type type)
        {
            if (type.Equals(SqlType.INT)
                || type.Equals(SqlType.LONG)
                || type.Equals(SqlType.FLOAT)
                || type.Equals(SqlType.TEXT)
                || type.Equals(SqlType.DATE_TIME)
                || type.Equals(SqlType.BOOLEAN)
                )
            {
                return true;
            }
            return false;
        }


        //bool mapped to int in sqlite
        public static Type BOOLEAN = typeof(bool);
        public static Type INT = typeof(int);
        public static Type LONG = typeof(long);
        /// <summary>
        /// FLOAT is double, so typeof(float) fails IsValid.
        /// </summary>
        public static Type FLOAT = typeof(double);
        public static Type TEXT = typeof(string);
        public static Type DATE_TIME = typeof(DateTime);
    }
}
