/*
 * Two card states; an unset field holds 0, which means Inserted.
 */
namespace EvvaZa.Services.EF
{
    public enum ActivityChangeCardStatusEnum : int
    {
        Inserted = 0,
        NotInserted = 1
    }
}
