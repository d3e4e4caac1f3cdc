namespace Qualarel.Api.Entity
{
    /// <summary>
    /// A chapter's order status in the store's replies: free to read, or already paid for.
    /// </summary>
    public enum ChapterOrderStatus
    {
        NO_PAY = 0,
        HAS_PAY = 1
    }
}
