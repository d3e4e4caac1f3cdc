/*
 * Book file formats, each with a fixed numeric code from 0 to 4.
 */
namespace ZalnoVel.BizModel.Entity
{
    public enum BOOK_FORMAT
    {
        TXT = 0,
        PDF = 1,
        DOC = 2,
        JPG = 3,
        SNB = 4
    }
}
