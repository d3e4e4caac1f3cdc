/*
 * Event data that carries the keyword text of a search request.
 */
using System;

namespace ZalnoVel.UI
{
    public class SearchRequestedArg : EventArgs
    {
        public string Keyword { get; set; }
    }
}
