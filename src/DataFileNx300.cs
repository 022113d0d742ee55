namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
	#region Using Directives

	using Lorvolin.Bus.AdminConsole.AcDocument;
	using System;
    using System.Collections.Generic;

	#endregion

    /// <summary>
    /// NX300 Setup data file processing class
    /// </summary>
    public abstract partial class DataFileNx300 : DataFileCtrlNx
    {
        #region Declaration
        protected List<RecStructData> m_fRecPropNx4 = null;
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public DataFileNx300():base()
        {
        }
        #endregion

        #region Method

        #region WriteBinary
        /// <summary>
        /// Write a binary file.
        /// </summary>
        /// <param name="binFileName"></param>
        /// <param name="buf"></param>
        /// <param name="bufLen"></param>
        /// <returns></returns>
        protected override unsafe int WriteBinary(string binFileName, byte* buf, int bufLen)
        {
            // Every byte is inverted in place before writing, so the caller's buffer holds the
            // inverted data after this call returns.
            int i = 0;
            // With a zero or negative length nothing is inverted, and the base write is still
            // called.
            if (0 < bufLen)
            {
                do
                {
                    *(((sbyte*)buf) + i) = (sbyte)~*(buf + i);
                    i++;
                } while (i < bufLen);
            }
            return base.WriteBinary(binFileName, buf, bufLen);
        }
        #endregion WriteBinary

        #region LoadBinCsv
        /// <summary>
        /// CSV load of NX binary file
        /// </summary>
        /// <param name="pDat"></param>
        /// <param name="nFileSize"></param>
        /// <param name="recProp"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        protected abstract unsafe int LoadBinCsvNx(void* pDat, int nFileSize, ref List<RecStructData> recProp, string model);
        #endregion LoadBinCsv

        #region ValidSetupFileBinCsv
        /// <summary>
        /// Check the validity of all version files.
        /// </summary>
        /// <param name="pFileBuf"></param>
        /// <param name="dwFileLen"></param>
        /// <returns></returns>
        protected abstract unsafe int ValidSetupFileBinCsv(byte* pFileBuf, int dwFileLen);
        #endregion ValidSetupFileBinCsv

        #region LoadBinNx
        /// <summary>
        /// NX binary file date load
        /// </summary>
        /// <param name="pDat"></param>
        /// <param name="propRec"></param>
        /// <returns></returns>
        protected virtual unsafe int LoadBinNx(void* pDat, int nFileSize, RecProperties propRec)
        {
            return (ConstantData.ReadFileSuccess);
        }
        #endregion LoadBinNx

        #region ReverseBits
        /// <summary>
        /// ReverseBits(int)
        /// </summary>
        /// <param name="nValue"></param>
        /// <returns></returns>
        protected int ReverseBits(int nValue)
        {
            return (~nValue);
        }
        /// <summary>
        /// ReverseBits(uint)
        /// </summary>
        /// <param name="dwValue"></param>
        /// <returns></returns>
        protected uint ReverseBits(uint dwValue)
        {
            return (~dwValue);
        }
        #endregion ReverseBits

        #region CheckSum(C++ ported) Area1

        #region SETUP_SumValue
        /// <summary>
        /// Sum check calculation
        /// </summary>
        /// <param name="dataPtr"></param>
        /// <param name="uiDataSize"></param>
        /// <returns></returns>
        protected virtual unsafe ushort SETUP_SumValue(byte* dataPtr, uint uiDataSize)
        {
            // The data is summed in chunks of at most 32768 bytes. Each chunk gives a 16-bit
            // one's-complement value, which is then added as an int.
            int adder;
            uint sizeToBeAdded;
            uint data_offset;
            adder = 0;
            data_offset = 0;
            if(uiDataSize != 0)
            {
                while(true)
                {
                    sizeToBeAdded = uiDataSize;
                    if(uiDataSize > 32768u)
                    {
                        sizeToBeAdded = 32768u;
                    }
                    adder += (int)SETUP_getCksumBad(dataPtr + data_offset, sizeToBeAdded);
                    uiDataSize -= sizeToBeAdded;
                    data_offset = data_offset + sizeToBeAdded;
                    if(uiDataSize == 0)
                    {
                        break;
                    }
                }
            }
            // The chunk results are folded into 16 bits twice, because the first fold can carry
            // again. For example, 0x1FFFF folds to 0x10000, then to 0x0001.
            adder = (adder >> 16) + (adder & ConstantDataNx20V4x.MAX_16BIT_VALUE);
            // The result is complemented, so a block of all-zero bytes gives 0xFFFF, not 0.
            return ((ushort)(~((adder >> 16) + adder)));
        }
        #endregion SETUP_SumValue

        #region SETUP_getCksum
        /// <summary>
        /// Checksum
        /// </summary>
        /// <param name="data"></param>
        /// <param name="nbytes"></param>
        /// <returns></returns>
        protected unsafe ushort SETUP_getCksumBad(void* data, uint nbytes)
        {
            uint sum;

            uint words, i;
            uint word0, word1;

            byte* ptr;
            sum = 0;
            ptr = (byte*)data;

            /*
             * on an odd start address, start the summation with the first byte
             */
            if (((long)data & 0x1) != 0)
            {
                // On an odd start address the first byte is taken as the high byte, and the rest
                // is then summed in 16-bit words from the next address.
                sum = (uint)(*(byte*)data << 8);
                ptr = (byte*)data + 1;
                nbytes--;
            }

            word1 = 0;
            word0 = 0;
            i = 0;

            /*
             *for each word in the buffer
             */
            words = nbytes >> 1;
            // Words are summed two at a time into separate accumulators. With an odd word count
            // the last word is added after the loop.
            if (words >= 2u)
            {
                /* unroll the loop two times */
                uint max_words = words - 1u;

                for (i = 0; i < max_words; i += 2u)
                {
                    word0 += *(UInt16*)&ptr[(i + 0) * 2];
                    word1 += *(UInt16*)&ptr[(i + 0) * 2 + 2];
                }
            }

            /* do the remainder */
            if (i < words)
            {
                // The words are read in native byte order, so results follow the host's
                // little-endian layout.
                sum += *(UInt16*)&ptr[i * 2];
            }
            sum = word1 + word0 + sum;
            /* add left-over byte, if any */
            if ((nbytes & 0x1) != 0)
            {
                // A trailing odd byte is added as a low byte.
                sum += ptr[nbytes - 1];
            }
            /*
             * fold 32-bit sum to 16 bits
             */
            sum = (sum >> 16) + (sum & ConstantDataNx20V4x.MAX_16BIT_VALUE);
            // Each chunk returns the complement of its folded sum, and SETUP_SumValue complements
            // again after combining the chunks.
            return (ushort)(~((sum >> 16) + (sum & ConstantDataNx20V4x.MAX_16BIT_VALUE)));
        }
        #endregion SETUP_getCksum

        #endregion CheckSum Area1

        #region CheckSize
        /// <summary>
        /// Check the size of NX format.
        /// </summary>
        /// <param name="len">[in]Character string length</param>
        /// <param name="model">[out]Model</param>
        /// <returns>Calculation result</returns>
        protected virtual ushort CheckSizeBinNx4(int len, ref string model)
        {
            // 0xFFFF-style maximum marks an unrecognised length, and model is left unchanged in
            // that case.
            ushort VerTemp = ConstantDataNx20V4x.MAX_16BIT_VALUE;

            if (ConstantDataNx20V4x.NX4_FILE_SIZE_300 == len)
            {
                VerTemp = ConstantDataNx20V4x.VERSION_NX4_CSV;
                model = ConstantDataNx20V4x.MODEL_NX300_CSV;
            }
            return (VerTemp);
        }
        /// <summary>
        /// Check the size.
        /// </summary>
        /// <param name="len"></param>
        /// <returns></returns>
        protected override int CheckSizeBin(int len)
        {
            int ret;
            // Only the exact length for the current revision passes. Files from other revisions
            // are accepted only through CheckSizeBinAll.
            if (GetFileSizeNx4() == len)
            {
                ret = ConstantData.ReadFileSuccess;
            }
            else
            {
                ret = ConstantData.ReadFileSizeError;
            }

            return (ret);
        }
        #endregion CheckSize
        #endregion Method
    }
}
