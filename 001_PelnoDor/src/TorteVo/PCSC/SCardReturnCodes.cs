/*
 * Names the PC/SC status codes the program tells apart and attaches a user message to each through
 * the Description attribute from PelnoDor.Infrastructure.PCSC. The uint base type holds codes with
 * the top bit set. WinSCardDllImport casts each native int status to this enum and reads the
 * Description when it builds a CardReaderException.
 */
using PelnoDor.Infrastructure.PCSC;

namespace TorteVo.PCSC
{
    /// <summary>
    /// Return codes of the PC/SC functions; the description is the message shown to the user.
    /// </summary>
    public enum SCardReturnCodes : uint
    {
        [Description("Операция выполнена успешно.")]
        Success = 0x00000000,
        [Description("Внутренняя ошибка службы смарт-карт.")]
        InternalError = 0x80100001,
        [Description("Операция отменена.")]
        Canceled = 0x80100002,
        [Description("Неверный дескриптор.")]
        InvalidHandle = 0x80100003,
        [Description("Неверный параметр.")]
        InvalidParameter = 0x80100004,
        [Description("Недостаточно памяти.")]
        NoMemory = 0x80100006,
        [Description("Буфер для данных слишком мал.")]
        InsufficientBuffer = 0x80100008,
        [Description("Устройство чтения не найдено.")]
        UnknownReader = 0x80100009,
        [Description("Время ожидания истекло.")]
        Timeout = 0x8010000A,
        [Description("Карта используется другим приложением.")]
        SharingViolation = 0x8010000B,
        [Description("Карта не вставлена в устройство чтения.")]
        NoSmartcard = 0x8010000C,
        [Description("Неизвестная карта.")]
        UnknownCard = 0x8010000D,
        [Description("Протокол карты не поддерживается.")]
        ProtoMismatch = 0x8010000F,
        [Description("Устройство чтения не готово.")]
        NotReady = 0x80100010,
        [Description("Устройство чтения недоступно.")]
        ReaderUnavailable = 0x80100017,
        [Description("Служба смарт-карт не запущена.")]
        NoService = 0x8010001D,
        [Description("Служба смарт-карт остановлена.")]
        ServiceStopped = 0x8010001E,
        [Description("Устройства чтения не найдены.")]
        NoReadersAvailable = 0x8010002E,
        [Description("Карта не поддерживается.")]
        UnsupportedCard = 0x80100065,
        [Description("Карта не отвечает.")]
        UnresponsiveCard = 0x80100066,
        [Description("Нет питания карты.")]
        UnpoweredCard = 0x80100067,
        [Description("Карта была сброшена.")]
        ResetCard = 0x80100068,
        [Description("Карта извлечена из устройства чтения.")]
        RemovedCard = 0x80100069
    }
}
