/*
 * Reads and writes the Ver.15x setup binary by layering extra fields on top of DataFileNuEHLv14x.
 * The extra fields are one byte at offset 122840 and a block at 123032 to 123059, whose own
 * checksum sits at 123060. LoadBinNx and SaveBinNx each run the base method first and stop on its
 * error, then handle the extra fields. The save path stamps the identifier word and recomputes
 * both checksums last. LoadBinCsvNx turns the same offsets into named CSV rows, and the check
 * overrides accept an exact Ver.15x match and hand anything else to the base class.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;

using Lorvolin.Bus.AdminConsole.AcDocument;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    ///  設定ファイル入出力クラスの定義(for NU Ver.15x)
    /// </summary>
    public class DataFileNuEHLv15x : DataFileNuEHLv14x
    {
        public DataFileNuEHLv15x()
            : base()
        {
        }

        #region アクセサ関数

        #endregion

        #region オーバーライド関数

        /// <summary>
        /// バイナリファイルの読み込み
        /// </summary>
        protected override unsafe int LoadBinNx(void* pDat, int nFileSize, RecProperties propRec)
        {
            // The base layout is filled first, and any error it returns is passed straight back,
            // so the Ver.15x fields are read only after the base reported SUCCESS.
            int nRet = base.LoadBinNx(pDat, nFileSize, propRec);
            if (SUCCESS != nRet) return nRet;

            unsafe
            {
                byte* pBin = (byte*)pDat;

                ushort nSum = 0;
                ushort nRead = 0;
                // The 28 bytes from 123032 through 123059 are summed, and the stored value is the
                // ushort right after them at 123060, so the checked region and its checksum are
                // adjacent.
                nSum = SETUP_SumValue(pBin + 123032, 28);   //データサイズ
                nRead = *((ushort*)(pBin + 123060));
                // On mismatch the method fails before setting any Ver.15x property, but propRec
                // already holds whatever base.LoadBinNx wrote into it.
                if (nSum != nRead)
                {
                    AppLog.WriteOld(string.Format("CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]", 75, nSum, nRead));
                    return E_SETUP_FILE_VALUE;
                }
            }

            // Each field is one byte widened to int, so the values placed in propRec range from 0
            // to 255.
            propRec.SetValue(RecPropList.sMaintenance_bSetupErrDetect, (int)*((byte*)pDat + 122840));

            // Offsets 123032 to 123035 hold four single-byte settings; bytes 123036 to 123043 are
            // covered by the checksum but not read here.
            propRec.SetValue(RecPropList.sMltAi_bWriteMode,        (int)*((byte*)pDat + 123032));
            propRec.SetValue(RecPropList.sMltAi_bPeriod_Human,     (int)*((byte*)pDat + 123033));
            propRec.SetValue(RecPropList.sMltAi_bPeriod_Vehicle,   (int)*((byte*)pDat + 123034));
            propRec.SetValue(RecPropList.sMltAi_bDel_Hour,         (int)*((byte*)pDat + 123035));
            int nCount = 0;
            unsafe
            {
                // Sixteen per-index bytes follow at 123044 and end at 123059, the last byte inside
                // the checksummed block.
                byte* pSetup = (byte*)pDat + 123044;
                // The do-while runs exactly 16 times, for indices 0 to 15, matching the 16 bytes
                // SaveBinNx writes at the same offset.
                do
                {
                    propRec.SetValue(RecPropList.sMltAi_bCam, nCount, (int)*(pSetup + nCount));
                    nCount++;
                }
                while (nCount < 16);
            }

            return SUCCESS;
        }

        /// <summary>
        /// データをバイナリへ変換
        /// </summary>
        protected override unsafe int SaveBinNx(void* pDat, int nFileSize, RecProperties propRec)
        {
            // The base layout is written first so the fields below land in their slots afterward;
            // a base error aborts the save before this method changes anything.
            int nRet = base.SaveBinNx(pDat, nFileSize, propRec);
            if (SUCCESS != nRet) return nRet;

            int nTemp = 0;
            int nCount = 0;

            // Both checksums are computed at the end of this block, after every byte write. The
            // first covers bytes 0 to 122895, including the identifier and offset 122840, and the
            // second covers 123032 to 123059, so writing any field after them would leave a stale
            // sum.
            unsafe
            {
                // The first four bytes are set to a fixed identifier word, replacing any value the
                // base placed at offset 0.
                int* pBin = (int*)pDat;
                *(pBin) = unchecked((int)0xE77EE77E);      // nexEdgeHL ID

                // Each value is cast to sbyte, keeping only its low 8 bits: 200 is stored as byte
                // 0xC8 and reads back as 200 through LoadBinNx's byte cast, while 300 is stored as
                // 0x2C and reads back as 44.
                propRec.GetValue(RecPropList.sMaintenance_bSetupErrDetect, ref nTemp);
                *((sbyte*)pDat + 122840) = (sbyte)nTemp;

                propRec.GetValue(RecPropList.sMltAi_bWriteMode, ref nTemp);
                *((sbyte*)pDat + 123032) = (sbyte)nTemp;
                propRec.GetValue(RecPropList.sMltAi_bPeriod_Human, ref nTemp);
                *((sbyte*)pDat + 123033) = (sbyte)nTemp;
                propRec.GetValue(RecPropList.sMltAi_bPeriod_Vehicle, ref nTemp);
                *((sbyte*)pDat + 123034) = (sbyte)nTemp;
                propRec.GetValue(RecPropList.sMltAi_bDel_Hour, ref nTemp);
                *((sbyte*)pDat + 123035) = (sbyte)nTemp;

                nCount = 0;
                // This is the same 16-byte run at 123044 that LoadBinNx reads, filled index by
                // index from sMltAi_bCam.
                sbyte* pSetup = (sbyte*)pDat + 123044;
                do
                {
                    propRec.GetValue(RecPropList.sMltAi_bCam, nCount, ref nTemp);
                    *(pSetup + nCount) = (sbyte)nTemp;
                    nCount++;
                }
                while (nCount < 16);

                *(ushort*)((byte*)pDat + 122896) = SETUP_SumValue((byte*)pDat, (uint)122896);
                *(ushort*)((byte*)pDat + 123060) = SETUP_SumValue((byte*)pDat + 123032, 28);   //データサイズ
            }

            return SUCCESS;
        }

        #region csv関連

        /// <summary>
        /// Appends 21 CSV rows for the Ver.15x fields after the rows the base adds: five single
        /// settings, then sMltAi.bCam[0] through [15]. Each raw byte is translated to display text
        /// through a model-specific RecProperties.
        /// </summary>
        protected override unsafe int LoadBinCsvNx(void* pDat, int nFileSize, ref List<RecStructData> recProp, string model)
        {
            // Base rows are appended first; if the base returns an error, this method adds
            // nothing.
            int nRet = base.LoadBinCsvNx(pDat, nFileSize, ref recProp, model);
            if (SUCCESS != nRet) return nRet;

            unsafe
            {
                // A ushort pointer plus 2 is byte offset 4, the version field. Only files whose
                // version is at most SETUP_V15_MENTE_VER and whose length reaches 123064 bytes get
                // the extra rows; others skip them and still return SUCCESS.
                if (SETUP_V15_MENTE_VER >= (*((ushort*)pDat + 2)) && nFileSize >= GetFileSizeNx4())
                {
                    RecProperties record;                   //設定値アイテムの管理クラス
                    // Model names are compared exactly and case-sensitively; any other string,
                    // null included, falls back to RecPropertiesCommonNu005.
                    if ("NU301" == model)
                    {
                        record = new RecPropertiesNu301V15x();
                    }
                    else if ("NU300" == model)
                    {
                        record = new RecPropertiesNu300V15x();
                    }
                    else if ("NU201" == model)
                    {
                        record = new RecPropertiesNu201V15x();
                    }
                    else if ("NU101" == model)
                    {
                        record = new RecPropertiesNu101V15x();
                    }
                    else
                    {
                        record = new RecPropertiesCommonNu005();
                    }
                    // InitFuncs(true) runs before the first GetString lookup below.
                    record.InitFuncs(true);

                    string strName = null;
                    byte* pBin = (byte*)pDat;
                    ushort nSum = 0;
                    ushort nRead = 0;
                    // This is the same checksum test as in LoadBinNx; a mismatch returns
                    // E_SETUP_FILE_VALUE after the base rows are already in recProp.
                    nSum = SETUP_SumValue(pBin + 123032, 28);   //データサイズ
                    nRead = *(ushort*)(pBin + 123060);
                    if (nSum != nRead)
                    {
                        AppLog.WriteOld(string.Format("CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]", 269, nSum, nRead));
                        return E_SETUP_FILE_VALUE;
                    }

                    // A nonzero GetString result resets strName to empty, so a failed lookup
                    // yields a row with blank text instead of the previous row's text.
                    if (0 != record.GetString(RecPropList.sMaintenance_bSetupErrDetect, (int)*(pBin + 122840), ref strName))
                    {
                        strName = string.Empty;
                    }
                    using (RecStructData recData = new RecStructData("sMaintenance.bSetupErrDetect", strName, 
                                                                    6010017, 6080026, 6080277, -1, -1, -1))
                    {
                        recProp.Add(recData);
                    }

                    if (0 != record.GetString(RecPropList.sMltAi_bWriteMode, (int)*(pBin + 123032), ref strName))
                    {
                        strName = string.Empty;
                    }
                    using (RecStructData recData = new RecStructData("sMltAi.bWriteMode", strName, 
                                                                    6040437, 6040438, -1, -1, -1, -1))
                    {
                        recProp.Add(recData);
                    }
                    if (0 != record.GetString(RecPropList.sMltAi_bPeriod_Human, (int)*(pBin + 123033), ref strName))
                    {
                        strName = string.Empty;
                    }
                    using (RecStructData recData = new RecStructData("sMltAi.bPeriod_Human", strName, 
                                                                    6040437, 6040439, 6040440, 6040441, -1, -1))
                    {
                        recProp.Add(recData);
                    }
                    if (0 != record.GetString(RecPropList.sMltAi_bPeriod_Vehicle, (int)*(pBin + 123034), ref strName))
                    {
                        strName = string.Empty;
                    }
                    using (RecStructData recData = new RecStructData("sMltAi.bPeriod_Vehicle", strName, 
                                                                    6040437, 6040439, 6040440, 6040442, -1, -1))
                    {
                        recProp.Add(recData);
                    }
                    if (0 != record.GetString(RecPropList.sMltAi_bDel_Hour, (int)*(pBin + 123035), ref strName))
                    {
                        strName = string.Empty;
                    }
                    using (RecStructData recData = new RecStructData("sMltAi.bDel_Hour", strName, 
                                                                    6040437, 6040439, 6040443, -1, -1, -1))
                    {
                        recProp.Add(recData);
                    }
                    // Camera rows are named by appending the index; for example, index 3 gives
                    // "sMltAi.bCam[3]".
                    int nCount = 0;
                    byte* pAi = pBin + 123044;
                    do
                    {
                        if(0 != record.GetString(RecPropList.sMltAi_bCam, (int)*(pAi + nCount), ref strName))
                        {
                            strName = string.Empty;
                        }
                        using (RecStructData recData = new RecStructData("sMltAi.bCam[" + nCount + "]", strName, 
                                                                        6040437, 6040445, -1, -1, -1, -1))
                        {
                            recProp.Add(recData);
                        }
                        nCount++;
                    } while (nCount < 16);
                }
            }

            return SUCCESS;
        }
        #endregion

        #region ファイルサイズ、バージョンフィールド(0x0004)のチェック

        /// <summary>
        /// ファイルサイズ、バージョンフィールド(0x0004)のチェック
        /// </summary>
        protected override unsafe int ValidSetupFileBin(byte* pFileBuf, int dwFileLen)
        {
            // The version is read from offset 4 directly, without byte-order conversion, and is
            // checked before the length; the code of the first failing check is returned.
            int nErr = CheckVerBin(*(ushort*)(pFileBuf + 4));
            if (SUCCESS != nErr)
            {
                AppLog.WriteOld(string.Format("File Version Error!::{0:D} 0x{1:X2}", 354, *(ushort*)(pFileBuf + 4)));
                return nErr;
            }

            nErr = CheckSizeBin(dwFileLen);
            if (SUCCESS != nErr)
            {
                AppLog.WriteOld(string.Concat("Size Error!:", 362));
                return nErr;
            }

            return SUCCESS;
        }

        #endregion

        #region バイナリー処理関連

        /// <summary>
        /// ソフトウェアのバージョン（4バイト）を取得する
        /// </summary>
        protected override ushort GetSoftwareVersion()
        {
            // This value is stamped into saved files by SetupVerBin and serves as the threshold in
            // ValidSetupFileBinCsv.
            return SETUP_V15_MENTE_VER;
        }

        /// <summary>
        /// binファイルサイズ[NU]
        /// </summary>
        protected override int GetFileSizeNx4()
        {
            // This is the total Ver.15x length; the last field read or written, the ushort
            // checksum at 123060, ends at byte 123061, inside this size.
            return 123064;
        }

        /// <summary>
        /// バイナリファイルのバージョンをセットアップファイルに埋め込む
        /// </summary>
        protected override unsafe int SetupVerBin(void* pDat)
        {
            // Offset 4 gets the version and offset 6 gets the sum of its low and high bytes,
            // masked to 16 bits; for example, a version of 0x01F4 gives 0xF4 + 0x01 = 0x00F5.
            ushort nVer = GetSoftwareVersion();
            *((ushort*)((byte*)pDat + 4)) = nVer;
            *((ushort*)((byte*)pDat + 6)) = (ushort)((((nVer & 0xff) + (nVer >> 8))) & 0xffff);

            return SUCCESS;
        }

        /// <summary>
        /// ファイルのサイズを対象物のVersionで判定してチェック
        /// </summary>
        protected override unsafe int ValidSetupFileBinCsv(byte* pFileBuf, int dwFileLen)
        {
            // The byte at offset 8 must be 22, 23, 24 or 25; any other value returns
            // E_SETUP_FILE_TYPE without looking at the version or length.
            int nVer = *(pFileBuf + 8);
            switch(nVer)
            {
            case 22:
            case 23:
            case 24:
            case 25:
                ushort nFileVer = *((ushort*)(pFileBuf + 4));
                // Only files at or above this class's own version get the full version and length
                // checks; an older file returns SUCCESS here without them.
                if (GetSoftwareVersion() <= nFileVer)
                {
                    int nRet = CheckVerBinAll(nFileVer);
                    if (SUCCESS != nRet)
                    {
                        AppLog.WriteOld(string.Format("File Version Error!::{0:D} 0x{1:X2}", 436, *(ushort*)(pFileBuf + 4)));
                        return nRet;
                    }

                    nRet = CheckSizeBinAll(dwFileLen);
                    if (SUCCESS != nRet)
                    {
                        AppLog.WriteOld(string.Concat("Size Error!:", 444));
                        return nRet;
                    }
                }
                return SUCCESS;
            }

            return E_SETUP_FILE_TYPE;
        }

        /// <summary>
        /// 送られてきたファイルのバージョンの整合性を検証する
        /// </summary>
        protected override int CheckVerBinAll(ushort fileVersion)
        {
            // An exact Ver.15x version passes here; any other value is judged by the base class
            // chain.
            if (SETUP_V15_MENTE_VER != fileVersion)
            {
                return base.CheckVerBinAll(fileVersion);
            }

            return SUCCESS;
        }
        /// <summary>
        /// 受け取ったファイルのサイズの整合性を検証する[全体向け]
        /// </summary>
        protected override int CheckSizeBinAll(int len)
        {
            // A length of 123064 bytes passes directly; other lengths are left to the base class.
            if (len != 123064)
            {
                return base.CheckSizeBinAll(len);
            }

            return SUCCESS;
        }

        #endregion

        #endregion
    }
}
