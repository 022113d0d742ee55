/*
 * Extends the V30X_D layout to version SOFT_VERSION_V31X_E with an 80-byte SNMP block at
 * 125348..125427 whose own 16-bit sum sits at 125428. The block holds three single-byte settings
 * at 125348, 125349 and 125350 and two 33-byte UTF-8 text fields, a user name at 125356 and a
 * password at 125392. Each override calls the ancestor chain first and then handles only this
 * block, so load, save and CSV export also cover every older layout. The block lies past 119448,
 * so saving refreshes only the block sum. FitUtf8Length keeps saved text from ending inside a
 * multi-byte character.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Lorvolin.Bus.AdminConsole.AcDocument;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// NSVR20 Setting
    /// </summary>
    public class DataFileNx20v31x : DataFileNx20v30x
    {
        /// <summary>
        /// constractor
        /// </summary>
        public DataFileNx20v31x()
        {
            // nop
        }

        /// <summary>
        /// parse bin
        /// </summary>
        /// <param name="pDat">input</param>
        /// <param name="nFileSize">input</param>
        /// <param name="propRec">output</param>
        /// <returns>int</returns>
        override protected unsafe int LoadBinNx(void* pDat, int nFileSize,
            AcDocument.RecProperties propRec)
        {
            int ret = base.LoadBinNx(pDat, nFileSize, propRec);
            if (Ac.ERR_SUCCESS != ret)
            {
                return ret;
            }

            // check sum
            ushort verSum;
            ushort verOrg;
            // 125348 + 80 = 125428, so the sum covers the three setting bytes and both text fields
            // (125356..125388 and 125392..125424) and stops just before the stored sum itself.
            verSum = SETUP_SumValue((byte*)pDat+125348, 80);
            verOrg = *(ushort*)((byte*)pDat+125428);
            if (verSum != verOrg)
            {
                AppLog.WriteOld(string.Format("CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]",
                            76, verSum, verOrg));
                return Ac.ERR_SETUP_FILE_SUMCHK_ERROR;
            }

            // The three byte settings are stored as read, in the order login, security type,
            // encryption type.
            propRec.SetValue((int)StructId.LSID_Snmp_Login,
                *((byte*)pDat+125348));
            propRec.SetValue((int)StructId.LSID_Snmp_Sec,
                *((byte*)pDat+125349));
            propRec.SetValue((int)StructId.LSID_Snmp_Enc,
                *((byte*)pDat+125350));

            // Each text field is 33 bytes wide; name and password are decoded with GetStringUtf8
            // from their fixed offsets.
            string work;
            work = GetStringUtf8(((byte*)pDat+125356), 33);
            propRec.SetValue((int)StructId.LSID_Snmp_UserName,
                work);
            work = GetStringUtf8(((byte*)pDat+125392), 33);
            propRec.SetValue((int)StructId.LSID_Snmp_UserPass,
                work);

            return Ac.ERR_SUCCESS;
        }

        /// <summary>
        /// Writes the SNMP block over the buffer the base chain has filled, then recomputes only
        /// the block sum at 125428, because nothing here touches the first 119448 bytes.
        /// </summary>
        override protected unsafe int SaveBinNx(void* pDat, int nFileSize,
            AcDocument.RecProperties propRec)
        {
            int ret = base.SaveBinNx(pDat, nFileSize, propRec);
            if (Ac.ERR_SUCCESS != ret)
            {
                return ret;
            }

            // The UTF-8 encoder turns both text settings into the bytes stored in the fixed
            // fields.
            Encoding enc = System.Text.Encoding.GetEncoding("utf-8");

            *((int*)pDat) = Const.MAGIC_CODE;

            // Only the low byte of work is stored for each setting, so values must fit 0..255 to
            // survive the round trip.
            int work = 0;
            propRec.GetValue((int)StructId.LSID_Snmp_Login,
                ref work);
            *((byte*)pDat+125348) = (byte)work;
            propRec.GetValue((int)StructId.LSID_Snmp_Sec,
                ref work);
            *((byte*)pDat+125349) = (byte)work;
            propRec.GetValue((int)StructId.LSID_Snmp_Enc,
                ref work);
            *((byte*)pDat+125350) = (byte)work;

            string str = null;

            propRec.GetValue((int)StructId.LSID_Snmp_UserName,
                ref str);
            // str must not be null here, as Encoding.GetBytes throws ArgumentNullException on null
            // input.
            byte[] data = enc.GetBytes(str);
            work = 0;
            // copyLen is at most 33 and never splits a character; the loop then writes exactly 33
            // bytes, zero after copyLen, so a shorter new name fully replaces a longer old one.
            int copyLen = FitUtf8Length(data, 33);
            {
                byte* pSrc = (byte*)pDat+125356;
                for (work = 0 ; work < 33 ; work++)
                {
                    *pSrc = (work < copyLen) ? data[work] : (byte)0;
                    pSrc++;
                }
            }

            propRec.GetValue((int)StructId.LSID_Snmp_UserPass,
                ref str);
            // Same 33-byte, zero-padded copy for the password, counted with its own index i.
            data = enc.GetBytes(str);
            int i = 0;
            copyLen = FitUtf8Length(data, 33);
            {
                byte* pSrc = (byte*)pDat+125392;
                for (i = 0 ; i < 33 ; i++)
                {
                    *pSrc = (i < copyLen) ? data[i] : (byte)0;
                    pSrc++;
                }
            }

            *((ushort*)((byte*)pDat+125428)) =
                SETUP_SumValue((byte*)pDat+125348, 80);

            return Ac.ERR_SUCCESS;
        }

        /// <summary>
        /// Adds five CSV rows after the base rows: the three byte settings are translated through
        /// recGen and the two text fields are exported as decoded text.
        /// </summary>
        override protected unsafe int LoadBinCsvNx(void* pDat, int nFileSize,
            ref List<RecStructData> recProp, string model)
        {
            int ret = base.LoadBinCsvNx(pDat, nFileSize, ref recProp, model);
            if (Ac.ERR_SUCCESS != ret)
            {
                return ret;
            }

            // These rows are produced only when the file's version at offset 4 is not above
            // SOFT_VERSION_V31X_E.
            if (Const.SOFT_VERSION_V31X_E >= *(ushort*)((byte*)pDat+4))
            {
                RecProperties recGen = new RecPropertiesNx2V31x();
                recGen.InitFuncs(true);

                string strProp = null;
                {
                    ushort verSum;
                    ushort verOrg;
                    // A bad block sum returns the error while the base rows stay in recProp.
                    verSum = SETUP_SumValue((byte*)pDat+125348, 80);
                    verOrg = *(ushort*)((byte*)pDat+125428);
                    if (verSum != verOrg)
                    {
                        AppLog.WriteOld(string.Format("CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]",
                                    396, verSum, verOrg));
                        return Ac.ERR_SETUP_FILE_SUMCHK_ERROR;
                    }

                    // strProp is reused for every row, and each failed GetString resets it to
                    // empty so a row never carries the previous row's text.
                    if (0 != recGen.GetString((int)StructId.LSID_Snmp_Login,
                            (int)*((byte*)pDat+125348), ref strProp))
                    {
                        strProp = string.Empty;
                    }
                }
                RecStructData d;
                d = new RecStructData(
                    "sNwSnmpExt.bLogin"
                    ,strProp
                    ,6010015
                    ,6060047
                    ,6060110
                    ,-1
                    ,-1);
                recProp.Add(d);
                ((object)d as IDisposable)?.Dispose();

                {
                    if (0 != recGen.GetString((int)StructId.LSID_Snmp_Sec,
                            (int)*((byte*)pDat+125349), ref strProp))
                    {
                        strProp = string.Empty;
                    }
                }
                d = new RecStructData(
                    "sNwSnmpExt.bAuthType"
                    ,strProp
                    ,6010015
                    ,6060047
                    ,6060117
                    ,-1
                    ,-1);
                recProp.Add(d);
                ((object)d as IDisposable)?.Dispose();

                {
                    if (0 != recGen.GetString((int)StructId.LSID_Snmp_Enc,
                            (int)*((byte*)pDat+125350), ref strProp))
                    {
                        strProp = string.Empty;
                    }
                }
                d = new RecStructData(
                    "sNwSnmpExt.bEncType"
                    ,strProp
                    ,6010015
                    ,6060047
                    ,6060120
                    ,-1
                    ,-1);
                recProp.Add(d);
                ((object)d as IDisposable)?.Dispose();

                {
                    // Name and password bypass recGen and are exported as the stored text.
                    strProp = GetStringUtf8(((byte*)pDat+125356), 33);
                }
                d = new RecStructData(
                    "sNwSnmpExt.bUserName"
                    ,strProp
                    ,6010015
                    ,6060047
                    ,6000254
                    ,-1
                    ,-1);
                recProp.Add(d);
                ((object)d as IDisposable)?.Dispose();

                {
                    strProp = GetStringUtf8(((byte*)pDat+125392), 33);
                }
                d = new RecStructData(
                    "sNwSnmpExt.bPassword"
                    ,strProp
                    ,6010015
                    ,6060047
                    ,6000255
                    ,-1
                    ,-1);
                recProp.Add(d);
                ((object)d as IDisposable)?.Dispose();
            }

            return Ac.ERR_SUCCESS;
        }

        /// <summary>
        /// check valid bin
        /// </summary>
        /// <param name="dwFileLen">input</param>
        /// <returns>int</returns>
        override protected unsafe int ValidSetupFileBin(byte* pFileBuf, int dwFileLen)
        {
            // バージョン判定(LE処理)
            var checkVer = CheckVerBin(*(ushort*)(pFileBuf+4));
            // Version is checked before length and only the first failure is logged and returned.
            if (Ac.ERR_SUCCESS != checkVer)
            {
                AppLog.WriteOld(string.Format(
                            "File Version Error!::{0:D} 0x{1:X2}"
                            ,204, *(ushort*)(pFileBuf+4)));
                return checkVer;
            }
            // データサイズ判定(LE処理)
            var checkSize = CheckSizeBin(dwFileLen);
            if (Ac.ERR_SUCCESS != checkSize)
            {
                AppLog.WriteOld("Size Error!:" + 212);
                return checkSize;
            }

            return Ac.ERR_SUCCESS;
        }

        /// <summary>
        /// get version
        /// </summary>
        /// <returns>ushort</returns>
        override protected ushort GetSoftwareVersion()
        {
            return Const.SOFT_VERSION_V31X_E;
        }

        /// <summary>
        /// get bin size
        /// </summary>
        /// <returns>int</returns>
        override protected int GetFileSizeNx4()
        {
            return (int)Const.FILE_BODY_SIZE_V31X_E;
        }

        /// <summary>
        /// set version
        /// </summary>
        /// <param name="pDat">output</param>
        /// <returns>int</returns>
        override protected unsafe int SetupVerBin(void* pDat)
        {
            // A version of 0x0210 would store 0x10 + 0x02 = 0x0012 as the check word at offset 6.
            ushort ver = GetSoftwareVersion();
            *((System.UInt16*)((byte*)pDat+4)) = ver;
            *((System.Int16*)((byte*)pDat+6)) =
                (System.Int16)(((ver & (System.UInt16)0xFF) + (ver >> 8)));
            return Ac.ERR_SUCCESS;
        }

        /// <summary>
        /// check valid csv
        /// </summary>
        /// <param name="dwFileLen">input</param>
        /// <returns>int</returns>
        override protected unsafe int ValidSetupFileBinCsv(byte* pFileBuf, int dwFileLen)
        {
            // データ種別判定
            if (KIND_STORE != *(pFileBuf+8))
            {
                return Ac.ERR_INPUT_FILE_NOTSUPPORT_ERROR;
            }

            ushort ver = *(ushort*)(pFileBuf+4);
            // Older files skip the checks; this version or newer must pass the overridable version
            // and size chains.
            if (ver < GetSoftwareVersion())
            {
            }
            else
            {
                // バージョン判定
                var chkVer = CheckVerBinAll(ver);
                if (Ac.ERR_SUCCESS != chkVer)
                {
                    AppLog.WriteOld(string.Format(
                                "File Version Error!::{0:D} 0x{1:X2}",
                                245, *(ushort*)(pFileBuf+4)));
                    return chkVer;
                }
                // データサイズ判定
                var chkSize = CheckSizeBinAll(dwFileLen);
                if (Ac.ERR_SUCCESS != chkSize)
                {
                    AppLog.WriteOld("Size Error!:" + 253);
                    return chkSize;
                }
            }

            return Ac.ERR_SUCCESS;
        }

        /// <summary>
        /// check valid all version
        /// </summary>
        /// <param name="fileVersion">input</param>
        /// <returns>int</returns>
        override protected int CheckVerBinAll(ushort fileVersion)
        {
            // Accepts V31X_E and defers every other version to DataFileNx20v30x and its ancestors.
            if (Const.SOFT_VERSION_V31X_E != fileVersion)
            {
                return base.CheckVerBinAll(fileVersion);
            }
            return Ac.ERR_SUCCESS;
        }

        /// <summary>
        /// check valid all file size
        /// </summary>
        /// <param name="len">input</param>
        /// <returns>int</returns>
        override protected int CheckSizeBinAll(System.Int32 len)
        {
            // Accepts FILE_BODY_SIZE_V31X_E and lets the base judge any other length.
            if ((int)Const.FILE_BODY_SIZE_V31X_E != len)
            {
                return base.CheckSizeBinAll(len);
            }
            return Ac.ERR_SUCCESS;
        }

        /// <summary>
        /// Returns how many leading bytes of data fit in maxLen without cutting a UTF-8 sequence.
        /// When data is longer it steps back while data[len] is a continuation byte (10xxxxxx): for
        /// 35 bytes whose last three form one character and maxLen 33, data[33] is a continuation,
        /// so len becomes 32 and the character is dropped. For 40 ASCII bytes it returns 33, and
        /// for an empty array 0.
        /// </summary>
        private static int FitUtf8Length(byte[] data, int maxLen)
        {
            int len = Math.Min(data.Length, maxLen);
            if (len < data.Length)
            {
                while (len > 0 && (data[len] & 0xC0) == 0x80)
                {
                    len--;
                }
            }
            return len;
        }
    };
};
