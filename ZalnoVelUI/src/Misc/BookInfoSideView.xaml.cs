/*
 * Lists three catalog status values; NORMAL, being zero, is the default.
 */
namespace ZalnoVel.UI.Misc
{
    public enum CatalogStatus
    {
        NORMAL,
        WIDE,
        HIDDEN
    }
}
