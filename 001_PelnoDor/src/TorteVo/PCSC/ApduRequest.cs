using System.Collections.Generic;

namespace TorteVo.PCSC
{
    /// <summary>
    /// A command APDU: CLA INS P1 P2, then Lc and the data when there is data, then Le when a
    /// response is expected.
    /// </summary>
    public class ApduRequest
    {
        private readonly byte[] bytes;

        public ApduRequest(byte cla, byte ins, byte p1, byte p2, byte[] data = null, int? le = null)
        {
            var list = new List<byte> { cla, ins, p1, p2 };
            if (data != null && data.Length > 0)
            {
                list.Add((byte)data.Length);
                list.AddRange(data);
            }
            if (le.HasValue)
                list.Add((byte)le.Value);
            bytes = list.ToArray();
        }

        public byte[] ToArray()
        {
            return (byte[])bytes.Clone();
        }
    }
}
