/*
 * Extends the 23x handling with one byte in a new 8-byte block at 125324, protected by its own
 * 16-bit sum at 125332, plus two bytes at 103925 and 101991 in the older part of the file. All
 * three travel through propRec under keys 1012 to 1014 without an index. The CSV path turns them
 * into three text records, and the version, size and validation methods use this layout's values.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Lorvolin.Bus.AdminConsole.AcDocument;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    public class DataFileNx20v24x : DataFileNx20v23x
    {
        public DataFileNx20v24x() { }

        protected override unsafe int LoadBinNx(void* pDat, int nFileSize, RecProperties propRec)
        {
            int nResult = base.LoadBinNx(pDat, nFileSize, propRec);

            if (nResult != MODULE_RTN_E.E_success)
            {
                return nResult;
            }

            // Only the first byte of the 8-byte block is read. The other two values come from
            // offsets outside it, so this sum does not cover them.
            ushort wSumCalc = SETUP_SumValue((byte*)pDat + 125324, 8);
            ushort wSumLoad = *((ushort*)((byte*)pDat + 125332));

            if (wSumCalc != wSumLoad)
            {
                AppLog.WriteOld(string.Format(null, "CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]",
                                73,
                                wSumCalc, wSumLoad));

                return MODULE_RTN_E.E_FileIO_SetupBin_CheckSum_InvalidFile;
            }

            propRec.SetValue(1012, (int)(*((byte*)pDat + 125324)));
            propRec.SetValue(1013, (int)(*((byte*)pDat + 103925)));
            propRec.SetValue(1014, (int)(*((byte*)pDat + 101991)));

            return MODULE_RTN_E.E_success;
        }

        protected override unsafe int SaveBinNx(void* pDat, int nFileSize, RecProperties propRec)
        {
            int dat1 = 0;

            int nResult = base.SaveBinNx(pDat, nFileSize, propRec);

            if (nResult != MODULE_RTN_E.E_success)
            {
                return nResult;
            }

            *((int*)pDat) = -411113602;

            // The byte at 125324 lies inside the 8-byte block and the other two lie inside bytes
            // 0..119447, so each sum below must be recomputed after these writes. The remaining
            // seven bytes of the block keep whatever the buffer already holds.
            propRec.GetValue(1012, ref dat1);
            *((sbyte*)((byte*)pDat + 125324))
                = (sbyte)dat1;

            propRec.GetValue(1013, ref dat1);
            *((sbyte*)((byte*)pDat + 103925))
                = (sbyte)dat1;

            propRec.GetValue(1014, ref dat1);
            *((sbyte*)((byte*)pDat + 101991))
                = (sbyte)dat1;

            //checksum 更新
            *((ushort*)((byte*)pDat + 125332)) //wStsVersionSum_addfunc
                = SETUP_SumValue((byte*)pDat + 125324, 8);

            *((ushort*)((byte*)pDat + 119448))
                = SETUP_SumValue((byte*)pDat, 119448);

            // Both sums were stamped after all three writes. The block sum at 125332 covers
            // 125324..125331. The whole-file sum at 119448 covers 103925, 101991 and the fixed
            // value at offset 0.
            return MODULE_RTN_E.E_success;

        }

        //Setup系言語CSV変換時処理
        protected override unsafe int LoadBinCsvNx(void* pDat, int nFileSize, ref List<RecStructData> recProp, string model)
        {
            // Adds three single-value records only for files stamped 65264 or lower. Larger
            // values, such as the 23x layout's 65265, skip the section and still return success.
            string data = null;
            RecStructData tempRec;

            int nResult = base.LoadBinCsvNx(pDat, nFileSize, ref recProp, model);

            if (nResult != MODULE_RTN_E.E_success)
            {
                return nResult;
            }

            if (65264 >= *((ushort*)((byte*)pDat + STS_VERSION_ADD)))
            {
                RecPropertiesNx2V24x tempPropRec = new RecPropertiesNx2V24x();
                tempPropRec.InitFuncs(true);
                data = null;

                ushort wSumCalc = SETUP_SumValue((byte*)pDat + 125324, 8);
                ushort wSumLoad = *((ushort*)((byte*)pDat + 125332));
                if (wSumCalc != wSumLoad)
                {
                    AppLog.WriteOld(string.Format(null, "CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]",
                                 379,
                                 wSumCalc,
                                 wSumLoad
                            ));

                    return MODULE_RTN_E.E_FileIO_SetupBin_CheckSum_InvalidFile;
                }

                // Each lookup blanks the field when GetString returns nonzero, so a failure cannot
                // leave the previous record's text in data.
                if (tempPropRec.GetString(1012, *((byte*)pDat + 125324)
                                         , ref data) != 0)
                    data = string.Empty;
                recProp.Add(tempRec = new RecStructData("sEevntComExt.bEmgAudio", data
                                                    , 6040001
                                                    , 6050002
                                                    , 6040383
                                                    , -1, -1, -1));
                tempRec.Dispose();

                if (tempPropRec.GetString(1013, *((byte*)pDat + 103925)
                                         , ref data) != 0)
                    data = string.Empty;
                recProp.Add(tempRec = new RecStructData("sDisplay.sMainMoni.sExt.bNoFitModeFull", data
                                        , 6010014
                                        , 6050000
                                        , 6050088
                                        , -1, -1, -1));
                tempRec.Dispose();

                if (tempPropRec.GetString(1014, *((byte*)pDat + 101991)
                                         , ref data) != 0)
                    data = string.Empty;
                recProp.Add(tempRec = new RecStructData("sRecEvent.sFaceAlmSetup.bHighQuality", data
                                        , 6010019
                                        , 6040169
                                        , 6040387
                                        , -1, -1, -1));
                tempRec.Dispose();
            }

            return MODULE_RTN_E.E_success;

        }

        /// <summary>
        /// Uses the same version-then-size order as the earlier overrides, with its own log tags.
        /// </summary>
        protected override unsafe int ValidSetupFileBin(byte* pFileBuf, int dwFileLen)
        {
            int nResult;

            nResult = CheckVerBin(*((UInt16*)(pFileBuf + STS_VERSION_ADD)));
            if (nResult != MODULE_RTN_E.E_success)
            {
                AppLog.WriteOld(string.Format(null, "File Version Error!::{0:D} 0x{1:X2}",
                             185,
                             *((UInt16*)(pFileBuf + STS_VERSION_ADD))));
                return nResult;
            }

            nResult = CheckSizeBin(dwFileLen);
            if (nResult != MODULE_RTN_E.E_success)
            {
                AppLog.WriteOld("Size Error!:" + 193);
                return nResult;
            }

            return (MODULE_RTN_E.E_success);

        }

        /// <summary>
        /// This is the lowest value in the chain. SetupVerBin's byte sum for 65264 = 0xFEF0 is 0xF0
        /// + 0xFE = 240 + 254 = 494.
        /// </summary>
        protected override ushort GetSoftwareVersion()
        {
            return 65264;
        }

        protected override int GetFileSizeNx4()
        {
            // 125336 = 125332 + 4, leaving room for the block sum at 125332..125333 after the
            // 8-byte block.
            return 125336;
        }

        protected override unsafe int SetupVerBin(void* pDat)
        {
            UInt16 bufVersionCurrent = GetSoftwareVersion();
            (*((UInt16*)((byte*)pDat + STS_VERSION_ADD))) = bufVersionCurrent;
            (*((Int16*)((byte*)pDat + STS_VERSION_SUM_ADD))) = (Int16)((bufVersionCurrent & 0x00FF) + (bufVersionCurrent >> 8));
            return MODULE_RTN_E.E_success;
        }

        /// <summary>
        /// Any version value of 65264 or more goes through CheckVerBinAll and CheckSizeBinAll in
        /// full. Smaller values pass after the system-code test alone.
        /// </summary>
        protected override unsafe int ValidSetupFileBinCsv(byte* pFileBuf, int dwFileLen)
        {
            int nResult;

            if (*(pFileBuf + 8) != 18) //systemcode
            {
                return MODULE_RTN_E.E_FileIO_Setup_SysTemCode_DoNotMatch;
            }


            var dwVersion = *((UInt16*)(pFileBuf + STS_VERSION_ADD));

            if (GetSoftwareVersion() <= dwVersion)
            {
                nResult = CheckVerBinAll(dwVersion);
                if (nResult != MODULE_RTN_E.E_success)
                {
                    AppLog.WriteOld(string.Format(null, "File Version Error!::{0:D} 0x{1:X2}",
                                 226,
                                 *((UInt16*)(pFileBuf + STS_VERSION_ADD))));
                    return nResult;
                }

                nResult = CheckSizeBinAll(dwFileLen);
                if (nResult != MODULE_RTN_E.E_success)
                {
                    AppLog.WriteOld("Size Error!:" + 234);
                    return nResult;
                }
            }

            return (MODULE_RTN_E.E_success);
        }

        /// <summary>
        /// Accepts exactly 65264. Anything else falls through to the 23x check and then further
        /// down the chain.
        /// </summary>
        protected override int CheckVerBinAll(ushort fileVersion)
        {
            if (65264 != fileVersion)
            {
                return base.CheckVerBinAll(fileVersion);
            }

            return MODULE_RTN_E.E_success;
        }

        /// <summary>
        /// Accepts exactly 125336. Other lengths fall through to 125324, then 121224, then the
        /// base.
        /// </summary>
        protected override int CheckSizeBinAll(int len)
        {
            if (125336 != len)
            {
                return base.CheckSizeBinAll(len);
            }

            return MODULE_RTN_E.E_success;
        }
    }
}
