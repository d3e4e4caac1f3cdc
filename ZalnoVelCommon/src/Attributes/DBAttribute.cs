/*
 * Tags a class with one or more database ids, each readable through its own Name.
 */
using System;

namespace ZalnoVel.Common.Attributes
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public class DBAttribute : AttributeBase
    {
        public DBAttribute(string dbId)
            : base(dbId)
        {

        }
    }
}
