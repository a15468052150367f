/*
 * Card kinds numbered 1 to 4; no member has the default value 0, so an unset field holds an
 * unnamed value.
 */
namespace EvvaZa.Services.ASN
{
    public enum EquipmentType : byte
    {
        DriverCard = 1,
        WorkshopCard = 2,
        ControlCard = 3,
        CompanyCard = 4
    }
}
