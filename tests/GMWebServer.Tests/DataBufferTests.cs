/*
 * Checks DataBuffer's binary reads. GetStructure must decode the array passed to it. The
 * sequential readers must be little-endian, advance Tell and pad strings and blocks to a four-byte
 * boundary.
 */
using System;
using System.Runtime.InteropServices;
using GMWebServer;
using Xunit;

namespace GMWebServer.Tests
{
    public class DataBufferTests
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct Pair
        {
            public int A;
            public short B;
        }

        [Fact]
        public void GetStructureReadsTheBufferItIsGiven()
        {
            DataBuffer buffer = new DataBuffer(64);
            byte[] copy = new byte[64];
            // The bytes are copied out before the second CopyStructure, whose values 1 and 2 would
            // appear if GetStructure read anything other than copy.
            Array.Copy(buffer.CopyStructure(new Pair { A = 123456, B = -7 }), copy, copy.Length);
            buffer.CopyStructure(new Pair { A = 1, B = 2 });

            Pair pair = (Pair)buffer.GetStructure(copy, typeof(Pair));
            Assert.Equal(123456, pair.A);
            Assert.Equal(-7, pair.B);
        }

        [Fact]
        public void ReadsAreLittleEndianAndPadded()
        {
            DataBuffer buffer = new DataBuffer(64);
            byte[] data = { 1, 2, 3, 4, 0xFF, 0xFF, 0xFF, 0xFF, 5, 0, 0, 0, 1, 0, 0, 0 };
            Array.Copy(data, buffer.StorageBuffer, data.Length);

            // Bytes 1,2,3,4 read low byte first give 0x04030201, and FF FF FF FF read as signed is
            // -1; two 4-byte reads leave Tell at 8.
            Assert.Equal(0x04030201u, buffer.ReadU32());
            Assert.Equal(-1, buffer.ReadS32());
            Assert.Equal(8, buffer.Tell);
            // Reads at an offset leave Tell alone: ReadLong still starts at 8 and reads
            // 5,0,0,0,1,0,0,0 as 0x100000005.
            Assert.Equal(0x04030201, buffer.ReadS32(0));
            Assert.Equal(0xFFFFFFFFu, buffer.ReadU32(4));
            Assert.Equal(0x100000005L, buffer.ReadLong());

            Array.Copy(BitConverter.GetBytes(-2.5), 0, buffer.StorageBuffer, 0, 8);
            Array.Copy(BitConverter.GetBytes(1.25f), 0, buffer.StorageBuffer, 8, 4);
            buffer.Tell = 0;
            Assert.Equal(-2.5, buffer.ReadDouble());
            Assert.Equal(1.25f, buffer.ReadSingle());

            byte[] text = { 6, 0, 0, 0, (byte)'h', (byte)'e', (byte)'l', (byte)'l', (byte)'o', 0, 9, 9 };
            Array.Copy(text, buffer.StorageBuffer, text.Length);
            buffer.Tell = 0;
            Assert.Equal("hello", buffer.ReadString());
            // Length 6 covers hello and its zero terminator, which is dropped; 4 + 6 = 10 is
            // padded up to 12.
            Assert.Equal(12, buffer.Tell);

            text[0] = 5;
            Array.Copy(text, buffer.StorageBuffer, text.Length);
            buffer.Tell = 0;
            DataBuffer block = buffer.ReadBlock();
            // A 5-byte block ends at 4 + 5 = 9, likewise padded to 12.
            Assert.Equal(12, buffer.Tell);
            Assert.Equal((byte)'o', block[4]);
        }
    }
}
