/*
 * Shelf views. The upper-case names and LocalBook are aliases, so LocalBook equals USER_BOOKS,
 * which equals Zalnovel (1).
 */
namespace ZalnoVel.BizModel.ViewModel
{
    public enum ShelfType
    {
        Unknown = 0,       // 未知
        Zalnovel = 1,      // 书城中
        Search = 2,        // 搜索
        Update = 3,        // 更新
        LocalBook = USER_BOOKS, // 本地书
        USER_BOOKS = Zalnovel, SEARCH = Search, UPDATE = Update,
    }
}
