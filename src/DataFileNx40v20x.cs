/*
 * Extends the previous binary settings format with tally and address-book blocks placed from
 * offset 301916 onward. It loads these blocks into a RecProperties store and writes them back.
 * LoadBinNx and SaveBinNx each run the base class first and return its error unchanged, then
 * handle only the bytes added at this level. Loading verifies two block checksums before copying
 * any field. Saving writes every field first and refreshes the sums last. The version, size and
 * validation overrides identify the format by a version word at offset 4 and a fixed total length.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Lorvolin.Bus.AdminConsole.AcDocument;

namespace Lorvolin.Bus.AdminConsole.AcFileIO {
    public class DataFileNx40v20x : DataFileNx40v11x {
        #region ### Constructor ###
        public DataFileNx40v20x() {
        }
        #endregion

        #region ### Method ###

        /// <summary>
        /// Copies the fields added by this format from the raw image at pDat into propRec. If
        /// either block checksum fails, it returns CONFIG_STATUS_SUM_ERROR before setting any value
        /// at this level.
        /// </summary>
        unsafe protected override int LoadBinNx(
            void* pDat,
            int nFileSize,
            RecProperties propRec
        ) {
            int nRet;
            int i, j;
            void* infPtr;
            void* son;
            byte[] buf;
            void* ptr;
            string str;
            UInt16 sum;
            UInt16 fileSum;

            // Base formats load first. On any failure their status is returned at once and the
            // blocks below are never read.
            nRet = base.LoadBinNx(pDat,	nFileSize, propRec);
            if (Error.CONFIG_STATUS_SUCCESS != nRet) {
                return nRet;
            }

            //5.109	SETUP_TALLY_USER_F構造体(タリー共通設定情報)
            sum = SETUP_SumValue(&(((byte*)pDat)[ 301916 ]), 140);
            // The 140-byte block from 301916 holds the 128 tally device IDs and the 12 bytes of
            // camera offsets, IP and port read below (128 + 12 = 140). Its stored sum sits right
            // after it, at 302056.
            fileSum = *((UInt16*)&(((byte*)pDat)[ 302056 ]));
            if ( sum != fileSum ) {
                AppLog.WriteOld( String.Format("CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]", 77, sum, fileSum));
                return Error.CONFIG_STATUS_SUM_ERROR;
            }

            //5.110	SETUP_TALLY_SERVER_F構造体(タリーサーバSETUP情報)
            sum = SETUP_SumValue(&(((byte*)pDat)[ 302060 ]), 1480);
            // The 1480-byte block from 302060 runs to 303540. It covers the video states, call
            // sign, user, server, mode and server-list data read below, and its sum is stored at
            // 303540.
            fileSum = *((UInt16*)&(((byte*)pDat)[ 303540 ]));
            if ( sum != fileSum ) {
                AppLog.WriteOld( String.Format("CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]", 88, sum, fileSum));
                return Error.CONFIG_STATUS_SUM_ERROR;
            }

            //SETUP_TALLY_USER_F
            ptr = &(((byte*)pDat)[ 301916 ]);
            // One byte per device, stored under indexes 0 to 127.
            for ( i=0; i< 128; i++ ) {
                //5.109	SETUP_TALLY_USER_F構造体(タリー共通設定情報)
                propRec.SetValue(RecProperty_e.E_REC_SETUP_TALLY_USER_F_tallyDeviceID, i, *((byte*)ptr));
                ptr = (void*)((ulong)ptr + (ulong)sizeof(byte));
            }

            //SETUP_TALLY_SERVER_F
            ptr = &(((byte*)pDat)[ 302044 ]);
            //パネル
            propRec.SetValue(RecProperty_e.E_REC_SETUP_TALLY_SERVER_F_tallyCameraNoOffsetPanel, *((UInt16*)ptr));
            ptr = (void*)((ulong)ptr + (ulong)sizeof(UInt16));
            //編集機
            propRec.SetValue(RecProperty_e.E_REC_SETUP_TALLY_SERVER_F_tallyCameraNoOffsetVEdit, *((UInt16*)ptr));
            ptr = (void*)((ulong)ptr + (ulong)sizeof(UInt16));

            // After the two UInt16 camera offsets at 302044 and 302046, the IP address and port
            // are raw Int32 values at 302048 and 302052. They are handed over as integers without
            // any conversion.
            propRec.SetValue(RecProperty_e.E_REC_SETUP_TALLY_SERVER_F_tallyVEditServerIpAdr, *((Int32*)ptr));
            ptr = (void*)((ulong)ptr + (ulong)sizeof(Int32));
            propRec.SetValue(RecProperty_e.E_REC_SETUP_TALLY_SERVER_F_tallyVEditServerPortNo, *((Int32*)ptr));
            ptr = (void*)((ulong)ptr + (ulong)sizeof(Int32));
            // 2018/12/12 TTPJ18112202対応.
            propRec.SetValue(RecProperty_e.E_REC_SETUP_TALLY_SERVER_F_executeSocState, (int)(*(((byte*)pDat) + 284500)));
            // These two bytes lie well before both summed blocks, so neither check above covers
            // them. The sum over bytes 0..301911 that SaveBinNx writes at 301912 does include
            // them.
            propRec.SetValue(RecProperty_e.E_REC_SETUP_TALLY_SERVER_F_alarmState, (int)(*(((byte*)pDat) + 285231)));
            // The three state flags are the first bytes of the 1480-byte block. Byte 302063 is
            // skipped, and the call sign starts at 302064.
            infPtr = &(((byte*)pDat)[ 302060 ]);
            propRec.SetValue(RecProperty_e.E_REC_SETUP_TALLY_SERVER_F_tallyVideoState, (int)(*((byte*)infPtr)));
            propRec.SetValue(RecProperty_e.E_REC_SETUP_TALLY_SERVER_F_tallyVideoMultiState, (int)(*((byte*)infPtr+1)));
            propRec.SetValue(RecProperty_e.E_REC_SETUP_TALLY_SERVER_F_transparentTallyState, (int)(*((byte*)infPtr+2)));

            son = &(((byte*)pDat)[ 302064 ]);
            // The call sign is kept as 128 separate byte values, one per index, not as a decoded
            // string.
            for ( i=0; i<128; i++ ) {
                propRec.SetValue( RecProperty_e.E_REC_SETUP_TALLY_SERVER_F_callSign, i, *((byte*)son + i) );
            }

            //SETUP_ADDR_USER_INF
            ptr = &(((byte*)pDat)[302196]);
            // Two 324-byte records start at 302192: a level byte, three unread bytes, a 64-byte ID
            // and a 256-byte UTF-8 name (4 + 64 + 256 = 324). ptr points 4 bytes in, at the ID,
            // which is why the level is read at ptr - 4. The second record ends at 302840.
            for (i = 0; i < 2; i++) {
                propRec.SetValue( RecProperty_e.E_REC_SETUP_ADDR_USER_INF_OWN_F_userLevel, i, *(((byte*)ptr) - 4));
                buf = new byte[64];
                for (j = 0; j < 64; j++) {
                    buf[j] = *((byte*)ptr + j);
                }
                propRec.SetValue(RecProperty_e.E_REC_SETUP_ADDR_USER_INF_OWN_F_userId, i, buf);
                str = GetStringUtf8((byte*)ptr + 64, 256);
                propRec.SetValue(RecProperty_e.E_REC_SETUP_ADDR_USER_INF_OWN_F_friendName, i, str);
                ptr = (void*)((ulong)ptr + (ulong)sizeof(byte) * 324);
            }

            //SETUP_ADDR_SERVER_INF_F
            infPtr = (void*)((ulong)pDat + 302841);
            // Two 8-byte records start at 302840, and infPtr points at byte 1 of each. Entry is
            // byte 0, update byte 1, db byte 4 and stat byte 5, leaving bytes 2, 3, 6 and 7
            // unread. The second record ends at 302856, where the mode flag follows.
            for ( i=0; i<2; i++ ) {
                propRec.SetValue( RecProperty_e.E_REC_SETUP_ADDR_SERVER_INF_F_syncEntry, i, *(((byte*)(infPtr)) - 1));
                propRec.SetValue( RecProperty_e.E_REC_SETUP_ADDR_SERVER_INF_F_syncUpdate, i, *((byte*)(infPtr)));
                propRec.SetValue( RecProperty_e.E_REC_SETUP_ADDR_SERVER_INF_F_syncDb, i, *(((byte*)(infPtr)) + 3));
                propRec.SetValue( RecProperty_e.E_REC_SETUP_ADDR_SERVER_INF_F_syncStat, i, *(((byte*)(infPtr)) + 4));
                infPtr = (void*)((ulong)infPtr + (ulong)sizeof(byte) * 8);
            }

            // 2016/09/15 TTPJ16080801対応.
            //SETUP_ADDR_MODE_INF_F
            propRec.SetValue( RecProperty_e.E_REC_SETUP_ADDR_MODE_INF_F_addToCamFlag, *(((byte*)pDat) + 302856));

            //SETUP_ADDR_SERVER_LIST_F
            son = &(((byte*)pDat)[ 302924 ]);
            // Five 136-byte records start at 302860, with son set 64 bytes in. The 64-byte IP
            // field is read at son - 64, the name from 33 bytes at son, and the port as text from
            // 33 bytes at son + 36. Since 302860 + 5 × 136 = 303540, the last record ends exactly
            // where the block sum is stored.
            for ( i=0; i<5; i++ ) {
                buf = new byte[64];
                for ( j=0; j<64; j++ ) {
                    buf[j] = *((byte*)((ulong)son - (ulong)sizeof(byte) * 64) + j);
                }
                propRec.SetValue( RecProperty_e.E_REC_SETUP_ADDR_SERVER_LIST_F_serverIp, i, buf);
                str = GetStringUtf8((byte*)son, 33);
                propRec.SetValue( RecProperty_e.E_REC_SETUP_ADDR_SERVER_LIST_F_serverFriendName, i, str);
                str = GetStringUtf8((byte*)son + 36, 33);
                propRec.SetValue( RecProperty_e.E_REC_SETUP_ADDR_SERVER_LIST_F_portNo, i, str);
                son = (void*)((ulong)son + (ulong)sizeof(byte) * 136);
            }

            return Error.CONFIG_STATUS_SUCCESS;
        }
        /// <summary>
        /// Writes this format's fields from propRec into the image at pDat after the base classes
        /// have written theirs. It then recomputes the two block sums and the sum over the first
        /// 301912 bytes.
        /// </summary>
        unsafe protected override int SaveBinNx(
            void* pDat,
            int nFileSize,
            RecProperties propRec
        ) {
            int nRet;
            Int32 temp = default(Int32);
            int j;
            void* infPtr;
            byte[] buf;
            void* ptr;
            System.Text.Encoding enc;
            byte[] getByteBuf;
            int getByteBufLength;
            string str = null;

            // Base formats write first, and a base failure is returned before this level touches
            // the buffer.
            nRet = base.SaveBinNx(pDat, nFileSize, propRec);
            if (Error.CONFIG_STATUS_SUCCESS != nRet)
            {
                return nRet;
            }
            // UTF-8 encodes every text field written below. The identifier at offset 0 is set
            // before any sum is computed, so the whole-image sum includes it.
            enc = System.Text.Encoding.GetEncoding("utf-8");

            //3.	ヘッダ情報
            *((int*)&(((byte*)pDat)[ 0 ])) = unchecked((int)0xE77EE77E);		//ファイル識別文字列

            //5.109	SETUP_TALLY_USER_F構造体(タリー共通設定情報)
            ptr = &(((byte*)pDat)[ 301916 ]);
            // Each value is narrowed by a cast that keeps only its low bits. A device ID of 300 is
            // stored as 44 (300 - 256), and the UInt16 camera offsets below keep their low 16 bits
            // the same way.
            for ( int i=0; i< 128; i++ ) {
                propRec.GetValue(RecProperty_e.E_REC_SETUP_TALLY_USER_F_tallyDeviceID, i, ref temp);
                *((byte*)ptr) = (byte)temp;
                ptr = (void*)((ulong)ptr + (ulong)sizeof(byte));
            }

            //5.110	SETUP_TALLY_SERVER_F構造体(タリーサーバSETUP情報)
            //パネル
            ptr = &(((byte*)pDat)[ 302044 ]);
            propRec.GetValue(RecProperty_e.E_REC_SETUP_TALLY_SERVER_F_tallyCameraNoOffsetPanel, ref temp);
            *((UInt16*)ptr) = (UInt16)temp;
            ptr = (void*)((ulong)ptr + (ulong)sizeof(UInt16));

            propRec.GetValue(RecProperty_e.E_REC_SETUP_TALLY_SERVER_F_tallyCameraNoOffsetVEdit, ref temp);
            *((UInt16*)ptr) = (UInt16)temp;
            ptr = (void*)((ulong)ptr + (ulong)sizeof(UInt16));

            // IP and port are written as full Int32 values, the reverse of the reads in LoadBinNx.
            propRec.GetValue(RecProperty_e.E_REC_SETUP_TALLY_SERVER_F_tallyVEditServerIpAdr, ref temp);
            *((Int32*)ptr) = temp;
            ptr = (void*)((ulong)ptr + (ulong)sizeof(Int32));

            propRec.GetValue(RecProperty_e.E_REC_SETUP_TALLY_SERVER_F_tallyVEditServerPortNo, ref temp);
            *((Int32*)ptr) = temp;
            ptr = (void*)((ulong)ptr + (ulong)sizeof(Int32));

            // 2018/12/12 TTPJ18112202対応.
            propRec.GetValue(RecProperty_e.E_REC_SETUP_TALLY_SERVER_F_executeSocState, ref temp);
            *(((byte*)pDat) + 284500) = (byte)(temp);
            propRec.GetValue(RecProperty_e.E_REC_SETUP_TALLY_SERVER_F_alarmState, ref temp);
            *(((byte*)pDat) + 285231) = (byte)(temp);
            // State flags go to 302060..302062 and the call sign to the 128 bytes from 302064.
            // Each value is cut to its low byte.
            infPtr = &(((byte*)pDat)[ 302060 ]);
            propRec.GetValue(RecProperty_e.E_REC_SETUP_TALLY_SERVER_F_tallyVideoState, ref temp);
            *((byte*)infPtr) = (byte)(temp);
            propRec.GetValue(RecProperty_e.E_REC_SETUP_TALLY_SERVER_F_tallyVideoMultiState, ref temp);
            *((byte*)infPtr+1) = (byte)(temp);
            propRec.GetValue(RecProperty_e.E_REC_SETUP_TALLY_SERVER_F_transparentTallyState, ref temp);
            *((byte*)infPtr+2) = (byte)(temp);
            infPtr = &(((byte*)pDat)[ 302064 ]);
            for ( j=0; j<128; j++ ) {
                propRec.GetValue( RecProperty_e.E_REC_SETUP_TALLY_SERVER_F_callSign, j, ref temp);
                *((byte*)infPtr + j) = (byte)temp;
            }

            //SETUP_ADDR_USER_INF
            ptr = &(((byte*)pDat)[302196]);
            // Uses the same 324-byte record layout as LoadBinNx: level at ptr - 4, then the
            // 64-byte ID, then the name at ptr + 64. The array returned for the ID must hold at
            // least 64 bytes, because the copy loop indexes all 64.
            for (int i = 0; i < 2; i++) {
                propRec.GetValue(RecProperty_e.E_REC_SETUP_ADDR_USER_INF_OWN_F_userLevel, i, ref temp);
                *(((byte*)ptr) - 4) = (byte)temp;
                buf = new byte[64];
                propRec.GetValue(RecProperty_e.E_REC_SETUP_ADDR_USER_INF_OWN_F_userId, i, ref buf);
                for (j = 0; j < 64; j++) {
                    *((byte*)ptr + j) = buf[j];
                }
                propRec.GetValue(RecProperty_e.E_REC_SETUP_ADDR_USER_INF_OWN_F_friendName, i, ref str);
                getByteBuf = enc.GetBytes(str);
                // The encoded name is capped at 256 bytes, so a 300-byte name keeps its first 256.
                // Only the encoded bytes are copied.
                getByteBufLength = Math.Min(getByteBuf.Length, 256);
                if (0 < getByteBufLength) {
                    for (j = 0; j < getByteBufLength; j++) {
                        *((byte*)ptr + 64 + j) = getByteBuf[j];
                    }
                }
                ptr = (void*)((ulong)ptr + (ulong)sizeof(byte) * 324);
            }

            //SETUP_ADDR_SERVER_INF_F
            infPtr = (void*)((ulong)pDat + 302841);
            // Writes the same four bytes of each 8-byte record that LoadBinNx reads.
            for ( int i=0; i<2; i++ ) {
                propRec.GetValue( RecProperty_e.E_REC_SETUP_ADDR_SERVER_INF_F_syncEntry, i, ref temp );
                *((byte*)(infPtr) - 1) = (byte)temp;
                propRec.GetValue( RecProperty_e.E_REC_SETUP_ADDR_SERVER_INF_F_syncUpdate, i, ref temp );
                *((byte*)(infPtr)) = (byte)temp;
                propRec.GetValue( RecProperty_e.E_REC_SETUP_ADDR_SERVER_INF_F_syncDb, i, ref temp );
                *((byte*)(infPtr) + 3) = (byte)temp;
                propRec.GetValue( RecProperty_e.E_REC_SETUP_ADDR_SERVER_INF_F_syncStat, i, ref temp );
                *((byte*)(infPtr) + 4) = (byte)temp;
                infPtr = (void*)((ulong)infPtr + (ulong)sizeof(byte)*8);
            }

            // 2016/09/15 TTPJ16080801対応.
            //SETUP_ADDR_MODE_INF_F
            propRec.GetValue( RecProperty_e.E_REC_SETUP_ADDR_MODE_INF_F_addToCamFlag, ref temp );
            *(((byte*)pDat) + 302856) = (byte)temp;

            //SETUP_ADDR_SERVER_LIST_F
            ptr = &(((byte*)pDat)[ 302924 ]);
            // Each 136-byte record gets the 64-byte IP at ptr - 64, then the name and port text at
            // ptr and ptr + 36. Each text field is capped at 33 UTF-8 bytes.
            for ( int i=0; i<5; i++ ) {
                buf = new byte[64];
                propRec.GetValue( RecProperty_e.E_REC_SETUP_ADDR_SERVER_LIST_F_serverIp, i, ref buf );
                for ( j=0; j<64; j++ ) {
                    *((byte*)((ulong)ptr - (ulong)sizeof(byte) * 64) + j) = buf[j];
                }
                propRec.GetValue( RecProperty_e.E_REC_SETUP_ADDR_SERVER_LIST_F_serverFriendName, i, ref str );
                getByteBuf = enc.GetBytes(str);
                getByteBufLength = Math.Min(getByteBuf.Length, 33);
                if (0 < getByteBufLength) {
                    for (j = 0; j < getByteBufLength; j++) {
                        *((byte*)ptr + j) = getByteBuf[j];
                    }
                }
                propRec.GetValue( RecProperty_e.E_REC_SETUP_ADDR_SERVER_LIST_F_portNo, i, ref str );
                getByteBuf = enc.GetBytes(str);
                getByteBufLength = Math.Min(getByteBuf.Length, 33);
                if (0 < getByteBufLength) {
                    for (j = 0; j < getByteBufLength; j++) {
                        *((byte*)((ulong)ptr + (ulong)sizeof(byte) * 36) + j) = getByteBuf[j];
                    }
                }
                ptr = (void*)((ulong)ptr + (ulong)sizeof(byte) * 136);
            }
            *((UInt16*)&(((byte*)pDat)[302056])) = SETUP_SumValue(&(((byte*)pDat)[301916]), 140);
            *((UInt16*)&(((byte*)pDat)[ 303540 ])) = SETUP_SumValue(&(((byte*)pDat)[ 302060 ]), 1480);
            *((UInt16*)&(((byte*)pDat)[ 301912 ])) = SETUP_SumValue(&(((byte*)pDat)[ 0 ]), 301912);
            // The sums above are computed only after all field writes, so they cover the final
            // bytes. The sum over bytes 0..301911 comes last because this method changed bytes in
            // that range, namely offset 0 and the two state bytes at 284500 and 285231.
            return Error.CONFIG_STATUS_SUCCESS;
        }
        /// <summary>
        /// Accepts a binary image only when CheckVerBin accepts the version word at offset 4 and
        /// CheckSizeBin accepts its length. It logs and returns the first failing status.
        /// </summary>
        unsafe protected override int ValidSetupFileBin(
            byte* pFileBuf,
            int dwFileLen
        ) {
            int ret;
            UInt16 ver;

            ver = *((UInt16*)((ulong)pFileBuf + 4));
            ret = this.CheckVerBin( ver );
            if ( Error.CONFIG_STATUS_SUCCESS != ret ) {
                AppLog.WriteOld( String.Format("File Version Error!::{0:D} 0x{1:X2}",433, *((UInt16*)((ulong)pFileBuf + 4))));
                return ret;
            }

            ret = this.CheckSizeBin( dwFileLen );
            if ( Error.CONFIG_STATUS_SUCCESS != ret ) {
                AppLog.WriteOld( "Size Error!:" + 441);
                return ret;
            }

            return Error.CONFIG_STATUS_SUCCESS;
        }

        /// <summary>
        /// 0xFFFF - 11 = 0xFFF4. Each newer format in this chain subtracts one more, so newer
        /// formats have smaller version numbers.
        /// </summary>
        protected override UInt16 GetSoftwareVersion() {
            return (UInt16)(0xffff - 11);
        }

        /// <summary>
        /// 303544 is the tally-server sum offset 303540 plus its 4-byte slot, which is the end of
        /// the last block this format adds.
        /// </summary>
        protected override int GetFileSizeNx4() {
            return (303540 + 4);
        }

        /// <summary>
        /// Stores the version word at offset 4, and at offset 6 the sum of its two bytes. For
        /// 0xFFF4 that is 0xF4 + 0xFF = 244 + 255 = 499.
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

        unsafe protected override int ValidSetupFileBinCsv(byte* pFileBuf, int dwFileLen) {
            int		ret;
            UInt16	ver;

            // Images whose byte at offset 8 is not 16 are rejected before the version is read.
            if (16 != *((byte*)((ulong)pFileBuf + 8))) {
                return Error.CONFIG_STATUS_NX4_VIEWER_NOT_CSV_FILE ;
            }
            ver = *((UInt16*)((ulong)pFileBuf + 4));
            // Version and size are checked only when the stored version number is equal to or
            // greater than this class's, meaning this format or an older one. A smaller number,
            // from a newer format, skips both checks and returns success.
            if (GetSoftwareVersion() <= ver) {
                ret = CheckVerBinAll(ver);
                if (Error.CONFIG_STATUS_SUCCESS != ret) {
                    AppLog.WriteOld( String.Format("File Version Error!::{0:D} 0x{1:X2}",514, *((UInt16*)((ulong)pFileBuf + 4))));
                    return ret;
                }

                ret = this.CheckSizeBinAll(dwFileLen);
                if (Error.CONFIG_STATUS_SUCCESS != ret)	{
                    AppLog.WriteOld( "Size Error!:" + 522);
                    return ret;
                }
            }

            return Error.CONFIG_STATUS_SUCCESS;
        }

        /// <summary>
        /// Accepts this class's own version directly. Any other value is passed to the base class's
        /// check, which decides the result.
        /// </summary>
        protected override int CheckVerBinAll(UInt16 fileVersion) {
            if (GetSoftwareVersion() != fileVersion) {
                return base.CheckVerBinAll(fileVersion);
            }
            return Error.CONFIG_STATUS_SUCCESS;
        }

        /// <summary>
        /// Uses the same pattern for length: a match with GetFileSizeNx4 passes here, and any other
        /// length is left to the base check.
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
