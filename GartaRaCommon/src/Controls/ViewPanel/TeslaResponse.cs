/*
 * Holds a received command number with its payload bytes and exposes a BinaryReader over them, so
 * callers read fields in the order the sender wrote them.
 */
namespace GartaRa.Common.Controls.ViewPanel
{
    using System.IO;

    public class TeslaResponse
    {
        private int m_iCommand;
        private BinaryReader m_kReader;
        private MemoryStream m_kMemStream;

        public int Command { get { return m_iCommand; } }
        public System.IO.BinaryReader Reader { get { return m_kReader; } }

        public TeslaResponse(int iCommand, byte[] buffer)
        {
            m_iCommand = iCommand;
            m_kMemStream = new MemoryStream(buffer);
            m_kReader = new BinaryReader(m_kMemStream);
        }
    }
}
