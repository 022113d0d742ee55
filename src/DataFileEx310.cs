/*
 * Reads and writes two fixed-layout revisions of a binary setup file, each extending its parent's
 * layout with a checksummed block. Every Load and Save override first runs the base version and
 * returns any non-OK code. Only then does it verify or fill its own bytes, mapping each to a
 * numbered RecProperties entry. Loading checks the block's 16-bit sum before copying values, while
 * saving writes the values first and recomputes the sums afterwards. ValidSetupFileBin and
 * ValidSetupFileBinCsv gate a file on the version word at bytes 4-5 and on its length. The
 * CheckVerBinAll and CheckSizeBinAll overrides accept their own revision's value and pass anything
 * else down the base chain.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Lorvolin.Bus.AdminConsole.AcDocument;


namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// Same behaviour as DataFileExADLv10x under another name; the same holds for
    /// DataFileEx310Rev11 and DataFileEx310Rev13 further down.
    /// </summary>
    public class DataFileEx310Rev10 : DataFileExADLv10x
    {
        public DataFileEx310Rev10() { }
    }

    /// <summary>
    /// Adds a 76-byte block at 479888..479963, whose sum is stored at 479972, plus two single bytes
    /// at 309340 and 479775 that fall inside the main sum range 0..479839.
    /// </summary>
    public class DataFileExAdlRev11 : DataFileExADLv10x
    {
        public DataFileExAdlRev11() { }

        /// <summary>
        /// Offsets up to 479973 are read without consulting nFileSize, so pDat must span the whole
        /// 479976-byte layout.
        /// </summary>
        unsafe protected override int LoadBinNx(void* pDat, int nFileSize, RecProperties propRec)
        {
            string strVal;
            ushort wSum;
            ushort wVal;

            int dwRet = base.LoadBinNx(pDat, nFileSize, propRec);
            if (DFCRet.OK != dwRet)
            {
                return dwRet;
            }

            //ベリファイチェック
            wSum = SETUP_SumValue(((byte*)(pDat) + 479888), (76));
            // The stored sum sits at 479972, outside the 76-byte range it covers, so it never
            // feeds into itself.
            wVal = *((ushort*)((byte*)(pDat) + 479972));
            if (wSum != wVal)
            {
                AppLog.WriteOld(string.Format("CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]", 75, wSum, wVal));
                return DFCRet.ERR_CANT_READ_FILE;
            }

            propRec.SetValue(1064, (int)*((byte*)(pDat) + 309340));
            propRec.SetValue(1065, (int)*((byte*)(pDat) + 479775));
            propRec.SetValue(1066, (int)*((byte*)(pDat) + 479888));
            propRec.SetValue(1067, (int)*((byte*)(pDat) + 479889));

            // The fields at 479892 and 479928 are each 33 bytes decoded as UTF-8, so
            // 479925..479927 lie unused between them inside the block.
            strVal = GetStringUtf8((byte*)(pDat) + 479892, 33);
            propRec.SetValue(1068, strVal);

            strVal = GetStringUtf8((byte*)(pDat) + 479928, 33);
            propRec.SetValue(1069, strVal);

            return DFCRet.OK;
        }

        /// <summary>
        /// Order matters here. Values are written first, then the main sum over bytes 0..479839 is
        /// stored at 479840 and the block sum over 479888..479963 at 479972. Any byte changed after
        /// those two writes would no longer match its stored sum.
        /// </summary>
        unsafe protected override int SaveBinNx(void* pDat, int nFileSize, RecProperties propRec)
        {
            int ii;
            int nVal32 = 0;
            string strVal = null;
            byte[] abStr;
            byte* pPtr;

            int dwRet = base.SaveBinNx(pDat, nFileSize, propRec);
            if (DFCRet.OK != dwRet)
            {
                return dwRet;
            }

            // Used only for the two string fields. The int written at offset 0 right after this
            // replaces what the base save put there and is covered by the main sum.
            var enc = System.Text.Encoding.GetEncoding("utf-8");

            *((int*)pDat) = -411113602;

            // The (byte) cast keeps only the low 8 bits, so a value of 300 is stored as 44.
            propRec.GetValue(1064, ref nVal32);
            *((byte*)(pDat) + 309340) = (byte)nVal32;

            propRec.GetValue(1065, ref nVal32);
            *((byte*)(pDat) + 479775) = (byte)nVal32;

            propRec.GetValue(1066, ref nVal32);
            *((byte*)(pDat) + 479888) = (byte)nVal32;

            propRec.GetValue(1067, ref nVal32);
            *((byte*)(pDat) + 479889) = (byte)nVal32;

            // At most 33 encoded bytes are copied, and the rest of the 33-byte field is cleared.
            propRec.GetValue(1068, ref strVal);
            // Encoding.GetBytes throws ArgumentNullException for a null string, so entry 1068 must
            // supply a string.
            abStr = enc.GetBytes(strVal);
            ii = 0;
            // The field spans 479892..479924, and the do-while always writes exactly 33 bytes,
            // even when abStr is empty.
            pPtr = ((byte*)(pDat) + 479892);
            do
            {
                *(pPtr + ii) = (ii < abStr.Length) ? abStr[ii] : (byte)0;
                ii += 1;
            } while (ii < 33);

            propRec.GetValue(1069, ref strVal);
            abStr = enc.GetBytes(strVal);
            ii = 0;
            pPtr = ((byte*)(pDat) + 479928);
            do
            {
                *(pPtr + ii) = (ii < abStr.Length) ? abStr[ii] : (byte)0;
                ii += 1;
            } while (ii < 33);

            //チェックサム作成
            *((ushort*)((byte*)(pDat) + 479840)) = SETUP_SumValue(((byte*)(pDat)), (479840));
            *((ushort*)((byte*)(pDat) + 479972)) = SETUP_SumValue(((byte*)(pDat) + 479888), (76));

            return DFCRet.OK;
        }

        /// <summary>
        /// Appends text rows for this revision's bytes after the rows the base added. A local
        /// property table turns each byte into its display string, and a non-zero GetString result
        /// gives an empty string rather than an error.
        /// </summary>
        unsafe protected override int LoadBinCsvNx(void* pDat, int nFileSize, ref List<RecStructData> recProp, string model)
        {
            string strVal = null;
            RecProperties propRec;

            int dwRet = base.LoadBinCsvNx(pDat, nFileSize, ref recProp, model);
            if (DFCRet.OK != dwRet)
            {
                return dwRet;
            }

            // Rows are added only when the version word is 0xF6FC (63228) or lower, which includes
            // Rev13's 0xF6FB. Higher versions skip the block and still return OK.
            if ((ushort)0xF6FC >= *((ushort*)pDat + 2))
            {
                // Only the exact, case-sensitive string "EX310" selects the EX310 table; every
                // other model gets the common table.
                if (model == "EX310")
                {
                    propRec = new RecPropertiesEx310V11x();
                }
                else
                {
                    propRec = new RecPropertiesCommonNu004();
                }
                propRec.InitFuncs(true);

                strVal = null;

                //ベリファイチェック
                var wSum = SETUP_SumValue((byte*)pDat + 479888, (76));
                // A mismatch returns ERR_CANT_READ_FILE even though the base rows are already in
                // recProp.
                var wVal = *((ushort*)((byte*)pDat + 479972));
                if (wSum != wVal)
                {
                    AppLog.WriteOld(string.Format("CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]", 421, wSum, wVal));
                    return DFCRet.ERR_CANT_READ_FILE;
                }

                // strVal is shared by all rows, so resetting it to empty on failure keeps the
                // previous row's text out of this one.
                if (0 != propRec.GetString(1064, *((byte*)pDat + 309340), ref strVal))
                {
                    strVal = string.Empty;
                }
                recProp.Add(new RecStructData("sDisplay.sCommon.bFitVrtclFull", strVal, 6010014, 6050002, 6050095, -1, -1, -1));

                if (0 != propRec.GetString(1065, *((byte*)pDat + 479775), ref strVal))
                {
                    strVal = string.Empty;
                }
                recProp.Add(new RecStructData("sMaintenance.bBrwPlayResolve", strVal, 6010017, 6080002, 6080276, -1, -1, -1));

                if (0 != propRec.GetString(1066, *((byte*)pDat + 479888), ref strVal))
                {
                    strVal = string.Empty;
                }
                recProp.Add(new RecStructData("sPortAuth.bMode", strVal, 6010009, 6040410, 6040415, -1, -1, -1));

                if (0 != propRec.GetString(1067, *((byte*)pDat + 479889), ref strVal))
                {
                    strVal = string.Empty;
                }
                recProp.Add(new RecStructData("sPortAuth.bEapMethod", strVal, 6010009, 6040410, 6040411, -1, -1, -1));

                // Decoded directly rather than through the table, so these rows are never blanked
                // by a GetString failure.
                strVal = GetStringUtf8((byte*)(pDat) + 479892, 33);
                recProp.Add(new RecStructData("sPortAuth.bUserName", strVal, 6010009, 6040410, 6000254, -1, -1));

                strVal = GetStringUtf8((byte*)(pDat) + 479928, 33);
                recProp.Add(new RecStructData("sPortAuth.bPassword", strVal, 6010009, 6040410, 6000255, -1, -1));
            }

            return DFCRet.OK;
        }

        /// <summary>
        /// The version is checked before the length, so a file with both problems reports the
        /// version error.
        /// </summary>
        unsafe protected override int ValidSetupFileBin(byte* pFileBuf, int dwFileLen)
        {
            //バージョンチェック
            int dwRet = CheckVerBin(*((ushort*)pFileBuf + 2));
            if (DFCRet.OK != dwRet)
            {
                AppLog.WriteOld(string.Format("File Version Error!::{0:D} 0x{1:X2}", 222, (*((ushort*)pFileBuf + 2))));
                return dwRet;
            }

            dwRet = CheckSizeBin(dwFileLen);
            if (DFCRet.OK != dwRet)
            {
                AppLog.WriteOld("Size Error!:" + 230);
                return dwRet;
            }

            return DFCRet.OK;
        }
        
        protected override ushort GetSoftwareVersion()
        {
            return ((63228));
        }

        /// <summary>
        /// 479976 is the sum offset 479972 plus 4, and it is also where Rev13's block begins.
        /// </summary>
        protected override int GetFileSizeNx4() => 479976;

        /// <summary>
        /// Writes the version at bytes 4-5 and, at bytes 6-7, its low byte plus its high byte: for
        /// 0xF6FC that is 0xFC + 0xF6 = 0x1F2.
        /// </summary>
        unsafe protected override int SetupVerBin(void* pDat)
        {
            ushort u16Val = this.GetSoftwareVersion();

            *((ushort*)(pDat) + 2) = (u16Val);                          // Ver
            *((short*)(pDat) + 3) = (short)((u16Val & 0xFF) + (u16Val >> 8)); // VerChk

            return DFCRet.OK;
        }

        unsafe protected override int ValidSetupFileBinCsv(byte* pFileBuf, int dwFileLen)
        {
            // 8Byte目 = ' '⇒B並び　の印
            if (*(pFileBuf + 8) != ' ') return DFCRet.ERR_CSV_TYPE;

            int dwRet;
            var fileVersion = *((ushort*)pFileBuf + 2);

            // A file version numerically below this class's own is accepted at once without
            // version or size checks. Equal or higher versions go through both checks.
            if (this.GetSoftwareVersion() > fileVersion) return DFCRet.OK;

            //バージョンチェック
            dwRet = CheckVerBinAll(fileVersion);
            if (DFCRet.OK != dwRet)
            {
                AppLog.WriteOld(string.Format("File Version Error!::{0:D} 0x{1:X2}", 301, (*((ushort*)pFileBuf + 2))));
                return dwRet;
            }

            dwRet = CheckSizeBinAll(dwFileLen);
            if (DFCRet.OK != dwRet)
            {
                AppLog.WriteOld("Size Error!:" + 309);
                return dwRet;
            }

            return DFCRet.OK;
        }

        /// <summary>
        /// Accepts exactly 0xF6FC and hands every other version to the base, so each revision adds
        /// its own version to those its parents accept.
        /// </summary>
        protected override int CheckVerBinAll(ushort fileVersion)
        {
            if ((ushort)0xF6FC != fileVersion)
            {
                return base.CheckVerBinAll(fileVersion);
            }
            else
            {
                return DFCRet.OK;
            }
        }

        protected override int CheckSizeBinAll(int len)
        {
            if (479976 != len)
            {
                return base.CheckSizeBinAll(len);
            }
            else
            {
                return DFCRet.OK;
            }
        }
    }

    public class DataFileEx310Rev11 : DataFileExAdlRev11
    {
        public DataFileEx310Rev11() { }
    }

    /// <summary>
    /// Adds one byte at 479784, inside the main sum range, and a 140-byte block at 479976..480115
    /// with its sum at 480116, giving 480120-byte files.
    /// </summary>
    public class DataFileExAdlRev13 : DataFileExAdlRev11
    {
        public DataFileExAdlRev13() { }

        /// <summary>
        /// Rev11's load runs first, so both the 76-byte and the 140-byte block sums must match
        /// before any value here is set.
        /// </summary>
        unsafe protected override int LoadBinNx(void* pDat, int nFileSize, RecProperties propRec)
        {
            int ii;
            ushort wSum;
            ushort wVal;

            int dwRet = base.LoadBinNx(pDat, nFileSize, propRec);
            if (DFCRet.OK != dwRet)
            {
                return dwRet;
            }

            //ベリファイチェック
            wSum = SETUP_SumValue(((byte*)(pDat) + 479976), (140));
            wVal = *((ushort*)((byte*)(pDat) + 480116));
            if (wSum != wVal)
            {
                AppLog.WriteOld(string.Format("CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]", 75, wSum, wVal));
                return DFCRet.ERR_CANT_READ_FILE;
            }

            propRec.SetValue(1070, (int)*((byte*)(pDat) + 479784));
            propRec.SetValue(1071, (int)*((byte*)(pDat) + 479976));
            propRec.SetValue(1072, (int)*((byte*)(pDat) + 479977));
            propRec.SetValue(1073, (int)*((byte*)(pDat) + 479978));
            propRec.SetValue(1074, (int)*((byte*)(pDat) + 479979));
            // Entry 1075 takes indexes 0..127, one byte each from 479988 up to 480115. Bytes
            // 479980..479987 are summed but not read.
            ii = 0;
            do
            {
                propRec.SetValue(1075, ii, (int)*((byte*)(pDat) + 479988 + ii));

                ii += 1;
            } while (ii < 128);

            return DFCRet.OK;
        }

        /// <summary>
        /// Rev11's save has already written both of its sums. Because 479784 lies inside 0..479839,
        /// the main sum is computed again afterwards. Rev11's 76-byte block is not touched, so its
        /// sum stays valid.
        /// </summary>
        unsafe protected override int SaveBinNx(void* pDat, int nFileSize, RecProperties propRec)
        {
            int nVal32 = 0;
            int ii;

            int dwRet = base.SaveBinNx(pDat, nFileSize, propRec);
            if (DFCRet.OK != dwRet)
            {
                return dwRet;
            }

            *((int*)pDat) = -411113602;

            propRec.GetValue(1070, ref nVal32);
            *((byte*)(pDat) + 479784) = (byte)nVal32;

            propRec.GetValue(1071, ref nVal32);
            *((byte*)(pDat) + 479976) = (byte)nVal32;

            propRec.GetValue(1072, ref nVal32);
            *((byte*)(pDat) + 479977) = (byte)nVal32;

            propRec.GetValue(1073, ref nVal32);
            *((byte*)(pDat) + 479978) = (byte)nVal32;

            propRec.GetValue(1074, ref nVal32);
            *((byte*)(pDat) + 479979) = (byte)nVal32;

            ii = 0;

            do
            { 
                propRec.GetValue(1075, ii, ref nVal32);
                *((byte*)(pDat) + 479988 + ii) = (byte)nVal32;

                ii += 1;
            } while (ii < 128);

            //チェックサム作成
            *((ushort*)((byte*)(pDat) + 479840)) = SETUP_SumValue(((byte*)(pDat)), (479840));
            *((ushort*)((byte*)(pDat) + 480116)) = SETUP_SumValue(((byte*)(pDat) + 479976), (140));

            return DFCRet.OK;
        }

        unsafe protected override int LoadBinCsvNx(void* pDat, int nFileSize, ref List<RecStructData> recProp, string model)
        {
            string strVal = null;
            RecProperties propRec;
            int ii;

            int dwRet = base.LoadBinCsvNx(pDat, nFileSize, ref recProp, model);
            if (DFCRet.OK != dwRet)
            {
                return dwRet;
            }

            // The gate is one below Rev11's, so a 0xF6FC file gets Rev11's rows but not these.
            if ((ushort)0xF6FB >= *((ushort*)pDat + 2))
            {
                if (model == "EX310")
                {
                    propRec = new RecPropertiesEx310V13x();
                }
                else
                {
                    propRec = new RecPropertiesCommonNu005();
                }
                propRec.InitFuncs(true);

                strVal = null;

                //ベリファイチェック
                var wSum = SETUP_SumValue((byte*)pDat + 479976, (140));
                var wVal = *((ushort*)((byte*)pDat + 480116));
                if (wSum != wVal)
                {
                    AppLog.WriteOld(string.Format("CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]", 257, wSum, wVal));
                    return DFCRet.ERR_CANT_READ_FILE;
                }

                if (0 != propRec.GetString(1070, *((byte*)pDat + 479784), ref strVal))
                {
                    strVal = string.Empty;
                }
                recProp.Add(new RecStructData("sMaintenance.bSetupErrDetect", strVal, 6010017, 6080026, 6080277, -1, -1, -1));

                if (0 != propRec.GetString(1071, *((byte*)pDat + 479976), ref strVal))
                {
                    strVal = string.Empty;
                }
                recProp.Add(new RecStructData("sMltAi.bWriteMode", strVal, 6040437, 6040438, -1, -1, -1, -1));

                if (0 != propRec.GetString(1072, *((byte*)pDat + 479977), ref strVal))
                {
                    strVal = string.Empty;
                }
                recProp.Add(new RecStructData("sMltAi.bPeriod_Human", strVal, 6040437, 6040439, 6040440, 6040441, -1, -1));

                if (0 != propRec.GetString(1073, *((byte*)pDat + 479978), ref strVal))
                {
                    strVal = string.Empty;
                }
                recProp.Add(new RecStructData("sMltAi.bPeriod_Vehicle", strVal, 6040437, 6040439, 6040440, 6040442, -1, -1));

                if (0 != propRec.GetString(1074, *((byte*)pDat + 479979), ref strVal))
                {
                    strVal = string.Empty;
                }
                recProp.Add(new RecStructData("sMltAi.bDel_Hour", strVal, 6040437, 6040439, 6040443, -1, -1, -1));

                for (ii = 0; ii < 128; ii++)
                {
                    // 119997 * 4 is 479988, the same array start that LoadBinNx uses.
                    if (0 != propRec.GetString(1075, *((byte*)pDat + 119997 * 4 + ii), ref strVal))
                    {
                        strVal = string.Empty;
                    }

                    recProp.Add(new RecStructData("sMltAi.bCam[" + ii + "]", strVal, 6040437, 6040445, -1, -1, -1, -1));
                }
            }

            return DFCRet.OK;
        }

        unsafe protected override int ValidSetupFileBin(byte* pFileBuf, int dwFileLen)
        {
            //バージョンチェック
            int dwRet = CheckVerBin(*((ushort*)pFileBuf + 2));
            if (DFCRet.OK != dwRet)
            {
                AppLog.WriteOld(string.Format("File Version Error!::{0:D} 0x{1:X2}", 342, (*((ushort*)pFileBuf + 2))));
                return dwRet;
            }

            dwRet = CheckSizeBin(dwFileLen);
            if (DFCRet.OK != dwRet)
            {
                AppLog.WriteOld("Size Error!:" + 350);
                return dwRet;
            }

            return DFCRet.OK;
        }

        protected override ushort GetSoftwareVersion()
        {
            return ((63227));
        }

        protected override int GetFileSizeNx4() => 480120;

        unsafe protected override int SetupVerBin(void* pDat)
        {
            ushort u16Val = this.GetSoftwareVersion();

            *((ushort*)(pDat) + 2) = (u16Val);                          // Ver
            *((short*)(pDat) + 3) = (short)((u16Val & 0xFF) + (u16Val >> 8)); // VerChk

            return DFCRet.OK;
        }

        unsafe protected override int ValidSetupFileBinCsv(byte* pFileBuf, int dwFileLen)
        {
            // 8Byte目 = ' '⇒B並び　の印
            if (*(pFileBuf + 8) != ' ') return DFCRet.ERR_CSV_TYPE;

            int dwRet;
            var fileVersion = *((ushort*)pFileBuf + 2);

            // A Rev11 file (0xF6FC) is not below 0xF6FB, so it is not accepted early. It passes
            // instead because Rev11's CheckVerBinAll accepts 0xF6FC and Rev11's CheckSizeBinAll
            // accepts 479976.
            if (this.GetSoftwareVersion() > fileVersion) return DFCRet.OK;

            //バージョンチェック
            dwRet = CheckVerBinAll(fileVersion);
            if (DFCRet.OK != dwRet)
            {
                AppLog.WriteOld(string.Format("File Version Error!::{0:D} 0x{1:X2}", 421, (*((ushort*)pFileBuf + 2))));
                return dwRet;
            }

            dwRet = CheckSizeBinAll(dwFileLen);
            if (DFCRet.OK != dwRet)
            {
                AppLog.WriteOld("Size Error!:" + 429);
                return dwRet;
            }

            return DFCRet.OK;
        }

        protected override int CheckVerBinAll(ushort fileVersion)
        {
            if ((ushort)0xF6FB != fileVersion)
            {
                return base.CheckVerBinAll(fileVersion);
            }
            else
            {
                return DFCRet.OK;
            }
        }

        /// <summary>
        /// Accepts 480120 here and 479976 through Rev11, and passes other lengths further down.
        /// </summary>
        protected override int CheckSizeBinAll(int len)
        {
            if (480120 != len)
            {
                return base.CheckSizeBinAll(len);
            }
            else
            {
                return DFCRet.OK;
            }
        }
    }

    public class DataFileEx310Rev13 : DataFileExAdlRev13
    {
        public DataFileEx310Rev13() { }
    }
}
