/*
 * Marks a property, once and not inherited, with a JSON key that is readable through Name.
 */
using System;

namespace ZalnoVel.Common.Attributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    public class JsonAttribute : AttributeBase
    {
        public JsonAttribute(string jsonKey)
            : base(jsonKey)
        {

        }
    }
}
