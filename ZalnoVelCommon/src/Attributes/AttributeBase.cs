/*
 * Base for every attribute here: keeps the one string its constructor gets and exposes it,
 * read-only, as Name.
 */
using System;

namespace ZalnoVel.Common.Attributes
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class AttributeBase : Attribute
    {
        private string _name;
        public AttributeBase(string name)
        {
            _name = name;
        }
        public string Name
        {
            get { return _name; }
        }
    }
}
