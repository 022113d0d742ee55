/*
 * Adds a 40-byte HDD view block at 303544, holding a mode byte and a password text, to the v20x
 * binary format. Load and save call the base format first, then handle this block and its sum at
 * 303584. The CSV loader turns the same bytes into RecStructData rows only when the version word
 * marks this format or a newer one. Version and size overrides identify the format as 0xFFF3 and
 * 303588 bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Lorvolin.Bus.AdminConsole.AcDocument;

namespace Lorvolin.Bus.AdminConsole.AcFileIO {
    public class DataFileNx40v21x : DataFileNx40v20x {
        #region ### Constructor ###
        public DataFileNx40v21x() {
        }
        #endregion

        #region ### Method ###

        /// <summary>
        /// Returns CONFIG_STATUS_SUM_ERROR before setting either value when the 40-byte block at
        /// 303544 does not match the sum stored at 303584 (303544 + 40).
        /// </summary>
        unsafe protected override int LoadBinNx(
            void* pDat,
            int nFileSize,
            RecProperties propRec
        ) {
            int nRet;
            UInt16 sum;
            UInt16 fileSum;

            nRet = base.LoadBinNx(pDat,	nFileSize, propRec);
            if (Error.CONFIG_STATUS_SUCCESS != nRet) {
                return nRet;
            }

            //5.115 HDD_VIEW_INF構造体
            sum = SETUP_SumValue(&(((byte*)pDat)[ 303544 ]), 40);
            fileSum = *((UInt16*)&(((byte*)pDat)[ 303584 ]));
            if ( sum != fileSum ) {
                AppLog.WriteOld( String.Format("CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]", 76, sum, fileSum));
                return Error.CONFIG_STATUS_SUM_ERROR;
            }

            String str;
            // Mode is the first byte of the block. The password is UTF-8 text taken from the 33
            // bytes starting at 303548, leaving bytes 303545..303547 unread.
            propRec.SetValue( RecProperty_e.E_REC_HDD_VIEW_INF_bMode, (int)(*((Byte*)&(((byte*)pDat)[303544]))) );
            str = GetStringUtf8( (byte*)&(((byte*)pDat)[ 303548 ]), 33 );
            propRec.SetValue( RecProperty_e.E_REC_HDD_VIEW_INF_bPassword, str );

            return Error.CONFIG_STATUS_SUCCESS;
        }
        /// <summary>
        /// Writes mode and password into the HDD view block and refreshes only that block's sum.
        /// </summary>
        unsafe protected override int SaveBinNx(
            void* pDat,
            int nFileSize,
            RecProperties propRec
        ) {
            int nRet;
            System.Text.Encoding enc;
            byte[] getByteBuf;
            int getByteBufLength;
			string str = null;

            int temp=default(int);
            int j;

            nRet = base.SaveBinNx(pDat,	nFileSize, propRec);
            if (Error.CONFIG_STATUS_SUCCESS != nRet)
            {
                return nRet;
            }

            enc = System.Text.Encoding.GetEncoding("utf-8");

            //3.	ヘッダ情報
            *((int*)&(((byte*)pDat)[ 0 ])) = unchecked((int)0xE77EE77E);		//ファイル識別文字列

            //5.115 HDD_VIEW_INF構造体
            propRec.GetValue( RecProperty_e.E_REC_HDD_VIEW_INF_bMode, ref temp );
            ((byte*)pDat)[303544] = (byte)temp;
            propRec.GetValue( RecProperty_e.E_REC_HDD_VIEW_INF_bPassword, ref str );
            getByteBuf = enc.GetBytes(str);
            // The password is capped at 33 encoded bytes, so a 40-byte string keeps its first 33.
            getByteBufLength = Math.Min(getByteBuf.Length, 33);
            if (0 < getByteBufLength) {
                for (j=0; j<getByteBufLength; j++ ) {
                    ((byte*)pDat)[303548 + j] = getByteBuf[j];
                }
            }
            *((UInt16*)&(((byte*)pDat)[ 303584 ])) = SETUP_SumValue(&(((byte*)pDat)[ 303544 ]), 40);

            // The sum at 301912 is not recomputed here. Offset 0 receives the same identifier that
            // the v20x SaveBinNx wrote before computing that sum, and the HDD block lies past the
            // summed range.
            return Error.CONFIG_STATUS_SUCCESS;
        }
        /// <summary>
        /// Appends display rows for the HDD view block to recProp after the base rows.
        /// </summary>
        unsafe protected override int LoadBinCsvNx(
            void* pDat,
            int nFileSize,
            ref List<RecStructData> recProp,
            string model
        ) {
            String str = null;
            int ret;
            RecStructData rec;
            IDisposable disposable;

            ret = base.LoadBinCsvNx(pDat, nFileSize, ref recProp, model);
            if (Error.CONFIG_STATUS_SUCCESS != ret) {
                return ret;
            }

            // Version numbers count down (v20x is 0xFFF4, this format 0xFFF3), so only images of
            // this format or newer contain the block. Older ones return success with no rows added
            // here.
            if ( *((UInt16*)((byte*)pDat + 4)) <= (UInt16)(0xffff - 12) ) {
                UInt16 sum;
                UInt16 fileSum;

                //5.115 HDD_VIEW_INF構造体
                sum = SETUP_SumValue(&(((byte*)pDat)[ 303544 ]), 40);
                fileSum = *((UInt16*)&(((byte*)pDat)[ 303584 ]));
                if ( sum != fileSum ) {
                    AppLog.WriteOld( String.Format("CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]", 358, sum, fileSum));
                    return Error.CONFIG_STATUS_SUM_ERROR;
                }

                //モデル、モードが一致する場合はグレーアウト
                RecPropertiesNx4V21x property = new RecPropertiesNx4V21x();
                // The property table turns the raw mode byte into its display text. A nonzero
                // GetString result gives the row an empty string instead.
                property.InitFuncs(true);

                str = null;
                if ( property.GetString( (RecProperty_e.E_REC_HDD_VIEW_INF_bMode),
                                                (int)(*((Byte*)&(((byte*)pDat)[303544]))), ref str) != 0 ) {
                    str = String.Empty;
                }
                //Modeチェック
                rec = new RecStructData("sHddViewer.bMode", str,
                        (int)RecKind_e.E_REC_KIND_SETUP, 
                        (int)RecPanel_e.E_REC_PANEL_HDD_VIEW,
                        (int)RecDetail_e.E_REC_DETAIL_HDD_VIEW_INF_MODE, -1, -1);
                recProp.Add(rec);
                disposable = (object)rec as IDisposable;
                if (disposable != null) {
                    disposable.Dispose();
                }

                // The password row shows the decoded text itself.
                str = GetStringUtf8((byte*)&(((byte*)pDat)[ 303548 ]), 33);
                //Passwordチェック
                rec = new RecStructData("sHddViewer.bPassword", str,
                        (int)RecKind_e.E_REC_KIND_SETUP, 
                        (int)RecPanel_e.E_REC_PANEL_HDD_VIEW,
                        (int)RecDetail_e.E_REC_DETAIL_HDD_VIEW_INF_PASS, -1, -1);
                recProp.Add(rec);
                disposable = (object)rec as IDisposable;
                if (disposable != null) {
                    disposable.Dispose();
                }
            }
            return Error.CONFIG_STATUS_SUCCESS;
        }
        /// <summary>
        /// Performs the same version-then-size validation as the v20x override, with its own log
        /// tags.
        /// </summary>
        unsafe protected override int ValidSetupFileBin(
            byte* pFileBuf,
            int dwFileLen
        ) {
            int ret;

            ret = this.CheckVerBin( *((UInt16*)((ulong)pFileBuf + 4)) );
            if ( Error.CONFIG_STATUS_SUCCESS != ret ) {
                AppLog.WriteOld( String.Format("File Version Error!::{0:D} 0x{1:X2}",172, *((UInt16*)((ulong)pFileBuf + 4))));
                return ret;
            }

            ret = this.CheckSizeBin( dwFileLen );
            if ( Error.CONFIG_STATUS_SUCCESS != ret ) {
                AppLog.WriteOld( "Size Error!:" + 180);
                return ret;
            }

            return Error.CONFIG_STATUS_SUCCESS;
        }

        /// <summary>
        /// 0xFFFF - 12 = 0xFFF3, one below v20x.
        /// </summary>
        protected override UInt16 GetSoftwareVersion() {
            return (UInt16)(0xffff - 12);
        }

        /// <summary>
        /// 303588 is the HDD block sum offset 303584 plus its 4-byte slot.
        /// </summary>
        protected override int GetFileSizeNx4() {
            return (303584 + 4);
        }

        /// <summary>
        /// For 0xFFF3, the byte sum written at offset 6 is 0xF3 + 0xFF = 243 + 255 = 498.
        /// </summary>
        unsafe protected override int SetupVerBin(
            void*	pDat
        ) {
            UInt16	wVer;

            wVer = GetSoftwareVersion();
            *((UInt16*)((ulong)pDat + 4)) = wVer;
            *((Int16*)((ulong)pDat + 6)) = (Int16)((wVer & 0x00ff) + (wVer >> 8));

            return Error.CONFIG_STATUS_SUCCESS;
        }

        /// <summary>
        /// Follows the same rule as v20x: the byte at offset 8 must be 16, and a version number
        /// below this class's skips the version and size checks.
        /// </summary>
        unsafe protected override int ValidSetupFileBinCsv(byte* pFileBuf, int dwFileLen) {
            int		ret;
            UInt16	ver;

            if (16 != *((byte*)((ulong)pFileBuf + 8))) {
                return Error.CONFIG_STATUS_NX4_VIEWER_NOT_CSV_FILE ;
            }
            ver = *((UInt16*)((ulong)pFileBuf + 4));
            if (GetSoftwareVersion() <= ver) {
                ret = CheckVerBinAll(ver);
                if (Error.CONFIG_STATUS_SUCCESS != ret) {
                    AppLog.WriteOld( String.Format("File Version Error!::{0:D} 0x{1:X2}",253, *((UInt16*)((ulong)pFileBuf + 4))));
                    return ret;
                }

                ret = this.CheckSizeBinAll(dwFileLen);
                if (Error.CONFIG_STATUS_SUCCESS != ret)	{
                    AppLog.WriteOld( "Size Error!:" + 261);
                    return ret;
                }
            }

            return Error.CONFIG_STATUS_SUCCESS;
        }

        /// <summary>
        /// A v20x image (0xFFF4) fails the match here and is judged by the base check.
        /// </summary>
        protected override int CheckVerBinAll(UInt16 fileVersion) {
            if (GetSoftwareVersion() != fileVersion) {
                return base.CheckVerBinAll(fileVersion);
            }
            return Error.CONFIG_STATUS_SUCCESS;
        }

        /// <summary>
        /// A 303544-byte v20x image likewise fails the match here and falls through to the base
        /// size check.
        /// </summary>
        protected override int CheckSizeBinAll(int len) {
            if (GetFileSizeNx4() != len) {
                return base.CheckSizeBinAll(len);
            }
            return Error.CONFIG_STATUS_SUCCESS;
        }
        #endregion
    }
}
