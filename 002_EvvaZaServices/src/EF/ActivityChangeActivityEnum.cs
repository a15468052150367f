/*
 * Four activity kinds numbered 0 to 3; the default value 0 is BreakRest.
 */
namespace EvvaZa.Services.EF
{
    public enum ActivityChangeActivityEnum : int
    {
        BreakRest = 0,
        Availability = 1,
        Work = 2,
        Driving = 3,
    }
}
