/*
 * Keeps a managed byte array and an unmanaged block of the same size, and reads little-endian
 * values from the array at a moving cursor. Tell is that cursor: Position and the sequential Read
 * methods share it, while the offset overloads leave it alone. Raw is scratch space for
 * marshalling structures to and from the array, and Resize and the finalizer release it. Strings
 * and blocks are stored as a 32-bit length followed by data padded to a four-byte boundary.
 */
using System;
using System.Runtime.InteropServices;

namespace GMWebServer
{
    public class DataBuffer
    {
        public int      BufferSize   { get; private set; }
        /// <summary>
        /// Unmanaged block of BufferSize bytes from AllocHGlobal, released by Resize and by the
        /// finalizer.
        /// </summary>
        public IntPtr   Raw          { get; set; }
        public byte[]   StorageBuffer{ get; private set; }

        /// <summary>
        /// Read cursor into StorageBuffer; each sequential read advances it by the number of bytes
        /// it consumes.
        /// </summary>
        public int      Tell         { get; set; }

        /// <summary>
        /// 1048576 bytes is 1 MiB, the capacity used by the parameterless constructor.
        /// </summary>
        private const int BUFFER_DEFAULT_SIZE = 1048576;

        public int Position
        {
            get
            {
                return this.Tell;
            }
            set
            {
                this.Tell = value;
            }
        }

        /// <summary>
        /// Indexes StorageBuffer directly; Tell is neither used nor moved.
        /// </summary>
        public Byte this[int _index]
        {
            get
            {
                return this.StorageBuffer[_index];
            }
            set
            {
                this.StorageBuffer[_index] = value;
            }
        }

        public DataBuffer()
        {
            BufferSize     = 0;
            Raw            = IntPtr.Zero;
            StorageBuffer  = null;

            Resize( BUFFER_DEFAULT_SIZE );

            Tell           = 0;
        }

        public DataBuffer(int _size)
        {
            BufferSize     = 0;
            Raw            = IntPtr.Zero;
            StorageBuffer  = null;

            Resize( _size );

            Tell           = 0;
        }

        ~DataBuffer()
        {
            if ( Raw != IntPtr.Zero )
            {
                Marshal.FreeHGlobal(Raw);
            }
        }

        /// <summary>
        /// Replaces both storages with new ones of _size bytes, so old contents are not kept. Tell
        /// is not reset and may point past the new end.
        /// </summary>
        public void Resize(int _size)
        {
            if ( Raw != IntPtr.Zero )
            {
                Marshal.FreeHGlobal(Raw);
                Raw = IntPtr.Zero;
            }
            if ( _size > BufferSize )
            {
                StorageBuffer = null;
            }

            BufferSize = _size;
            StorageBuffer  = new byte[BufferSize];
            Raw = Marshal.AllocHGlobal(BufferSize);
        }

        /// <summary>
        /// Marshals _struct into Raw and copies its Marshal.SizeOf bytes to the start of
        /// StorageBuffer. The returned array is StorageBuffer itself, so bytes past the structure
        /// keep their earlier contents. The structure must fit in BufferSize.
        /// </summary>
        public byte[] CopyStructure(object _struct)
        {
            int size = Marshal.SizeOf(_struct);
            Marshal.StructureToPtr(_struct, Raw, false);
            Marshal.Copy(Raw, StorageBuffer, 0, size);

            return StorageBuffer;
        }

        /// <summary>
        /// Reverse of CopyStructure: copies the first SizeOf(_type) bytes of _buff into Raw and has
        /// the marshaller build a new _type object from them. Tell is not used.
        /// </summary>
        public object GetStructure(byte[] _buff, Type _type)
        {
            int size = Marshal.SizeOf(_type);
            Marshal.Copy(_buff, 0, Raw, size);
            object result = Marshal.PtrToStructure(Raw, _type);

            return result;
        }

        public object GetStructure(Type _type)
        {
            return GetStructure(StorageBuffer, _type);
        }

