/*
 * Holds a book's rating summary: a vote count, an average rate and one value for each star level
 * from five down to one.
 */
using ZalnoVel.BizModel.DataModel;

namespace ZalnoVel.BizModel.Entity
{
    public class BookRate : EntityBase
    {
        public int Votecount { get; set; }
        public double Avgrate { get; set; }
        public double Five { get; set; }
        public double Four { get; set; }
        public double Three { get; set; }
        public double Two { get; set; }
        public double One { get; set; }
    }
}
