/*
 * Adds network-camera HTTP authentication bytes and a 320-byte static route block at 303588 to the
 * v21x binary format. The authentication bytes are spread through an older region of the image.
 * Load and save run the base format first, then read or write these fields. Loading checks the
 * route block's sum at 303908. Saving refreshes that sum and the sum over bytes 0..301911, because
 * the authentication bytes lie in that range. The CSV loader renders the same bytes as text rows
 * for this version or newer, and the overrides identify the format as 0xFFF2 and 303912 bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Lorvolin.Bus.AdminConsole.AcDocument;

namespace Lorvolin.Bus.AdminConsole.AcFileIO {
    public class DataFileNx40v22x : DataFileNx40v21x {
        #region ### Constructor ###
        public DataFileNx40v22x() {
        }
        #endregion

        #region ### Method ###

        /// <summary>
        /// Copies 192 camera authentication bytes and 20 static routes into propRec once the route
        /// block sum matches.
        /// </summary>
        unsafe protected override int LoadBinNx(
            void* pDat,
            int nFileSize,
            RecProperties propRec
        ) {
            int nRet;

            nRet = base.LoadBinNx(pDat,	nFileSize, propRec);
            if (Error.CONFIG_STATUS_SUCCESS != nRet) {
                return nRet;
            }

            //5.117	struct upNWCamSetupInfo 構造体
            UInt16 sum = SETUP_SumValue( &(((byte*)pDat)[ 303588 ]), 320 );
            // 303588 + 320 = 303908, where the stored sum sits. The authentication bytes read next
            // lie outside this block and are not covered by it.
            UInt16 fileSum = *((UInt16*)&(((byte*)pDat)[ 303908 ]));
            if ( sum != fileSum ) {
                AppLog.WriteOld( String.Format("CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]", 76, sum, fileSum));
                return Error.CONFIG_STATUS_SUM_ERROR;
            }

            Int32 i, j;
            Byte[] buf;
            void* ptr;
            void* propPtr;

            //NWカメラ設定 ExCamHTTP認証
            ptr = &(((byte*)pDat)[ 421 ]);
            // Entries are 376 bytes apart starting at offset 421 (1 + 376 - 1 per step), so entry
            // 191 is at 421 + 191 × 376 = 72237.
            for ( i=0; i<192; i++ ) {
                propRec.SetValue(RecProperty_e.E_REC_NWCAM_INF_bHttpAuth, i, *((Byte*)ptr));
                ptr = (void*)((ulong)ptr + (ulong)sizeof(Byte) + 376 - 1);
            }

            //スタティックルーティング設定
            ptr = &(((byte*)pDat)[ 303592 ]);
            // Twenty 16-byte routes start at 303588, with ptr 4 bytes in. The on/off flag is byte
            // 0 (ptr - 4), the IP is bytes 4..7, the mask bytes 8..11 and the gateway bytes
            // 12..15; bytes 1..3 are not read. 20 × 16 = 320 bytes, which fills the summed block.
            for ( i=0; i<20; i++ ) {
                propRec.SetValue(RecProperty_e.E_REC_STATIC_ROOT_INF_bRootOnOff, i, *(((Byte*)ptr) - 4));

                // Each address is copied into a new 4-byte array in stored byte order.
                buf = new byte[4];
                propPtr = ptr;
                for ( j=0; j<4; j++ ) {
                    buf[ j ] = *((byte*)propPtr);
                    propPtr = (void*)((ulong)propPtr + (ulong)sizeof(Byte));
                }
                propRec.SetValue(RecProperty_e.E_REC_STATIC_ROOT_INF_bIpAdr, i, buf);

                buf = new byte[4];
                propPtr = (void*)((ulong)ptr + 4);
                for ( j=0; j<4; j++ ) {
                    buf[ j ] = *((byte*)propPtr);
                    propPtr = (void*)((ulong)propPtr + (ulong)sizeof(Byte));
                }
                propRec.SetValue(RecProperty_e.E_REC_STATIC_ROOT_INF_bNetMask, i, buf);

                buf = new byte[4];
                propPtr = (void*)((ulong)ptr + 8);
                for ( j=0; j<4; j++ ) {
                    buf[ j ] = *((byte*)propPtr);
                    propPtr = (void*)((ulong)propPtr + (ulong)sizeof(Byte));
                }
                propRec.SetValue(RecProperty_e.E_REC_STATIC_ROOT_INF_bGateWay, i, buf);

                ptr = (void*)((ulong)ptr + 16);
            }

            return Error.CONFIG_STATUS_SUCCESS;
        }
        /// <summary>
        /// Writes the authentication bytes and routes, then refreshes the route block sum and the
        /// sum over bytes 0..301911.
        /// </summary>
        unsafe protected override int SaveBinNx(
            void* pDat,
            int nFileSize,
            RecProperties propRec
        ) {
            int nRet;

            Int32 temp=default(Int32);
            byte[] buf=null;
            void* ptr;
            Int32 i, j;

            System.Text.Encoding enc;

            nRet = base.SaveBinNx(pDat,	nFileSize, propRec);
            if (Error.CONFIG_STATUS_SUCCESS != nRet)
            {
                return nRet;
            }

            enc = System.Text.Encoding.GetEncoding("utf-8");

            //3.	ヘッダ情報
            *((int*)&(((byte*)pDat)[ 0 ])) = unchecked((int)0xE77EE77E);		//ファイル識別文字列

            //8.1	struct upNWCamSetupInfo	構造体
            ptr = &(((byte*)pDat)[ 421 ]);
            // Uses the same 376-byte stride from offset 421 as on load. Each value keeps only its
            // low byte.
            for ( i=0; i<192; i++ ) {
                propRec.GetValue(RecProperty_e.E_REC_NWCAM_INF_bHttpAuth, i, ref temp);
                *((Byte*)ptr) = (Byte)temp;
                ptr = (void*)((ulong)ptr + (ulong)sizeof(Byte) + 376 - 1);
            }

            //3.1.5.1	struct upStaticRootInfo2
            ptr = &(((byte*)pDat)[ 303592 ]);
            // Mirrors the load layout: flag at ptr - 4, then IP, mask and gateway as 4 bytes each
            // at ptr, ptr + 4 and ptr + 8.
            for ( i=0; i<20; i++ ) {
                propRec.GetValue(RecProperty_e.E_REC_STATIC_ROOT_INF_bRootOnOff, i, ref temp);
                *(((Byte*)ptr) - 4) = (Byte)temp;
                buf = new byte[4];
                // buf is passed by ref, so GetValue may hand back a different array. The copy
                // reads only its first four bytes.
                propRec.GetValue(RecProperty_e.E_REC_STATIC_ROOT_INF_bIpAdr, i, ref buf);

                void* propPtr;

                propPtr = ptr;
                for ( j=0; j<4; j++ ) {
                    *((byte*)propPtr) = buf[ j ];
                    propPtr = (void*)((ulong)propPtr + (ulong)sizeof(Byte));
                }
                buf = null;

                buf = new byte[4];
                propRec.GetValue(RecProperty_e.E_REC_STATIC_ROOT_INF_bNetMask, i, ref buf);

                propPtr = (void*)((ulong)ptr + 4);
                for ( j=0; j<4; j++ ) {
                    *((byte*)propPtr) = buf[ j ];
                    propPtr = (void*)((ulong)propPtr + (ulong)sizeof(Byte));
                }
                buf = null;

                buf = new byte[4];
                propRec.GetValue(RecProperty_e.E_REC_STATIC_ROOT_INF_bGateWay, i, ref buf);

                propPtr = (void*)((ulong)ptr + 8);

                for ( j=0; j<4; j++ ) {
                    *((byte*)propPtr) = buf[ j ];
                    propPtr = (void*)((ulong)propPtr + (ulong)sizeof(Byte));
                }
                buf = null;

                ptr = (void*)((ulong)ptr + 16);
            }
            *((UInt16*)&(((byte*)pDat)[ 303908 ])) = SETUP_SumValue(&(((byte*)pDat)[ 303588 ]), 320);
            *((UInt16*)&(((byte*)pDat)[ 301912 ])) = SETUP_SumValue(&(((byte*)pDat)[ 0 ]), 301912);

            // The whole-image sum is recomputed after the block sum because the authentication
            // bytes from offset 421 lie inside bytes 0..301911. The v21x level has no such step.
            return Error.CONFIG_STATUS_SUCCESS;
        }
        /// <summary>
        /// Appends CSV rows for the authentication bytes and routes after the base rows.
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

            // 0xFFFF - 13 = 0xFFF2. Only images of this format or a newer one (a smaller number)
            // hold these fields, and older ones return success with no rows added here.
            if ( *((UInt16*)((byte*)pDat + 4)) <= (UInt16)(0xffff - 13) ) {
                RecPropertiesNx4V22x property = new RecPropertiesNx4V22x();
                property.InitFuncs(true);
                str = null;
                UInt16 sum;
                UInt16 fileSum;

                //5.117	struct upNWCamSetupInfo 構造体
                sum = SETUP_SumValue(&(((byte*)pDat)[ 303588 ]), 320);
                fileSum = *((UInt16*)&(((byte*)pDat)[ 303908 ]));
                if ( sum != fileSum ) {
                    AppLog.WriteOld( String.Format("CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]", 449, sum, fileSum));
                    return Error.CONFIG_STATUS_SUM_ERROR;
                }

                //c078	消灯中認証モード[0]
                for ( int i=0; i<192; i++ ) {
                    // Entry i is read at 421 + 376 × i, the same stride as LoadBinNx, and shown
                    // through the property table's text. A nonzero GetString result gives an empty
                    // string.
                    if ( property.GetString( (RecProperty_e.E_REC_NWCAM_INF_bHttpAuth),
                                                    (int)(*((byte*)pDat + 421 + 376 * i)), ref str) != 0 ) {
                        str = String.Empty;
                    }
                    rec = new RecStructData("sNW_Cam.sNWCamSet[" + i + "].bHttpAuth" , str,
                            (int)RecKind_e.E_REC_KIND_NW_CAMERA,  (int)RecPanel_e.E_REC_PANEL_NW_CAMERA,
                            (int)RecDetail_e.E_REC_DETAIL_NW_CAMERA_HTTP_AUTH, -1, i, -1, 1);
                    recProp.Add(rec);
                    disposable = (object)rec as IDisposable;
                    if (disposable != null) {
                        disposable.Dispose();
                    }
                }

                //c308	同ネットワークアドレスID
                for ( int i=0; i<20; i++ ) {
                    // The flag is byte 0 of route i, at 303588 + 16 × i.
                    if ( property.GetString( (RecProperty_e.E_REC_STATIC_ROOT_INF_bRootOnOff),
                                            (int)(*((byte*)pDat + 303588 + 16 * i)), ref str) != 0 ) {
                        str = String.Empty;
                    }
                    rec = new RecStructData("sStaticRoot.sRoot[" + i + "].bRootOnOff",  str,
                            (int)RecKind_e.E_REC_KIND_MASTER,  (int)RecPanel_e.E_REC_PANEL_SUBNET,
                            -1, -1, -1);
                    recProp.Add(rec);
                    disposable = (object)rec as IDisposable;
                    if (disposable != null) {
                        disposable.Dispose();
                    }

                    str = String.Empty;
                    for ( int j=0; j<4; j++ ) {
                        str += (*((byte*)pDat + (303588 + 4) + 16 * i + j)).ToString();
                        if (j < 3)
                            str += ".";
                    }
                    rec = new RecStructData("sStaticRoot.sRoot[" + i + "].bIpAdr",  str,
                            (int)RecKind_e.E_REC_KIND_MASTER,  (int)RecPanel_e.E_REC_PANEL_SUBNET,
                            (int)RecDetail_e.E_REC_DETAIL_SUBNET_ROOT_IPADR, -1, -1);
                    recProp.Add(rec);
                    disposable = (object)rec as IDisposable;
                    if (disposable != null) {
                        disposable.Dispose();
                    }

                    str = String.Empty;
                    for ( int j=0; j<4; j++ ) {
                        str += (*((byte*)pDat + (303588 + 4) + 16 * i + 4 + j)).ToString();
                        if (j < 3)
                            str += ".";
                    }
                    rec = new RecStructData("sStaticRoot.sRoot[" + i + "].bNetMask",  str,
                            (int)RecKind_e.E_REC_KIND_MASTER,  (int)RecPanel_e.E_REC_PANEL_SUBNET,
                            (int)RecDetail_e.E_REC_DETAIL_SUBNET_ROOT_NETMASK, -1, -1);
                    recProp.Add(rec);
                    disposable = (object)rec as IDisposable;
                    if (disposable != null) {
                        disposable.Dispose();
                    }

                    str = String.Empty;
                    for ( int j=0; j<4; j++ ) {
                        str += (*((byte*)pDat + (303588 + 4) + 16 * i + 8 + j)).ToString();
                        if (j < 3)
                            str += ".";
                    }
                    rec = new RecStructData("sStaticRoot.sRoot[" + i + "].bGateWay",  str,
                            (int)RecKind_e.E_REC_KIND_MASTER,  (int)RecPanel_e.E_REC_PANEL_SUBNET,
                            (int)RecDetail_e.E_REC_DETAIL_SUBNET_ROOT_GATEWAY, -1, -1);
                    recProp.Add(rec);
                    disposable = (object)rec as IDisposable;
                    if (disposable != null) {
                        disposable.Dispose();
                    }
                }
            }

            return Error.CONFIG_STATUS_SUCCESS;
        }
        /// <summary>
        /// Checks the version word at offset 4 with CheckVerBin, then the length with CheckSizeBin,
        /// and returns the first failure.
        /// </summary>
        unsafe protected override int ValidSetupFileBin(
            byte* pFileBuf,
            int dwFileLen
        ) {
            int ret;

            ret = this.CheckVerBin( *((UInt16*)((ulong)pFileBuf + 4)) );
            if ( Error.CONFIG_STATUS_SUCCESS != ret ) {
                AppLog.WriteOld( String.Format("File Version Error!::{0:D} 0x{1:X2}",258, *((UInt16*)((ulong)pFileBuf + 4))));
                return ret;
            }

            ret = this.CheckSizeBin( dwFileLen );
            if ( Error.CONFIG_STATUS_SUCCESS != ret ) {
                AppLog.WriteOld( "Size Error!:" + 266);
                return ret;
            }

            return Error.CONFIG_STATUS_SUCCESS;
        }

        /// <summary>
        /// 0xFFFF - 13 = 0xFFF2, one below v21x.
        /// </summary>
        protected override UInt16 GetSoftwareVersion() {
            return (UInt16)(0xffff - 13);
        }

        /// <summary>
        /// 303912 is the route block sum offset 303908 plus its 4-byte slot.
        /// </summary>
        protected override int GetFileSizeNx4() {
            return (303908 + 4);
        }

        /// <summary>
        /// For 0xFFF2, the byte at offset 6 gets 0xF2 + 0xFF = 242 + 255 = 497.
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
        /// The byte at offset 8 must be 16. Version and size are checked only when the stored
        /// version number is not below 0xFFF2.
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
                    AppLog.WriteOld( String.Format("File Version Error!::{0:D} 0x{1:X2}",339, *((UInt16*)((ulong)pFileBuf + 4))));
                    return ret;
                }

                ret = this.CheckSizeBinAll(dwFileLen);
                if (Error.CONFIG_STATUS_SUCCESS != ret)	{
                    AppLog.WriteOld( "Size Error!:" + 347);
                    return ret;
                }
            }

            return Error.CONFIG_STATUS_SUCCESS;
        }
        /// <summary>
        /// Accepts 0xFFF2 here. Any other value is passed to the base class's check.
        /// </summary>
        protected override int CheckVerBinAll(UInt16 fileVersion) {
            if (GetSoftwareVersion() != fileVersion) {
                return base.CheckVerBinAll(fileVersion);
            }
            return Error.CONFIG_STATUS_SUCCESS;
        }

        /// <summary>
        /// Accepts 303912 bytes here. Any other length is passed to the base class's check.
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
