/*
 * Declares an API exception carrying a message and, optionally, an underlying cause.
 */
using System;

namespace Qualarel.Api
{
    public class QualarelException : Exception
    {
        public QualarelException(String msg) : base(msg) { }
        public QualarelException(String msg, Exception e) : base(msg, e) { }
    }
}
