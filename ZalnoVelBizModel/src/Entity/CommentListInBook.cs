/*
 * Pairs a list of comments with a separately set TotalCount, so the count need not equal
 * Comments.Count; Comments is null until assigned.
 */
using System.Collections.ObjectModel;
using ZalnoVel.BizModel.DataModel;

namespace ZalnoVel.BizModel.Entity
{
    public class CommentListInBook : EntityBase
    {
        public int TotalCount { get; set; }
        public ObservableCollection<Comment> Comments { get; set; }
    }
}
