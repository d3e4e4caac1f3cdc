/*
 * Marks a property with a column name, kept in Name, and a primary-key flag that defaults to false
 * and can also be changed after construction.
 */
using System;

namespace ZalnoVel.Common.Attributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)] 
    public class ColumnAttribute : AttributeBase
    {
        private bool isPrimaryKey;
        public ColumnAttribute(string columnName, bool isPrimaryKey = false)
            : base(columnName)
        {
            IsPrimaryKey = isPrimaryKey;
        }

        public bool IsPrimaryKey
        {
            get { return isPrimaryKey; }
            set { isPrimaryKey = value; }
        }
    }
}
