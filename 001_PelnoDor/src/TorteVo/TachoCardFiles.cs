namespace TorteVo
{
    /// <summary>
    /// The ushort base keeps every value to a two-byte file identifier. Declaration order has no
    /// effect: Enum.GetValues sorts by value, so EF_Events_Data (0x0502) comes before
    /// EF_Card_Download (0x0509).
    /// </summary>
    public enum TachoCardFiles : ushort
    {
        // Основной уровень
        EF_ICC = 0x0002,          // EF Идентификационные данные карты
        EF_IC = 0x0005,           // EF Идентификационные данные чип-модуля
        /// <summary>
        /// This is a dedicated file, not an elementary one. The 0x05xx entries are grouped as lying
        /// within it.
        /// </summary>
        DF_Tachograph = 0x0500,   // Выделенный файл тахографа

        // Уровень DF_Tachograph
        EF_Application_Identification = 0x0501, // EF Данные об идентификации применения

        // Меню безопасности
        EF_Card_CertificateGOST = 0xC200,       // EF Сертификат карты Гос
        EF_Key_Identificators = 0xC201,         // EF Идентификаторы ключей
        EF_Temporary_Cert = 0xC203,             // EF Временный сертификат
        EF_Cert_Request = 0xC204,               // EF Запрос сертификата
        EF_VU_Cert = 0xC205,                    // EF Сертификат БКТС
        EF_Archive_Requests = 0xC206,           // EF Архив запросов
        EF_VU_Cert_Request = 0xC207,            // EF Запрос сертификата БКТС
        EF_CA_CertificateGOST = 0xC208,         // EF Сертификат ЦА Гос

        // Тах.меню
        EF_Card_Download = 0x0509,              // EF Дата последней загрузки
        /// <summary>
        /// This entry (0x0520) sits among 0x050x values. Look files up by value, never by position.
        /// </summary>
        EF_Identification = 0x0520, //EF Идентификация водителя 
        EF_Card_Download_Driver = 0x050E, //EF Дата последней загрузки для водителя
        EF_Calibration = 0x050A,                // EF Калибровки
        EF_Sensor_Installation_Data = 0x050B,   // EF Данные об установке блока ДУТ
        EF_Controllor_Activity_Data = 0x050C,   // EF Действия нач.контроля с КТ
        EF_Company_Activity_Data = 0x050D,      // EF Действия владельца карты
        EF_Driving_Licence_Info = 0x0521,       // EF Информация о водительском удостоверении
        EF_Events_Data = 0x0502,                // EF Нарушения
        EF_Faults_Data = 0x0503,                // EF Неисправности
        EF_Driver_Activity_Data = 0x0504,       // EF Действия водителя с КТ
        EF_Vehicles_Used = 0x0505,              // EF Используемые ТС
        EF_Places = 0x0506,                     // EF Места
        EF_Current_Usage = 0x0507,              // EF Текущее использование
        EF_Control_Activity_Data = 0x0508,      // EF Действия инспектора с КТ
        EF_Specific_Conditions = 0x0522         // EF Особые условия
    }
    
}
