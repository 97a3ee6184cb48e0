/*
 * Builds one binary command message: a header holding the command id and payload size, followed by
 * whatever the caller wrote through Writer. Callers create a request, write payload fields in
 * order, then call ConstructMessage for the bytes to send. The static helpers copy a marshalable
 * struct into or out of a byte array at an offset.
 */
namespace GartaRa.Common.Controls.ViewPanel
{
    using System;
    using System.IO;
    using System.Runtime.InteropServices;

    public class TeslaRequest
    {
        private CommandHeader m_kCommand;

        private BinaryWriter m_kBinaryWriter;
        private MemoryStream m_kMemStream;
        /// <summary>
        /// Members without an explicit value follow the previous one (REQUEST_TYPE_TABLE is 0 up to
        /// SET_NIGHT_TIME at 17), so inserting or reordering a member shifts every later implicit
        /// value sent in the header. Aliases reuse existing values and cannot be told apart once
        /// sent.
        /// </summary>
        public enum CommandId
        {
            REQUEST_TYPE_TABLE,
            REQUEST_OBJECT_TABLE,
            CREATE_OBJECT,
            UPDATE_OBJECT,
            QUERY_OBJECT,
            DELETE_OBJECT,
            RENDER,
            CAMERARAY,
            QUERY_GROUND_HEIGHT,
            PICK_OBJECT,
            PICK_GROUND,
            PICK_HABITAT,
            SAVE_HABITAT,
            ADVANCE_TIME,
            SET_STRING,
            ADD_CHILD,
            REMOVE_CHILD,
            SET_NIGHT_TIME,
            LOAD_TERRAIN_FILE=20,
            SAVE_TERRAIN_FILE,
            SAVE_PLANT_FILE,
            GET_OBJECT_TYPE=25,
            ADD_TREES=30,
            REMOVE_TREES,
            FLUSH_EFFECTS,
            EXECUTE_UI_FRAME=40,
            GENERATE_TERRAIN_OBJECT_SHADOW=50,
            IMPORT_MAX_FILE,
            BINARY_MASK_IMPORT,
            BINARY_MASK_PAINT,
            BINARY_MASK_CLEAR,
            APPLY_HEIGHT_BRUSH=60,
            CLEANUP=99,
            SHUTDOWN=100,

            // Names the SLED client uses for the commands above with the same payloads.
            GET_GROUND_HEIGHT=QUERY_GROUND_HEIGHT,
            RAY_TERRAIN=PICK_GROUND,
            RAY_HABITATS=PICK_HABITAT,
            SAVE_TERRAIN=SAVE_HABITAT,
            GENERATE_SHADOW=GENERATE_TERRAIN_OBJECT_SHADOW,
            IMPORT_MAX=IMPORT_MAX_FILE,
            EXPORT_MASK=BINARY_MASK_IMPORT, // import and export, told apart by a trailing flag
            BINARY_PAINT=BINARY_MASK_PAINT,
            BINARY_CLEAR=BINARY_MASK_CLEAR
        }

        public System.IO.BinaryWriter Writer
        {
            get { return m_kBinaryWriter; }
        }

        public TeslaRequest(CommandId eCommand)
        {
            m_kCommand.eCommand = eCommand;
            m_kMemStream = new MemoryStream();
            m_kBinaryWriter = new BinaryWriter(m_kMemStream);
        }

        public virtual byte[] ConstructMessage()
        {
            // The size is the stream position, not its length, so writes must leave the position
            // at the end. Example: one int and one float give position 8, a header saying 8, and a
            // 16-byte buffer.
            m_kCommand.iPayloadSize = (int)m_kMemStream.Position;
            int length = Marshal.SizeOf(typeof(CommandHeader));

            byte[] buffer = new byte[length + m_kMemStream.Position];
            TeslaRequest.CopyStructToBuffer(m_kCommand, ref buffer, 0);
            if (m_kMemStream.Position > 0)
            {
                // GetBuffer returns the whole backing array, which can be longer than the data, so
                // only Position bytes are copied.
                Array.Copy(m_kMemStream.GetBuffer(), 0, buffer, length, (int)m_kMemStream.Position);
            }
            return buffer;
        }

        /// <summary>
        /// The buffer must have room for the struct's marshaled size from start; the struct is
        /// staged in unmanaged memory and copied out.
        /// </summary>
        public static void CopyStructToBuffer(object data, ref byte[] buffer, int start)
        {
            IntPtr p = Marshal.AllocHGlobal(Marshal.SizeOf(data.GetType()));
            Marshal.StructureToPtr(data, p, true);
            Marshal.Copy(p, buffer, start, Marshal.SizeOf(data.GetType()));
            Marshal.FreeHGlobal(p);
        }

        public static object CopyBufferToStruct(Type kType, ref byte[] buffer, int start)
        {
            int length = Marshal.SizeOf(kType);
            IntPtr p = Marshal.AllocHGlobal(length);
            Marshal.Copy(buffer, start, p, length);
            object obj = Marshal.PtrToStructure(p, kType);
            Marshal.FreeHGlobal(p);
            return obj;
        }

        protected struct CommandHeader
        {
            public TeslaRequest.CommandId eCommand;
            public int iPayloadSize;
        }
    }
}
