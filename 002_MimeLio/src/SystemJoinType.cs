/*
 * Enumerates six system identifiers used as join types.
 */
namespace MimeLio
{
    public enum SystemJoinType
    {
        SH7,
        SR9,
        ESTORE10,
        ISSYYTPROV3,
        ISSYYTV3,
        ISSZMV10
    }
}
