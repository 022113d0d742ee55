/*
 * Reads and writes one layout of a fixed-offset setup binary on top of the base class, which
 * handles the sections before it. Every override calls the base first and stops at its first
 * error, so this class never touches its own section of a rejected file. LoadBinNx checks a 16-bit
 * sum over the 320-byte route block at 120900, then copies a per-camera byte and twenty route
 * records into propRec under keys 1003 to 1007. SaveBinNx writes the same bytes back from propRec
 * and restamps both checksums. LoadBinCsvNx turns the same bytes into named text records, and the
 * version and size checks accept this layout's values and hand anything else to the base chain.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Lorvolin.Bus.AdminConsole.AcDocument;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// Adds the camera HTTP-auth flags and a table of 20 static routes to the layout of the base
    /// class. This is the format that GetSoftwareVersion and GetFileSizeNx4 report.
    /// </summary>
    public class DataFileNx20v22x : DataFileNx20v20x
    {
        public DataFileNx20v22x() { }

        /// <summary>
        /// Runs after the base load has filled propRec from the earlier part of the buffer. pDat
        /// must hold at least 121222 bytes, up to the end of the route checksum.
        /// </summary>
        protected override unsafe int LoadBinNx(void* pDat, int nFileSize, RecProperties propRec)
        {
            int nRootCnt;
            byte* pbyIpAdr;
            int nIndex;
            int nLoop1;
            int nLoop2;
            int nLoop3;
            byte* pbyCam;
            byte* pbyGateWay;
            byte* pbyNetMask;
            byte* pbyRootBuf;
            byte[] abyGateWay;
            byte[] abyIpAdr;
            byte[] abyNetMask;
            ushort wSumCalc;
            ushort wSumLoad; 

            int nResult = base.LoadBinNx(pDat, nFileSize, propRec);

            if (nResult != MODULE_RTN_E.E_success)
            {
                return nResult;
            }

            // The sum covers exactly the twenty 16-byte route records (20 × 16 = 320, bytes 120900
            // to 121219), and the stored copy follows them at 121220. A mismatch rejects the file
            // before any camera or route value reaches propRec.
            wSumCalc = SETUP_SumValue((byte*)pDat + 120900, 320);
            wSumLoad = *((ushort*)((byte*)pDat + 121220));

            if (wSumCalc != wSumLoad)
            {
                AppLog.WriteOld(string.Format(null, "CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]",
                             75,
                             wSumCalc,
                             wSumLoad
                        ));

                return MODULE_RTN_E.E_FileIO_SetupBin_CheckSum_InvalidFile;
            }

            // Camera records are 376 bytes apart, with this flag 421 bytes into each. Camera 0's
            // flag is at offset 421 and camera 191's at 421 + 376 × 191 = 72237, so these bytes
            // lie outside the block checked above.
            for (nIndex = 0; nIndex < 192; nIndex++)
            {
                pbyCam = ((byte*)pDat + 421 + (376 * nIndex));
                propRec.SetValue(1003, nIndex, *pbyCam); //bHttpAuth
            }

            // pbyRootBuf points 4 bytes into each 16-byte record. The on/off byte is at the record
            // start (pbyRootBuf - 4), the address at +0..+3 and the mask at +4..+7. For route 1
            // the record starts at 120916, so its address is read from 120920..120923.
            nRootCnt = 0;
            pbyRootBuf = (byte*)pDat + 120904;
            do
            {
                propRec.SetValue(1004, nRootCnt, *(pbyRootBuf - 4)); //bRootOnOff

                // Each SetValue call gets its own new array, so a later pass cannot alter an
                // earlier route's value even if propRec keeps the reference.
                abyIpAdr = new byte[4];
                for (nLoop1 = 0; nLoop1 < 4; nLoop1++)
                {
                    pbyIpAdr = (pbyRootBuf + nLoop1);
                    abyIpAdr[nLoop1] = *pbyIpAdr;
                }
                propRec.SetValue(1005, nRootCnt, abyIpAdr); //bIpAdr

                abyNetMask = new byte[4];
                for (nLoop2 = 0; nLoop2 < 4; nLoop2++)
                {
                    pbyNetMask = (pbyRootBuf + 4 + nLoop2);
                    abyNetMask[nLoop2] = *pbyNetMask;
                }
                propRec.SetValue(1006, nRootCnt, abyNetMask); //bNetMask

                abyGateWay = new byte[4];
                for (nLoop3 = 0; nLoop3 < 4; nLoop3++)
                {
                    // The gateway bytes follow the mask. For route 0 this is 120912..120915. The
                    // three bytes after each record's flag byte are not touched here.
                    pbyGateWay = (pbyRootBuf + 8 + nLoop3);
                    abyGateWay[nLoop3] = *pbyGateWay;
                }
                propRec.SetValue(1007, nRootCnt, abyGateWay); //bGateWay

                // After the 20th pass pbyRootBuf sits at 121224. The last gateway read was
                // 121216..121219, the final bytes of the checksummed block.
                nRootCnt++;
                pbyRootBuf += 16;

            } while (nRootCnt < 20);

            return MODULE_RTN_E.E_success;

        }

        /// <summary>
        /// Fills this layout's section after the base save. propRec must supply an int for each
        /// camera and route flag, and at least four bytes for each address, mask and gateway,
        /// because the copy loops index elements 0 to 3.
        /// </summary>
        protected override unsafe int SaveBinNx(void* pDat, int nFileSize, RecProperties propRec)
        {
            int nRootCnt;
            byte* pbyIpAdr;
            int nIndex;
            int nLoop1;
            int nLoop2;
            int nLoop3;
            byte* pbyCam;
            byte* pbyGateWay;
            byte* pbyNetMask;
            byte* pbyRootBuf;
            byte[] abyGateWay = null;
            byte[] abyIpAdr;
            byte[] abyNetMask;

            int dat1 = 0;

            int nResult = base.SaveBinNx(pDat, nFileSize, propRec);

            if (nResult != MODULE_RTN_E.E_success)
            {
                return nResult;
            }

            *((int*)pDat) = -411113602;

            // The fixed value just written to the first four bytes and these camera bytes both lie
            // inside bytes 0..119447. That is why the whole-file sum at 119448 is recomputed only
            // after them, at the end.
            for (nIndex = 0; nIndex < 192; nIndex++)
            {
                pbyCam = ((byte*)pDat + 421 + (376 * nIndex));
                propRec.GetValue(1003, nIndex, ref dat1); //bHttpAuth
                *(sbyte*)pbyCam = (sbyte)dat1;
            }

            nRootCnt = 0;
            pbyRootBuf = (byte*)pDat + 120904;
            do
            {
                // The int is narrowed to one byte. Loading returns the stored byte as 0 to 255, so
                // only values in that range read back as the same number.
                propRec.GetValue(1004, nRootCnt, ref dat1); //bRootOnOff
                *(pbyRootBuf - 4) = (byte)((sbyte)dat1);

                abyIpAdr = new byte[4];

                // GetValue may hand back a different array through the ref parameter. The
                // preallocated four-byte array only matters if it does not.
                propRec.GetValue(1005, nRootCnt, ref abyIpAdr); //bIpAdr

                for (nLoop1 = 0; nLoop1 < 4; nLoop1++)
                {
                    pbyIpAdr = (pbyRootBuf + nLoop1);
                    (*pbyIpAdr) = abyIpAdr[nLoop1];
                }
                abyIpAdr = null;


                abyNetMask = new byte[4];

                propRec.GetValue(1006, nRootCnt, ref abyNetMask); //bNetMask

                for (nLoop2 = 0; nLoop2 < 4; nLoop2++)
                {
                    pbyNetMask = (pbyRootBuf + 4 + nLoop2);
                    (*pbyNetMask) = abyNetMask[nLoop2];
                }
                abyNetMask = null;


                abyGateWay = new byte[4];

                propRec.GetValue(1007, nRootCnt, ref abyGateWay); //bGateWay

                for (nLoop3 = 0; nLoop3 < 4; nLoop3++)
                {
                    pbyGateWay = (pbyRootBuf + 8 + nLoop3);
                    (*pbyGateWay) = abyGateWay[nLoop3];
                }
                abyGateWay = null;

                nRootCnt++;
                pbyRootBuf += 16;

            } while (nRootCnt < 20);

            //checksum 更新
            *((ushort*)((byte*)pDat + 121220)) //wStsVersionSum
                = SETUP_SumValue((byte*)pDat + 120900, 320);
            *((ushort*)((byte*)pDat + 119448))
                = SETUP_SumValue((byte*)pDat, 119448);

            // Both sums above are stamped after every write they cover. The route sum at 121220
            // covers the 320-byte block. The whole-file sum at 119448 covers bytes 0..119447,
            // which take in the camera flags but not the route block.
            return MODULE_RTN_E.E_success;

        }

        //Setup系言語CSV変換時処理
        protected override unsafe int LoadBinCsvNx(void* pDat, int nFileSize, ref List<RecStructData> recProp, string model)
        {
            // Appends text records for this layout to recProp after the base has added its own,
            // and writes nothing to pDat.
            string data = null;
            int nRootCnt;
            byte* pbyIpAdr;

            int nIndex;
            int nLoop2;
            int luup;

            byte* pbyCam;
            byte* pbyNetMask;
            byte* pbyRootBuf;

            RecPropertiesNx2V22x tempPropRec;

            ushort wSumCalc;
            ushort wSumLoad; 

            int nResult = base.LoadBinCsvNx(pDat, nFileSize, ref recProp, model);

            if (nResult != MODULE_RTN_E.E_success)
            {
                return nResult;
            }

            // The new records are added only when the stored version value is at most
            // VER22_00_MIN. The later classes return smaller values (65265, 65264), so their files
            // also get this section. A larger value skips it, and the method still returns
            // success.
            if (SoftwareEnc.VER22_00_MIN >= *((ushort*)((byte*)pDat + STS_VERSION_ADD)))
            {
                tempPropRec = new RecPropertiesNx2V22x();
                tempPropRec.InitFuncs(true);
                data = null;

                // This is the same 320-byte route check as in LoadBinNx. On a mismatch any records
                // the base call appended stay in recProp.
                wSumCalc = SETUP_SumValue((byte*)pDat + 120900, 320);
                wSumLoad = *((ushort*)((byte*)pDat + 121220));

                if (wSumCalc != wSumLoad)
                {
                    AppLog.WriteOld(string.Format(null, "CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]",
                                 447,
                                 wSumCalc,
                                 wSumLoad
                            ));

                    return MODULE_RTN_E.E_FileIO_SetupBin_CheckSum_InvalidFile;
                }


                for (nIndex = 0; nIndex < 192; nIndex++)
                {
                    pbyCam = ((byte*)pDat + 421 + (376 * nIndex));
                    // A nonzero result from GetString counts as failure and blanks the field. A
                    // code it cannot map therefore never carries over the text left in data by the
                    // previous record.
                    luup = tempPropRec.GetString(1003, *pbyCam, ref data);

                    if (luup != 0)
                        data = string.Empty;

                    RecStructData temprec = null;

                    temprec = new RecStructData("sNW_Cam.sNWCamSet[" + nIndex + "].bHttpAuth"
                                                                                     , data
                                                                                     , 6010012
                                                                                     , 6030000
                                                                                     , 6000184
                                                                                     , -1
                                                                                     , nIndex, -1
                                                                                     , 1);

                    recProp.Add(temprec);

                    temprec.Dispose();

                }

                // Each pass adds four records (on/off, address, mask, gateway), so the twenty
                // passes add 80 after the 192 camera records above.
                nRootCnt = 0;
                pbyRootBuf = (byte*)pDat + 120904;
                do
                {
                    RecStructData rootRec;

                    luup = tempPropRec.GetString(1004, *(pbyRootBuf - 4)
                                             , ref data); //bRootOnOff

                    if (luup != 0)
                        data = string.Empty;

                    rootRec = new RecStructData("sStaticRoot.sRoot[" + nRootCnt + "].bRootOnOff"
                                                , data
                                                , 6010015
                                                , 6060106
                                                , -1, -1, -1);
                    recProp.Add(rootRec);
                    rootRec.Dispose();


                    data = string.Empty;
                    for (nLoop2 = 0; nLoop2 < 4; nLoop2++)
                    {
                        pbyIpAdr = (pbyRootBuf + nLoop2);
                        data = data + (((int)*(pbyIpAdr)).ToString());
                        if (nLoop2 < 3) data = data + ".";
                    }

                    rootRec = new RecStructData("sStaticRoot.sRoot[" + nRootCnt + "].bIpAdr"
                                                , data
                                                , 6010015
                                                , 6060106
                                                , 6060012
                                                , -1, -1);
                    recProp.Add(rootRec);
                    rootRec.Dispose();

                    data = string.Empty;
                    for (luup = 0; luup < 4; luup++)
                    {
                        pbyNetMask = (pbyRootBuf + 4 + luup);
                        data = data + (((int)*(pbyNetMask)).ToString());
                        if (luup < 3) data = data + ".";
                    }

                    rootRec = new RecStructData("sStaticRoot.sRoot[" + nRootCnt + "].bNetMask"
                                                , data
                                                , 6010015
                                                , 6060106
                                                , 6060013
                                                , -1, -1);
                    recProp.Add(rootRec);
                    rootRec.Dispose();


                    data = string.Empty;
                    for (luup = 0; luup < 4; luup++)
                    {
                        pbyNetMask = (pbyRootBuf + 8 + luup);
                        data = data + (((int)*(pbyNetMask)).ToString());
                        if (luup < 3) data = data + ".";
                    }

                    rootRec = new RecStructData("sStaticRoot.sRoot[" + nRootCnt + "].bGateWay"
                                                , data
                                                , 6010015
                                                , 6060106
                                                , 6060014
                                                , -1, -1);
                    recProp.Add(rootRec);
                    rootRec.Dispose();

                    nRootCnt++;
                    pbyRootBuf += 16;

                } while (nRootCnt < 20);
            }

            return MODULE_RTN_E.E_success;

        }
        /// <summary>
        /// Accepts the file only if the version check and then the size check both pass. The first
        /// failure is logged with its own numeric tag and returned unchanged, so a bad version is
        /// reported even when the size is also wrong.
        /// </summary>
        protected override unsafe int ValidSetupFileBin(byte* pFileBuf, int dwFileLen)
        {
            int nResult;

            nResult = CheckVerBin(*((UInt16*)(pFileBuf + STS_VERSION_ADD)));
            if (nResult != MODULE_RTN_E.E_success)
            {
                AppLog.WriteOld(string.Format(null, "File Version Error!::{0:D} 0x{1:X2}", 
                             255, 
                             *((UInt16*)(pFileBuf + STS_VERSION_ADD))));
                return nResult;
            }

            nResult = CheckSizeBin(dwFileLen);
            if (nResult != MODULE_RTN_E.E_success)
            {
                AppLog.WriteOld("Size Error!:" + 263);
                return nResult;
            }

            return (MODULE_RTN_E.E_success);

        }

        /// <summary>
        /// SetupVerBin stamps this value into new files, and ValidSetupFileBinCsv compares incoming
        /// versions against it. The later layouts override it with smaller values.
        /// </summary>
        protected override ushort GetSoftwareVersion()
        {
            return SoftwareEnc.VER22_00_MIN; // 65266;
        }

        /// <summary>
        /// The route checksum occupies 121220..121221. This size equals the offset where
        /// DataFileNx20v23x starts its 4096-byte block.
        /// </summary>
        protected override int GetFileSizeNx4()
        {
            return 121224;
        }

        /// <summary>
        /// Writes the version and, next to it, a 16-bit sum of its two bytes: for 0x1234 that is
        /// 0x34 + 0x12 = 0x46. The sum never exceeds 255 + 255 = 510, so the Int16 cast never
        /// changes it.
        /// </summary>
        protected override unsafe int SetupVerBin(void* pDat)
        {
            UInt16 bufVersionCurrent = GetSoftwareVersion();
            ( *((UInt16*)((byte*)pDat + STS_VERSION_ADD))) = bufVersionCurrent;
            ( *((Int16*)((byte*)pDat + STS_VERSION_SUM_ADD))) = (Int16)((bufVersionCurrent & 0x00FF) + (bufVersionCurrent >> 8));
            return MODULE_RTN_E.E_success;
        }

        /// <summary>
        /// The byte at offset 8 must equal 18 whatever the version. Files whose version value is at
        /// least this class's own go through the full version and size checks. Smaller values are
        /// accepted here after the system-code test alone.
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
                                 296,
                                 *((UInt16*)(pFileBuf + STS_VERSION_ADD))));
                    return nResult;
                }

                nResult = CheckSizeBinAll(dwFileLen);
                if (nResult != MODULE_RTN_E.E_success)
                {
                    AppLog.WriteOld("Size Error!:" + 304);
                    return nResult;
                }
            }

            return (MODULE_RTN_E.E_success);
        }

        /// <summary>
        /// Each class accepts exactly its own version value and hands anything else to its base.
        /// The chain of overrides therefore accepts any version that some class in the hierarchy
        /// recognises.
        /// </summary>
        protected override int CheckVerBinAll(ushort fileVersion)
        {
            if (SoftwareEnc.VER22_00_MIN != fileVersion)
            {
                return base.CheckVerBinAll(fileVersion);
            }

            return MODULE_RTN_E.E_success;
        }

        /// <summary>
        /// Uses the same pattern for sizes: 121224 is accepted here, and any other length goes to
        /// the base.
        /// </summary>
        protected override int CheckSizeBinAll(int len)
        {
            if (121224 != len)
            {
                return base.CheckSizeBinAll(len);
            }

            return MODULE_RTN_E.E_success;
        }
    }
}
