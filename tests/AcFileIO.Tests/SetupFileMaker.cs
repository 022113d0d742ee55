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

        /// <summary>Stores every EHL (EU/NU) block sum a file of this size carries: v10x main, v13x, v14x, v15x.</summary>
        public SetupFileMaker SealEhl()
        {
            Sum(0, 122896, 122896);
            if (122944 <= Buf.Length)
            {
                Sum(122900, 16, 122916).Sum(122920, 20, 122940);
            }
            if (123032 <= Buf.Length)
            {
                Sum(122944, 76, 123028);
            }
            if (123064 <= Buf.Length)
            {
                Sum(123032, 28, 123060);
            }
            return this;
        }

        /// <summary>Stores every ADL (EX/NX) block sum a file of this size carries: main, Rev10, Rev11, Rev12, Rev13 blocks.</summary>
        public SetupFileMaker SealAdl()
        {
            Sum(0, 479840, 479840).Sum(479844, 16, 479860);
            if (479888 <= Buf.Length)
            {
                Sum(479864, 20, 479884);
            }
            if (479976 <= Buf.Length)
            {
                Sum(479888, 76, 479972);
            }
            if (480120 <= Buf.Length)
            {
                Sum(479976, 140, 480116);
            }
            return this;
        }

        public string Save(string path)
        {
            File.WriteAllBytes(path, Buf);
            return path;
        }
    }
}
