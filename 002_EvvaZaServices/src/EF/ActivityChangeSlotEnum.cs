/*
 * Two slots; an unset field holds 0, which means Driver.
 */
namespace EvvaZa.Services.EF
{
    public enum ActivityChangeSlotEnum : int
    {
        Driver = 0,
        CoDriver = 1
    }
}
