/*
 * Measurement items for comparison; NONE comes first, so the default value means no item.
 */
namespace cyleLio.Model
{
    public enum ContrastItems
    {
        NONE,
        SNA,
        SNB,
        ANB,
        U1NA_M,
        U1NA,
        L1NB_M,
        L1NB,
        U1L1,
        U1SN,
        GOGN,
        Y,
        FMA,
        IMPA,
        FMIA
    }

}
