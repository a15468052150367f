using System;

namespace TorteVo
{
    /// <summary>
    /// A card file of the TorteVo catalogue: its id, name and size in bytes (0 when the length
    /// depends on the card).
    /// </summary>
    public class SmartCardFileInfo
    {
        public TachoCardFiles Id;
        public string Name;
        public UInt16 Size;
    }
}
