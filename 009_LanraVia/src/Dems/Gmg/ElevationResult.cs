/*
 * Reports an elevation lookup outcome: Ok is 0, and every failure has a negative code.
 */
using static LanraVia.Db.EnumsConsts;
using LanraVia.Db;

namespace LanraVia.Dems.Gmg
{
    public enum ElevationResult
    {
        Ok = 0,
        NoValue = -1,
        OutOfBounds = -2,
        Error = -3,
    }
}
