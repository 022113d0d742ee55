/*
 * Extends the 22x handling with a mode byte for each of 32 users, a 32 × 32 user-by-camera table
 * of 4-byte entries, and one admin mode byte, all carried through propRec under keys 1008 to 1010.
 * LoadBinNx verifies a 16-bit sum over the 4096-byte table at 121224 before reading anything, and
 * turns the first two bytes of each entry into one of three codes. SaveBinNx maps the codes back
 * and restamps the table sum and the whole-file sum. LoadBinCsvNx emits the raw bytes as named
 * text records, and the version, size and validation methods follow the 22x ones with this
 * layout's values.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Lorvolin.Bus.AdminConsole.AcDocument;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    public class DataFileNx20v23x : DataFileNx20v22x
    {
        public DataFileNx20v23x() { }

        protected override unsafe int LoadBinNx(void* pDat, int nFileSize, RecProperties propRec)
        {
            int nIndexAddUsr;
            int nIndexAddCam;
            int nIndexUser;

            int nResult = base.LoadBinNx(pDat, nFileSize, propRec);

            if (nResult != MODULE_RTN_E.E_success)
            {
                return nResult;
            }

            // The table holds 32 users × 32 cameras × 4 bytes = 4096 bytes, from 121224 to 125319,
            // and its stored sum follows at 125320. On a mismatch nothing from this section
            // reaches propRec, although the base sections are already loaded.
            ushort wSumCalc = SETUP_SumValue((byte*)pDat + 121224, 4096);
            ushort wSumLoad = *((ushort*)((byte*)pDat + 125320));
            if (wSumCalc != wSumLoad)
            {
                AppLog.WriteOld(string.Format(null, "CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]",
                             75,
                             wSumCalc,
                             wSumLoad
                        ));

                return MODULE_RTN_E.E_FileIO_SetupBin_CheckSum_InvalidFile;
            }

            // User settings are 76 bytes apart, with this byte at 114791 + 76 × n. User 31's byte
            // is at 117147, inside the whole-file sum range rather than the table block.
            for (nIndexAddUsr = 0; nIndexAddUsr < 32; nIndexAddUsr++)
            {
                propRec.SetValue(1008, nIndexAddUsr
                               , *(((byte*)pDat + 114791 + (nIndexAddUsr * 76)))
                               ); //Admin画面 変更可能モードが User  Administrator かの設定
            }

            // The entry for user u and camera c starts at 121224 + 128u + 4c. For u = 2 and c = 3
            // that is 121492, with flg at 121492 and val at 121493. Bytes 2 and 3 of each entry
            // are not read.
            for (nIndexUser = 0; nIndexUser < 32; nIndexUser++)
            {
                for (nIndexAddCam = 0; nIndexAddCam < 32; nIndexAddCam++)
                {
                    var val = *((byte*)(pDat) + 121224 + (nIndexUser * 32 * 4) + (nIndexAddCam * 4) + 1);
                    var flg = *((byte*)(pDat) + 121224 + (nIndexUser * 32 * 4) + (nIndexAddCam * 4));

                    // flg 1 with val 1 gives 0, flg 1 with any other val gives 1, and any flg
                    // other than 1 gives 2 whatever val holds. SaveBinNx writes back fixed pairs,
                    // so flg 1, val 5 loads as 1 and is saved as flg 1, val 0.
                    if (flg == 1)
                    {
                        if (val == 1)
                        {
                            propRec.SetValue(1009, nIndexUser, nIndexAddCam, 0);
                            //カメラトータルリスト上被りカメラ表示をONにする
                        }
                        else
                        {
                            propRec.SetValue(1009, nIndexUser, nIndexAddCam, 1);
                            //カメラトータルリスト上被りカメラ表示をOFFにする
                        }
                    }
                    else
                    {
                        propRec.SetValue(1009, nIndexUser, nIndexAddCam, 2); //カメラトータルリスト上被りカメラ表示を空白にする
                    }

                }
            }

            // This single byte is stored under index 0 of key 1010.
            propRec.SetValue(1010, 0, *((byte*)pDat + 114715));
            //Admin画面 変更可能モードが User  Administrator かの設定 for all user

            return MODULE_RTN_E.E_success;
        }

        /// <summary>
        /// Maps the table codes back. Code 0 writes flg 1 and val 1, code 1 writes flg 1 and val 0,
        /// and any other code writes both bytes as 0, so an unexpected code clears the entry rather
        /// than failing.
        /// </summary>
        protected override unsafe int SaveBinNx(void* pDat, int nFileSize, RecProperties propRec)
        {
            int nIndexAddUsr;
            int nIndexAddCam;
            int nIndexUser;

            int dat1 = 0;

            int nResult = base.SaveBinNx(pDat, nFileSize, propRec);

            if (nResult != MODULE_RTN_E.E_success)
            {
                return nResult;
            }

            *((int*)pDat) = -411113602;

            // The fixed value just written to the first four bytes and these user bytes both fall
            // inside bytes 0..119447, which the final whole-file sum covers. Each int is narrowed
            // to one byte, so only 0 to 255 reads back as the same number.
            for (nIndexAddUsr = 0; nIndexAddUsr < 32; nIndexAddUsr++)
            {
                propRec.GetValue(1008, nIndexAddUsr, ref dat1); //Admin画面 変更可能モードが User  Administrator かの設定

                *(sbyte*)((byte*)pDat + 114791 + (nIndexAddUsr * 76)) = (sbyte)dat1;
            }

            for (nIndexUser = 0; nIndexUser < 32; nIndexUser++)
            {
                for (nIndexAddCam = 0; nIndexAddCam < 32; nIndexAddCam++)
                {
                    propRec.GetValue(1009, nIndexUser, nIndexAddCam, ref dat1);
                    if (dat1 == 0)
                    {
                        *((sbyte*)((byte*)pDat) + 121224 + (nIndexUser * 32 * 4) + (nIndexAddCam * 4) + 1) = 1;
                        *((sbyte*)((byte*)pDat) + 121224 + (nIndexUser * 32 * 4) + (nIndexAddCam * 4)) = 1;
                    }
                    else if (dat1 == 1)
                    {
                        *((sbyte*)((byte*)pDat) + 121224 + (nIndexUser * 32 * 4) + (nIndexAddCam * 4) + 1) = 0;
                        *((sbyte*)((byte*)pDat) + 121224 + (nIndexUser * 32 * 4) + (nIndexAddCam * 4)) = 1;
                    }
                    else
                    {
                        *((sbyte*)((byte*)pDat) + 121224 + (nIndexUser * 32 * 4) + (nIndexAddCam * 4) + 1) = 0;
                        *((sbyte*)((byte*)pDat) + 121224 + (nIndexUser * 32 * 4) + (nIndexAddCam * 4)) = 0;
                    }
                }
            }

            propRec.GetValue(1010, 0, ref dat1);
            *((sbyte*)((byte*)pDat + 114715))
                = (sbyte)dat1; //Admin画面 変更可能モードが User  Administrator かの設定 初期設定カメラ分 for all user


            //checksum 更新
            *((ushort*)((byte*)pDat + 125320)) //wStsVersionSum_addusr
                = SETUP_SumValue((byte*)pDat + 121224, 4096);
            *((ushort*)((byte*)pDat + 119448))
                = SETUP_SumValue((byte*)pDat, 119448);

            // The table sum at 125320 was restamped after every table write. The whole-file sum
            // over 0..119447 came last, because the user bytes at 114791 + 76n and the byte at
            // 114715 lie inside that range while the table does not.
            return MODULE_RTN_E.E_success;

        }

        //Setup系言語CSV変換時処理
        protected override unsafe int LoadBinCsvNx(void* pDat, int nFileSize, ref List<RecStructData> recProp, string model)
        {
            // Appends this layout's records after the base's: 32 user mode records, 2048 table
            // records and one admin record, 2081 in all.
            string data = null;

            int intbuf;

            int nLoop1;
            int nLoop2;
            int nStrResult;

            int nResult = base.LoadBinCsvNx(pDat, nFileSize, ref recProp, model);

            if (nResult != MODULE_RTN_E.E_success)
            {
                return nResult;
            }

            // Runs only when the stored version value is at most 65265. DataFileNx20v24x stamps
            // 65264, so its files also get this section.
            if (65265 >= *((ushort*)((byte*)pDat + STS_VERSION_ADD)))
            {
                RecPropertiesNx2V23x tempPropRec = new RecPropertiesNx2V23x();
                tempPropRec.InitFuncs(true);
                data = null;

                // This is the same table check as in LoadBinNx. A mismatch returns an error with
                // the base's records already appended.
                ushort wSumCalc = SETUP_SumValue((byte*)pDat + 121224, 4096);
                ushort wSumLoad = *((ushort*)((byte*)pDat + 125320));
                if (wSumCalc != wSumLoad)
                {
                    AppLog.WriteOld(string.Format(null, "CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]",
                                 457,
                                 wSumCalc,
                                 wSumLoad
                            ));

                    return MODULE_RTN_E.E_FileIO_SetupBin_CheckSum_InvalidFile;
                }

                for (nLoop1 = 0; nLoop1 < 32; nLoop1++)
                {
                    nStrResult = tempPropRec.GetString(1008
                                             , *(((byte*)pDat + 114791 + (nLoop1 * 76)))
                                             , ref data); //Admin画面 変更可能モードが User  Administrator かの設定

                    if (nStrResult != 0)
                        data = string.Empty;

                    RecStructData temprec = null;
                    temprec = new RecStructData("pBinDat->sUserSetup.sAddUsr[" + nLoop1 + "].bCamParMode"
                                                                                     , data
                                                                                     , 6010016
                                                                                     , 6070001
                                                                                     , 6070121
                                                                                     , -1
                                                                                     , nLoop1, -1
                                                                                     , 1);
                    recProp.Add(temprec);

                    temprec.Dispose();
                }

                for (nLoop1 = 0; nLoop1 < 32; nLoop1++) //Admin画面 変更可能モードが User  Administrator かの設定
                {
                    for (nLoop2 = 0; nLoop2 < 32; nLoop2++)
                    {
                        // Unlike LoadBinNx, the table bytes are emitted as raw decimals rather
                        // than the three-way code, flg first and then val. flg 1 with val 0
                        // becomes "1" for bDisp and "0" for bCtrl.
                        intbuf = *((byte*)pDat + 121224 + (nLoop1 * 32 * 4) + (nLoop2 * 4));

                        data = intbuf + string.Empty;

                        RecStructData temprec0 = new RecStructData("pBinDat->sCamPartition.sUsr[" + nLoop1 + "].sCam[" + nLoop2 + "].bDisp"
                                                                                        , data
                                                                                        , 6070121
                                                                                        , 6070123
                                                                                        , 6070126
                                                                                        , -1
                                                                                        , nLoop1, nLoop2
                                                                                        , 1
                                                                                        , 1);
                        recProp.Add(temprec0);

                        temprec0.Dispose();

                        intbuf = *((byte*)pDat + 121224 + (nLoop1 * 32 * 4) + (nLoop2 * 4) + 1);

                        data = intbuf + string.Empty;

                        RecStructData temprec = new RecStructData("pBinDat->sCamPartition.sUsr[" + nLoop1 + "].sCam[" + nLoop2 + "].bCtrl"
                                                                                        , data
                                                                                        , 6070121
                                                                                        , 6070123
                                                                                        , 6060078
                                                                                        , -1
                                                                                        , nLoop1, nLoop2
                                                                                        , 1
                                                                                        , 1);
                        recProp.Add(temprec);

                        temprec.Dispose();

                    }
                }

                // The byte at 114715 is the same one LoadBinNx stores under key 1010. It is looked
                // up through GetString with the same blank-on-failure rule as the user records.
                nStrResult = tempPropRec.GetString(1010, *((byte*)pDat + 114715)
                                         , ref data); //Admin画面 変更可能モードが User  Administrator かの設定

                if (nStrResult != 0)
                    data = string.Empty;

                RecStructData adminRec = new RecStructData("pBinDat->sUserSetup.sAddAdmin[" + 0 + "].bCamParMode"
                                            , data
                                            , 6010016
                                            , 6070002
                                            , 6070121
                                            , -1
                                            , 0 /*admin*/, -1
                                            , 1 /*admin*/);
                recProp.Add(adminRec);

                adminRec.Dispose();
            }

            return MODULE_RTN_E.E_success;

        }

        /// <summary>
        /// Runs the same two checks as the 22x override, in the same order, with different log
        /// tags.
        /// </summary>
        protected override unsafe int ValidSetupFileBin(byte* pFileBuf, int dwFileLen)
        {
            int nResult;

            nResult = CheckVerBin(*((UInt16*)(pFileBuf + STS_VERSION_ADD)));
            if (nResult != MODULE_RTN_E.E_success)
            {
                AppLog.WriteOld(string.Format(null, "File Version Error!::{0:D} 0x{1:X2}",
                             264,
                             *((UInt16*)(pFileBuf + STS_VERSION_ADD))));
                return nResult;
            }

            nResult = CheckSizeBin(dwFileLen);
            if (nResult != MODULE_RTN_E.E_success)
            {
                AppLog.WriteOld("Size Error!:" + 272);
                return nResult;
            }

            return (MODULE_RTN_E.E_success);

        }

        /// <summary>
        /// The later layout in this chain uses a lower number (DataFileNx20v24x returns 65264),
        /// which the &gt;= test in LoadBinCsvNx relies on.
        /// </summary>
        protected override ushort GetSoftwareVersion()
        {
            return 65265;
        }

        /// <summary>
        /// 125324 = 125320 + 4: the table ends at 125319, its sum takes 125320..125321, and
        /// DataFileNx20v24x starts its own block at 125324.
        /// </summary>
        protected override int GetFileSizeNx4()
        {
            return 125324;
        }

        /// <summary>
        /// For 65265 = 0xFEF1 the byte sum is 0xF1 + 0xFE = 241 + 254 = 495, written next to the
        /// version.
        /// </summary>
        protected override unsafe int SetupVerBin(void* pDat)
        {
            UInt16 bufVersionCurrent = GetSoftwareVersion();
            (*((UInt16*)((byte*)pDat + STS_VERSION_ADD))) = bufVersionCurrent;
            (*((Int16*)((byte*)pDat + STS_VERSION_SUM_ADD))) = (Int16)((bufVersionCurrent & 0x00FF) + (bufVersionCurrent >> 8));
            return MODULE_RTN_E.E_success;
        }

        /// <summary>
        /// With 65265 as the threshold, a file stamped 65265 or higher is checked in full. One
        /// stamped 65264 passes after the system-code test alone.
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
                                 305,
                                 *((UInt16*)(pFileBuf + STS_VERSION_ADD))));
                    return nResult;
                }

                nResult = CheckSizeBinAll(dwFileLen);
                if (nResult != MODULE_RTN_E.E_success)
                {
                    AppLog.WriteOld("Size Error!:" + 313);
                    return nResult;
                }
            }


            return (MODULE_RTN_E.E_success);
        }

        /// <summary>
        /// Accepts exactly 65265 and passes any other version to the 22x check, which in turn
        /// defers to its own base.
        /// </summary>
        protected override int CheckVerBinAll(ushort fileVersion)
        {
            if (65265 != fileVersion)
            {
                return base.CheckVerBinAll(fileVersion);
            }

            return MODULE_RTN_E.E_success;
        }

        /// <summary>
        /// Accepts exactly 125324 bytes. Any other length goes to the 22x check, which accepts
        /// 121224.
        /// </summary>
        protected override int CheckSizeBinAll(int len)
        {
            if (125324 != len)
            {
                return base.CheckSizeBinAll(len);
            }

            return MODULE_RTN_E.E_success;
        }
    }
}
