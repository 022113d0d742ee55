using System;
using System.IO;

using Lorvolin.Bus.AdminConsole.CommonUtil;

namespace AcFileIO.Tests
{
    /// <summary>Builds settings files for the tests: size, version word at 4, its byte-sum at 6, device byte at 8, block sums.</summary>
    internal sealed class SetupFileMaker
    {
        public readonly byte[] Buf;

        public SetupFileMaker(int size, ushort version, byte device)
        {
            Buf = new byte[size];
            Word(4, version);
            Word(6, (ushort)((version & 0xFF) + (version >> 8)));
            Buf[8] = device;
        }

        public SetupFileMaker Byte(int offset, byte value)
        {
            Buf[offset] = value;
            return this;
        }

        public SetupFileMaker Word(int offset, ushort value)
        {
            BitConverter.GetBytes(value).CopyTo(Buf, offset);
            return this;
        }

        public SetupFileMaker Text(int offset, string value)
        {
            System.Text.Encoding.UTF8.GetBytes(value).CopyTo(Buf, offset);
            return this;
        }

        /// <summary>Stores the SETUP sum of [start, start+length) at sumOffset.</summary>
        public unsafe SetupFileMaker Sum(int start, int length, int sumOffset)
        {
            fixed (byte* p = Buf)
            {
                return Word(sumOffset, DataFile.SETUP_SumValue(p + start, (uint)length));
            }
        }

        public string Save(string path)
        {
            File.WriteAllBytes(path, Buf);
            return path;
        }
    }
}
