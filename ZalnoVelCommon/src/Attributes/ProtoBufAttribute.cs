/*
 * Tags a class with one or more message names, and each instance exposes its name through Name.
 */
using System;

namespace ZalnoVel.Common.Attributes
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public class ProtoBufAttribute : AttributeBase
    {
        public ProtoBufAttribute(string msgname)
            : base(msgname)
        {

        }
    }
}
