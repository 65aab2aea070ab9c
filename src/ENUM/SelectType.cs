/*
 * Selection contexts numbered from 1, so a zeroed value matches no member.
 */
namespace ENUM
{
    public enum SelectType
    {
        Leader = 1,
        Tower,
        SPParty,
        Explore,
        PvP,
        PvPDef,
        Cave,
    }
}
