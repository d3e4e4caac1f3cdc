/*
 * Tags a class, once and not inherited, with a table name in Name and an optional Alias set as a
 * named argument.
 */
using System;

namespace ZalnoVel.Common.Attributes
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class TableAttribute : AttributeBase
    {
        public TableAttribute(string tableName)
            : base(tableName)
        {

        }

        public string Alias
        {
            set;
            get;
        }
    }
}
