/*
 * Declares a filter contract that receives a collection of books and returns nothing.
 */
using System.Collections.Generic;
using ZalnoVel.BizModel.DataModel;

namespace ZalnoVel.UI
{
    public interface IShelfFilter
    {
        void Filter(ICollection<Book> source);
    }
}