        /// <summary>
        /// The byte at Tell is the lowest, so bytes 01 02 00 00 give 0x0201 = 513. Reading past the
        /// end of the array throws IndexOutOfRangeException.
        /// </summary>
        public UInt32 ReadU32()
        {
            UInt32 output;
            output  = StorageBuffer[Tell];
            output |= ((UInt32)StorageBuffer[Tell + 1] << 8);
            output |= ((UInt32)StorageBuffer[Tell + 2] << 16);
            output |= ((UInt32)StorageBuffer[Tell + 3] << 24);
            Tell += 4;
            return output;
        }

        public UInt32 ReadU32(int _offset)
        {
            UInt32 output;
            output  = StorageBuffer[_offset];
            output |= ((UInt32)StorageBuffer[_offset + 1] << 8);
            output |= ((UInt32)StorageBuffer[_offset + 2] << 16);
            output |= ((UInt32)StorageBuffer[_offset + 3] << 24);
            return output;
        }

        public int ReadS32()
        {
            UInt32 temp = ReadU32();
            // In the default unchecked context the cast keeps the bits, so 0xFFFFFFFF gives -1.
            return (int)temp;
        }

        public bool ReadBool()
        {
            // Any nonzero word counts as true, and four bytes are always consumed.
            UInt32 temp = ReadU32();

            if (temp == 0)
                return false;

            return true;
        }

        public int ReadS32(int _offset)
        {
            UInt32 temp = ReadU32(_offset);
            return (int)temp;
        }

        /**
         * Read a signed integer.
         * 
         * @function read_integer
         * 
         * @return {real} Integer
         */
        public int ReadInteger()
        {
            return ReadS32();
        }

        public Byte ReadU8()
        {
            return StorageBuffer[Tell++];
        }

        /**
         * Read a signed 64bit integer.
         * 
         * @function read_int64
         * 
         * @return {int64} 64-bit Integer
         */
        public Int64 ReadLong()
        {
            UInt64 temp;
            temp  = this.ReadU32();
            // The low word comes first, so the eight bytes form one little-endian 64-bit value.
            temp |= (UInt64)this.ReadU32() << 32;
            return (Int64)temp;
        }

        /**
         * Reads a double from the buffer. (8 bytes)
         * 
         * @function read_double
         * 
         * @return {double} Double-precision float
         */
        public unsafe double ReadDouble()
        {
            UInt64 temp;
            temp = this.ReadU32();
            temp |= (UInt64)this.ReadU32() << 32;

            // Reinterprets the 64 bits as an IEEE 754 double; no numeric conversion takes place.
            UInt64* tempptr = &temp;
            double* result  = (double*)tempptr;
            return *result;
        }

        /**
         * Reads a single float from the buffer. (4 bytes)
         * 
         * @function::read_single
         * 
         * @return {single} Single-precision float
         */
        public unsafe float ReadSingle()
        {
            UInt32 temp = this.ReadU32();

            UInt32* tempptr = &temp;
            float*  result  = (float*)tempptr;
            return *result;
        }

        /**
         * Read a string from the buffer, one byte per character.
         * 
         * @function read_string
         * 
         * @return {string} String
         */
        public string ReadString()
        {
            // len counts the data bytes, including a last byte that is skipped rather than
            // appended, and the data area is len rounded up to a multiple of four. For len 6, five
            // characters are read and padded = 8 - 6 + 1 = 3, so Tell moves 4 + 8 bytes in all.
            int len      = (int)ReadU32();
            int padded   = (((len + 3) & ~3)) - len + 1;
            string value = "";
            len -= 1;
            while (len > 0)
            {
                // Each byte becomes the char with the same code, so only codes 0 to 255 appear.
                value += (char)(StorageBuffer[Tell++] & 0xFF);
                --len;
            }
            Tell += padded;
            return value;
        }

        /**
         * Reads a block of data from the buffer.
         * 
         * @function read_block
         * 
         * @return {buffer} Sub-buffer
         */
        public DataBuffer ReadBlock()
        {
            int size         = (int)ReadU32();
            DataBuffer block = new DataBuffer(size);
            // For size 5, padded = 8 - 5 = 3, so 4 + 8 bytes are consumed. The new block's own
            // Tell starts at 0.
            int padded       = (((size + 3) & ~3)) - size;
            for (int i = 0; i < size; ++i)
            {
                block.StorageBuffer[i] = StorageBuffer[Tell++];
            }
            Tell += padded;
            return block;
        }
    }
}
