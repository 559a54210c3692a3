/*
 * Time granularities from hour to month, numbered 0 to 3.
 */
namespace SollaLor.Enums
{
    public enum TimelineType
    {
        hour = 0,
        day = 1,
        week = 2,
        month = 3
    }
}
