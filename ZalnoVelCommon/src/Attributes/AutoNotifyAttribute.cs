/*
 * Marks a property, once and not inherited, with a property name that is exposed through the
 * inherited Name.
 */
using System;

namespace ZalnoVel.Common.Attributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    public class AutoNotifyAttribute : AttributeBase
    {
        public AutoNotifyAttribute(string propertyName)
            : base(propertyName)
        {

        }
    }
}
