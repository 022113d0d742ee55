/*
 * Validates and unpacks one fixed-layout binary settings image of exactly 479864 bytes by
 * overriding hooks of DataFileCtrlNuEHL. LoadBinNx first compares two stored UInt16 check values,
 * then copies hundreds of byte, UInt16, int, bool and string fields from fixed offsets into a
 * RecProperties record, addressing each by a SetupDataNos number plus zero to three indices.
 * ValidSetupFileBin and ValidSetupFileBinCsv accept or reject a buffer by its version word at
 * offset 4, its type byte at offset 8 and its length. SetupVerBin writes the version words that
 * those checks read. Every method reports through the shared integer result codes, where 3000
 * means success.
 */
using System;

using static Lorvolin.Bus.AdminConsole.AcDocument.Def.SetupTypeNuEHLDef;

using Lorvolin.Bus.AdminConsole.AcDocument;



namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// 本製品向けデータファイル制御
    /// </summary>
    public class DataFileNxAdlRev10 : DataFileCtrlNuEHL
    {
        /// <summary>
        /// Result codes used by the methods below. RESULT_NORMAL means success; the others mean a
        /// wrong type byte, a length other than 479864, a check-value mismatch or an unexpected
        /// version word. The load and validate methods write an AppLog line before returning any of
        /// these failures except RESULT_NG_TYPE.
        /// </summary>
        private const int RESULT_NORMAL = 3000;
        private const int RESULT_NG_TYPE = 3014;
        private const int RESULT_NOMATCH_FILE_SIZE = 3022;
        private const int RESULT_NOMATCH_CHECKSUM = 3023;
        private const int RESULT_NOMATCH_VERSION = 3024;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DataFileNxAdlRev10()
        {
        }

        #region virtual methods

        /// <summary>
        /// バイナリファイル読み込み
        /// </summary>
        unsafe protected override int LoadBinNx(void* pDat, int nFileSize, RecProperties propRec)
        {
            // Fills propRec from the raw image in two phases. Both check values must match before
            // anything is stored, so a mismatch returns RESULT_NOMATCH_CHECKSUM and this call
            // leaves propRec untouched. After that, every read is unconditional and the method
            // returns RESULT_NORMAL. The furthest read ends at byte 479861 and nFileSize is not
            // consulted, so pDat must already cover the whole layout. The locals b, b2 and b3 are
            // reused scratch for flags that mean true only at 0x01. str holds each decoded string
            // just long enough to pass it on.
            string str;
            bool b;
            bool b2;
            bool b3;
            UInt16 sum, chk;

            #region サム・チェック
            // サム・チェック
            sum = SETUP_SumValue((byte*)pDat, 479840);// 先頭から479840バイトの和
            // The first check value is computed by SETUP_SumValue over bytes 0 to 479839. It is
            // compared with the UInt16 stored right after that range, at 479840–479841. The stored
            // value lies outside the range it covers, so rewriting it does not change what it is
            // checked against. Any edit to a byte below 479840 must be matched by a new value
            // here.
            chk = *(UInt16*)((byte*)pDat + 479840);// 479840バイト目から2バイト分が2バイト・サムの値

            if (sum != chk)
            {
                // Both values are printed as four hex digits, the computed one first and the
                // stored one second.
                AppLog.WriteOld("CheckSum Error!:76 [Sum:0x" + sum.ToString("X04") + "][File:0x" + chk.ToString("X04") + "]");
                return RESULT_NOMATCH_CHECKSUM;
            }

            // 2バイト・サム部分を除いたサム・チェック
            sum = SETUP_SumValue(((byte*)pDat + 479840 + 4), 16);
            // The second check value covers the 16 bytes from 479844 to 479859. Those bytes hold
            // the INISENDEF, INISENDTYPE and SC_COD_MODE3–5 bytes read near the end of this
            // method. It is compared with the UInt16 at 479860, the last field the method reads.
            // Bytes 479842–479843 fall in neither range. An edit to 479844–479859 must be matched
            // by a new value at 479860, because the first range stops at 479839.
            chk = *(UInt16*)((byte*)pDat + 479860);// 479860バイト目から2バイト分が2バイト・サムの値
            if (sum != chk)
            {
                AppLog.WriteOld("CheckSum Error!:88 [Sum:0x" + sum.ToString("X04") + "][File:0x" + chk.ToString("X04") + "]");
                return RESULT_NOMATCH_CHECKSUM;
            }
            #endregion

            // Every offset from here on is a fixed byte position in a layout that is exactly
            // 479864 bytes long (see GetFileSizeNx4). Fields are not read in file order. Multi-byte
            // values are reinterpreted in place, so they are taken in the host's byte order.
            propRec.SetValue((int)SetupDataNos.DATA_NO_OffsetX_9M, *((byte*)pDat + 8));   // 基地局A オフセットX

            // Bytes 8, 9, 10 and 11 are consecutive single-byte settings, starting with the one
            // stored just above. Offset 8 is also where ValidSetupFileBinCsv reads its type value,
            // and that method accepts only 29, 30 or 31 there.
            propRec.SetValue((int)SetupDataNos.DATA_NO_OffsetY_9M, *((byte*)pDat + 9));   // 基地局A オフセットY

            propRec.SetValue((int)SetupDataNos.DATA_NO_ANTENNA_CORR_9M, *((byte*)pDat + 10));   // アンテナ補正情報

            propRec.SetValue((int)SetupDataNos.DATA_NO_PAIRING_ANTENNA_SELECT, *((byte*)pDat + 11));   // ペアリングアンテナ選択

            // This is the same two-byte word that SetupVerBin writes as the sum of the version's
            // two bytes. After SetupVerBin runs on the same buffer, this setting holds 0xFE + 0xF7
            // = 254 + 247 = 501 (0x01F5). The version word itself, at offsets 4–5, is not loaded
            // here.
            propRec.SetValue((int)SetupDataNos.DATA_NO_County_Code, *(UInt16*)((byte*)pDat + 6));

            propRec.SetValue((int)SetupDataNos.DATA_NO_ROOM_TEMPERATURE_CORRECTION, *((byte*)pDat + 12));	// 高温NG動作時室温上昇補正

            // Offsets 13–15 are not read, so the byte settings resume at 16 and run through 20.
            // The two-byte [DEBUG] values then start on the even offset 24, after a gap at 21–23.
            propRec.SetValue((int)SetupDataNos.DATA_NO_OFFSET_LEFT, *((byte*)pDat + 16));   // オフセット左

            propRec.SetValue((int)SetupDataNos.DATA_NO_OFFSET_RIGHT, *((byte*)pDat + 17));   // オフセット右

            propRec.SetValue((int)SetupDataNos.DATA_NO_ANTENNA_MODE, *((byte*)pDat + 18));   // アンテナモード

            propRec.SetValue((int)SetupDataNos.DATA_NO_NOTE_PRIORITY_SE, *((byte*)pDat + 19));   // 音報優先SE 1〜127

            // デバッグスパコン用
            propRec.SetValue((int)SetupDataNos.DATA_NO_DEBUG_DIGITIZER_CONV_MODE, *((byte*)pDat + 20));   // デジタイザ座標の変換モード

            // The [DEBUG] correction values form four groups of UInt16 entries two bytes apart:
            // PORD1 at 24–36, PORD2 at 38–50, PORD3 at 52–64 and PORD4 at 66–70. In PORD1 and
            // PORD2 the statements do not follow file order. PORD1 runs C01, C05, C07, C08, C13,
            // C14, C15 in the file, and PORD2 runs C08, C14, C07, C01, C13, C05, C15. When
            // reordering statements, keep each offset with its own SetupDataNos number.
            propRec.SetValue((int)SetupDataNos.DATA_NO_DEBUG_PORD1_C01, *(UInt16*)((byte*)pDat + 24));   // [DEBUG]帯域パワー決定の補正値C01

            propRec.SetValue((int)SetupDataNos.DATA_NO_DEBUG_PORD1_C13, *(UInt16*)((byte*)pDat + 32));   // [DEBUG]帯域パワー決定の補正値C13

            propRec.SetValue((int)SetupDataNos.DATA_NO_DEBUG_PORD1_C14, *(UInt16*)((byte*)pDat + 34));   // [DEBUG]帯域パワー決定の補正値C14

            propRec.SetValue((int)SetupDataNos.DATA_NO_DEBUG_PORD1_C07, *(UInt16*)((byte*)pDat + 28));   // [DEBUG]帯域パワー決定の補正値C07

            propRec.SetValue((int)SetupDataNos.DATA_NO_DEBUG_PORD1_C08, *(UInt16*)((byte*)pDat + 30));   // [DEBUG]帯域パワー決定の補正値C08

            propRec.SetValue((int)SetupDataNos.DATA_NO_DEBUG_PORD1_C05, *(UInt16*)((byte*)pDat + 26));   // [DEBUG]帯域パワー決定の補正値C05

            propRec.SetValue((int)SetupDataNos.DATA_NO_DEBUG_PORD1_C15, *(UInt16*)((byte*)pDat + 36));   // [DEBUG]帯域パワー決定の補正値C15

            propRec.SetValue((int)SetupDataNos.DATA_NO_DEBUG_PORD2_C01, *(UInt16*)((byte*)pDat + 44));   // [DEBUG]相対パワー決定の補正値C01

            propRec.SetValue((int)SetupDataNos.DATA_NO_DEBUG_PORD2_C13, *(UInt16*)((byte*)pDat + 46));   // [DEBUG]相対パワー決定の補正値C13

            propRec.SetValue((int)SetupDataNos.DATA_NO_DEBUG_PORD2_C14, *(UInt16*)((byte*)pDat + 40));   // [DEBUG]相対パワー決定の補正値C14

            propRec.SetValue((int)SetupDataNos.DATA_NO_DEBUG_PORD2_C07, *(UInt16*)((byte*)pDat + 42));   // [DEBUG]相対パワー決定の補正値C07

            propRec.SetValue((int)SetupDataNos.DATA_NO_DEBUG_PORD2_C08, *(UInt16*)((byte*)pDat + 38));   // [DEBUG]相対パワー決定の補正値C08

            propRec.SetValue((int)SetupDataNos.DATA_NO_DEBUG_PORD2_C05, *(UInt16*)((byte*)pDat + 48));   // [DEBUG]相対パワー決定の補正値C05

            propRec.SetValue((int)SetupDataNos.DATA_NO_DEBUG_PORD2_C15, *(UInt16*)((byte*)pDat + 50));   // [DEBUG]相対パワー決定の補正値C15

            propRec.SetValue((int)SetupDataNos.DATA_NO_DEBUG_PORD3_C01, *(UInt16*)((byte*)pDat + 52));   // [DEBUG]ゼロクロス補正（前）の補正値C01

            propRec.SetValue((int)SetupDataNos.DATA_NO_DEBUG_PORD3_C13, *(UInt16*)((byte*)pDat + 54));   // [DEBUG]ゼロクロス補正（前）の補正値C13

            propRec.SetValue((int)SetupDataNos.DATA_NO_DEBUG_PORD3_C14, *(UInt16*)((byte*)pDat + 56));   // [DEBUG]ゼロクロス補正（前）の補正値C14

            propRec.SetValue((int)SetupDataNos.DATA_NO_DEBUG_PORD3_C07, *(UInt16*)((byte*)pDat + 58));   // [DEBUG]ゼロクロス補正（前）の補正値C07

            propRec.SetValue((int)SetupDataNos.DATA_NO_DEBUG_PORD3_C08, *(UInt16*)((byte*)pDat + 60));   // [DEBUG]ゼロクロス補正（前）の補正値C08

            propRec.SetValue((int)SetupDataNos.DATA_NO_DEBUG_PORD3_C05, *(UInt16*)((byte*)pDat + 62));   // [DEBUG]ゼロクロス補正（前）の補正値C05

            propRec.SetValue((int)SetupDataNos.DATA_NO_DEBUG_PORD3_C15, *(UInt16*)((byte*)pDat + 64));   // [DEBUG]ゼロクロス補正（前）の補正値C15

            propRec.SetValue((int)SetupDataNos.DATA_NO_DEBUG_PORD4_C01, *(UInt16*)((byte*)pDat + 66));   // [DEBUG]ゼロクロス補正（後）の補正値C01

            propRec.SetValue((int)SetupDataNos.DATA_NO_DEBUG_PORD4_C13, *(UInt16*)((byte*)pDat + 68));   // [DEBUG]ゼロクロス補正（後）の補正値C13

            propRec.SetValue((int)SetupDataNos.DATA_NO_DEBUG_PORD4_C14, *(UInt16*)((byte*)pDat + 70));   // [DEBUG]ゼロクロス補正（後）の補正値C14

            // THG_MODE and DP1 occupy bytes 72 and 73, right after PORD4_C14 ends at 71. Bytes 74
            // to 79 are not read. ANALYZ_A, ANALYZ_B and the font size follow at 80, 81 and 82.
            propRec.SetValue((int)SetupDataNos.DATA_NO_DEBUG_THG_MODE, *((byte*)pDat + 72));   // [DEBUG]THGがENにならない場合での選択肢

            propRec.SetValue((int)SetupDataNos.DATA_NO_DEBUG_DP1, *((byte*)pDat + 73));   // [DEBUG]XY指標メタセット時の指標フィルタ

            propRec.SetValue((int)SetupDataNos.DATA_NO_DEBUG_ANALYZ_A, *((byte*)pDat + 80));   // [DEBUG]解析A

            propRec.SetValue((int)SetupDataNos.DATA_NO_DEBUG_ANALYZ_B, *((byte*)pDat + 81));   // [DEBUG]解析B

            propRec.SetValue((int)SetupDataNos.DATA_NO_TGUIDE_FONT_SIZE, *((byte*)pDat + 82));   // TGUIDE読み上げ文字サイズ

            #region 自由指標関連

            // 自由指標のデータ読み込み
            for (int set_no = 0; set_no < 192; set_no++)
            {
                // 指標フォントインデックス色 1〜255
                propRec.SetValue((int)SetupDataNos.DATA_NO_USER_METAL_FONT_COLOR, set_no, *((byte*)pDat + 85 + (set_no * 392)));
                // Each of the 192 records occupies 392 bytes, starting at 85 + set_no × 392.
                // Relative to that base: FONT_COLOR..COLOR3 at +0..+2, TEXT at +3 (33 bytes),
                // UP_ENABLE at +36, VOICE_STATUS as a UInt16 at +37, VOICE_FILE at +39 (256
                // bytes), the vibration pattern at +295 (6 bytes), the distance UInt16 at +301,
                // TOUCH_NAME at +303 (33 bytes), ALARM_FLAG at +336 and ALARM_NAME at +339 (33
                // bytes). For set_no 2, TOUCH_NAME starts at 388 + 784 = 1172. The mouse-limit
                // loops further down read +337, +338 and +372 of the same records.
                propRec.SetValue((int)SetupDataNos.DATA_NO_USER_METAL_FONT_COLOR2, set_no, *((byte*)pDat + 86 + (set_no * 392)));
                propRec.SetValue((int)SetupDataNos.DATA_NO_USER_METAL_FONT_COLOR3, set_no, *((byte*)pDat + 87 + (set_no * 392)));

                // 指標文字列
                str = GetStringUtf8((byte*)pDat + 88 + (set_no * 392), 33);	//	指標名
                // GetStringUtf8 is given the field start and its width. Here that is 33 bytes,
                // offsets 88–120 for record 0, so the next field at 121 lies just past it.
                propRec.SetValue((int)SetupDataNos.DATA_NO_USER_METAL_TEXT, set_no, str);

                // 地中センサー有効設定
                propRec.SetValue((int)SetupDataNos.DATA_NO_UP_ENABLE, set_no, *((byte*)pDat + 121 + (set_no * 392)));

                // 指標音状態 0〜65535
                propRec.SetValue((int)SetupDataNos.DATA_NO_USER_METAL_VOICE_STATUS, set_no, *(UInt16*)((byte*)pDat + 122 + (set_no * 392)));

                //音声データの取得
                str = GetStringUtf8((byte*)pDat + 124 + (set_no * 392), 256);     //  指標音
                propRec.SetValue((int)SetupDataNos.DATA_NO_USER_METAL_VOICE_FILE, set_no, str);

                // 振動パターン１～３ 振動時間　1～60s
                byte[] Pattern = new byte[6];
                for (int cnt_try = 0; cnt_try < Pattern.GetLength(0); cnt_try++)
                {
                    // The six pattern bytes are copied one by one from record offset +295, which
                    // is 380–385 for record 0. A new array is created for every record, so each
                    // SetValue call receives a distinct array.
                    Pattern[cnt_try] = *((byte*)pDat + 380 + (set_no * 392) + cnt_try);
                }
                propRec.SetValue((int)SetupDataNos.DATA_NO_USER_METAL_VEIB_PATTERN, set_no, Pattern);

                // 振動距離 0-1000cm
                propRec.SetValue((int)SetupDataNos.DATA_NO_USER_METAL_VEIB_DISTANCE, set_no, *(UInt16*)((byte*)pDat + 386 + (set_no * 392)));


                //タッチ登録名の取得
                str = GetStringUtf8((byte*)pDat + 388 + (set_no * 392), 33);     //  タッチ登録名
                propRec.SetValue((int)SetupDataNos.DATA_NO_USER_METAL_TOUCH_NAME, set_no, str);

                // 通知フラグ
                propRec.SetValue((int)SetupDataNos.DATA_NO_USER_METAL_ALARM_FLAG, set_no, *((byte*)pDat + 421 + (set_no * 392)));

                // 通知名
                str = GetStringUtf8((byte*)pDat + 424 + (set_no * 392), 33);
                propRec.SetValue((int)SetupDataNos.DATA_NO_USER_METAL_ALARM_NAME, set_no, str);

            }

            #endregion

            #region USPワード情報

            // 導電率・NG検出調整法の補正
            for (int cnt_try = 0; cnt_try < 128; cnt_try++)
            {
                // The USP word block starts after the 192 records. G0 is 128 single bytes at
                // 75348–75475. The tone table that follows uses 4-byte entries from 75476. Only
                // the first two bytes of each entry (HIGH, LOW) are read, and the table ends at
                // 75987.
                propRec.SetValue((int)SetupDataNos.DATA_NO_USP_W20_G0, cnt_try, *((byte*)pDat + 75348 + cnt_try));
            }

            for (int set_no = 0; set_no < 128; set_no++)
            {
                propRec.SetValue((int)SetupDataNos.DATA_NO_USP_W20_TAB_PH_TONE_HIGH, set_no, *((byte*)pDat + 75476 + (set_no * 4)));

                propRec.SetValue((int)SetupDataNos.DATA_NO_USP_W20_TAB_PH_TONE_LOW, set_no, *((byte*)pDat + 75477 + (set_no * 4)));
            }

            for (int set_no = 0; set_no < 2; set_no++)
            {
                // Two 52-byte correction sets copy the layout of the single [DEBUG] group read
                // earlier. Any [DEBUG] offset minus 24 gives the offset relative to 75992 + set_no
                // × 52. CONV_MODE sits 4 bytes before that base, just as the [DEBUG] conversion
                // mode byte at 20 sits 4 before 24. For set_no 1, PORD2_C01 is at 75992 + 52 + 20
                // = 76064 and CONV_MODE is at 76040.
                propRec.SetValue((int)SetupDataNos.DATA_NO_USP_W20_CONV_MODE, set_no, *((byte*)pDat + 75992 + (set_no * 52) - 4));

                propRec.SetValue((int)SetupDataNos.DATA_NO_USP_W20_PORD1_C01, set_no, *(UInt16*)((byte*)pDat + 75992 + (set_no * 52)));
                propRec.SetValue((int)SetupDataNos.DATA_NO_USP_W20_PORD1_C13, set_no, *(UInt16*)((byte*)pDat + 75992 + (set_no * 52) + 8));
                propRec.SetValue((int)SetupDataNos.DATA_NO_USP_W20_PORD1_C14, set_no, *(UInt16*)((byte*)pDat + 75992 + (set_no * 52) + 10));
                propRec.SetValue((int)SetupDataNos.DATA_NO_USP_W20_PORD1_C07, set_no, *(UInt16*)((byte*)pDat + 75992 + (set_no * 52) + 4));
                propRec.SetValue((int)SetupDataNos.DATA_NO_USP_W20_PORD1_C08, set_no, *(UInt16*)((byte*)pDat + 75992 + (set_no * 52) + 6));
                propRec.SetValue((int)SetupDataNos.DATA_NO_USP_W20_PORD1_C05, set_no, *(UInt16*)((byte*)pDat + 75992 + (set_no * 52) + 2));
                propRec.SetValue((int)SetupDataNos.DATA_NO_USP_W20_PORD1_C15, set_no, *(UInt16*)((byte*)pDat + 75992 + (set_no * 52) + 12));

                propRec.SetValue((int)SetupDataNos.DATA_NO_USP_W20_PORD2_C01, set_no, *(UInt16*)((byte*)pDat + 75992 + (set_no * 52) + 20));
                propRec.SetValue((int)SetupDataNos.DATA_NO_USP_W20_PORD2_C13, set_no, *(UInt16*)((byte*)pDat + 75992 + (set_no * 52) + 22));
                propRec.SetValue((int)SetupDataNos.DATA_NO_USP_W20_PORD2_C14, set_no, *(UInt16*)((byte*)pDat + 75992 + (set_no * 52) + 16));
                propRec.SetValue((int)SetupDataNos.DATA_NO_USP_W20_PORD2_C07, set_no, *(UInt16*)((byte*)pDat + 75992 + (set_no * 52) + 18));
                propRec.SetValue((int)SetupDataNos.DATA_NO_USP_W20_PORD2_C08, set_no, *(UInt16*)((byte*)pDat + 75992 + (set_no * 52) + 14));
                propRec.SetValue((int)SetupDataNos.DATA_NO_USP_W20_PORD2_C05, set_no, *(UInt16*)((byte*)pDat + 75992 + (set_no * 52) + 24));
                propRec.SetValue((int)SetupDataNos.DATA_NO_USP_W20_PORD2_C15, set_no, *(UInt16*)((byte*)pDat + 75992 + (set_no * 52) + 26));

                propRec.SetValue((int)SetupDataNos.DATA_NO_USP_W20_PORD3_C01, set_no, *(UInt16*)((byte*)pDat + 75992 + (set_no * 52) + 28));
                propRec.SetValue((int)SetupDataNos.DATA_NO_USP_W20_PORD3_C13, set_no, *(UInt16*)((byte*)pDat + 75992 + (set_no * 52) + 30));
                propRec.SetValue((int)SetupDataNos.DATA_NO_USP_W20_PORD3_C14, set_no, *(UInt16*)((byte*)pDat + 75992 + (set_no * 52) + 32));
                propRec.SetValue((int)SetupDataNos.DATA_NO_USP_W20_PORD3_C07, set_no, *(UInt16*)((byte*)pDat + 75992 + (set_no * 52) + 34));
                propRec.SetValue((int)SetupDataNos.DATA_NO_USP_W20_PORD3_C08, set_no, *(UInt16*)((byte*)pDat + 75992 + (set_no * 52) + 36));
                propRec.SetValue((int)SetupDataNos.DATA_NO_USP_W20_PORD3_C05, set_no, *(UInt16*)((byte*)pDat + 75992 + (set_no * 52) + 38));
                propRec.SetValue((int)SetupDataNos.DATA_NO_USP_W20_PORD3_C15, set_no, *(UInt16*)((byte*)pDat + 75992 + (set_no * 52) + 40));

                propRec.SetValue((int)SetupDataNos.DATA_NO_USP_W20_PORD4_C01, set_no, *(UInt16*)((byte*)pDat + 75992 + (set_no * 52) + 42));
                propRec.SetValue((int)SetupDataNos.DATA_NO_USP_W20_PORD4_C13, set_no, *(UInt16*)((byte*)pDat + 75992 + (set_no * 52) + 44));
                propRec.SetValue((int)SetupDataNos.DATA_NO_USP_W20_PORD4_C14, set_no, *(UInt16*)((byte*)pDat + 75992 + (set_no * 52) + 46));
            }

            for (int set_no = 0; set_no < 128; set_no++)
            {
                // 128 entries of 8 bytes start at 76092: R0 at +0, R1 at +1, P as a UInt16 at +2,
                // G1_OVER at +4 and G1_UNDER at +5. Bytes +6 and +7 are unread. The table ends at
                // 76092 + 1024 = 77116, where the 33-byte NAME starts.
                propRec.SetValue((int)SetupDataNos.DATA_NO_USP_W20_R0, set_no, *((byte*)pDat + 76092 + (set_no * 8)));
                propRec.SetValue((int)SetupDataNos.DATA_NO_USP_W20_R1, set_no, *((byte*)pDat + 76093 + (set_no * 8)));
                propRec.SetValue((int)SetupDataNos.DATA_NO_USP_W20_P, set_no, *(UInt16*)((byte*)pDat + 76094 + (set_no * 8)));
                propRec.SetValue((int)SetupDataNos.DATA_NO_USP_W20_G1_OVER, set_no, *((byte*)pDat + 76096 + (set_no * 8)));
                propRec.SetValue((int)SetupDataNos.DATA_NO_USP_W20_G1_UNDER, set_no, *((byte*)pDat + 76097 + (set_no * 8)));
            }

            str = GetStringUtf8((byte*)pDat + 77116, 33);
            propRec.SetValue((int)SetupDataNos.DATA_NO_USP_W20_NAME, str);

            for (int cnt_try = 0; cnt_try < 7; cnt_try++)
            {
                // Seven DEF_PWM bytes sit at 77168–77174. The bytes 77152–77154, between NAME and
                // this table, are read much later as MG_MOUSE_LIMIT, MG_M_USER_ADJUST_V20 and
                // SUBBARIA_DATABK_INIT.
                propRec.SetValue((int)SetupDataNos.DATA_NO_USP_W20_DEF_PWM, cnt_try, *((byte*)pDat + 77168 + cnt_try));
            }

            for (int set_no = 0; set_no < 6; set_no++)
            {
                // Six 16-byte power records start at 77176: MODE +0, OWN +1, GAIN +2, AV +3, TAU
                // +4, ABASE +8, A1 +9, A2 +12 and PLIMIT +13. The TAB_PW grid below uses the same
                // field offsets inside each of its 16-byte records.
                propRec.SetValue((int)SetupDataNos.DATA_NO_USP_W20_DEF_PW_MODE, set_no, *((byte*)pDat + 77176 + (set_no * 16)));
                propRec.SetValue((int)SetupDataNos.DATA_NO_USP_W20_DEF_PW_OWN, set_no, *((byte*)pDat + 77177 + (set_no * 16)));
                propRec.SetValue((int)SetupDataNos.DATA_NO_USP_W20_DEF_PW_GAIN, set_no, *((byte*)pDat + 77178 + (set_no * 16)));
                propRec.SetValue((int)SetupDataNos.DATA_NO_USP_W20_DEF_PW_AV, set_no, *((byte*)pDat + 77179 + (set_no * 16)));
                propRec.SetValue((int)SetupDataNos.DATA_NO_USP_W20_DEF_PW_TAU, set_no, *((byte*)pDat + 77180 + (set_no * 16)));
                propRec.SetValue((int)SetupDataNos.DATA_NO_USP_W20_DEF_PW_ABASE, set_no, *((byte*)pDat + 77184 + (set_no * 16)));
                propRec.SetValue((int)SetupDataNos.DATA_NO_USP_W20_DEF_PW_A1, set_no, *((byte*)pDat + 77185 + (set_no * 16)));
                propRec.SetValue((int)SetupDataNos.DATA_NO_USP_W20_DEF_PW_A2, set_no, *((byte*)pDat + 77188 + (set_no * 16)));
                propRec.SetValue((int)SetupDataNos.DATA_NO_USP_W20_DEF_PW_PLIMIT, set_no, *((byte*)pDat + 77189 + (set_no * 16)));
            }

            // Sixteen table sets of 204 bytes start at 77272. Each holds seven TAB_PH bytes at
            // +0..+6, PWM at +8 and PWM_EX at +9. From +12 comes a 2 × 6 grid of 16-byte power
            // records, 96 bytes per set_no2 row. Example: set_no 1, set_no2 1, set_no3 2 puts MODE
            // at 77284 + 204 + 96 + 32 = 77616. 16 × 204 = 3264 bytes end the block at 80536.
            for (int set_no = 0; set_no < 16; set_no++)
            {
                for (int cnt_try = 0; cnt_try < 7; cnt_try++)
                {
                    propRec.SetValue((int)SetupDataNos.DATA_NO_USP_W20_TAB_PH, set_no, cnt_try, *((byte*)pDat + 77272 + (set_no * 204) + cnt_try));
                }

                propRec.SetValue((int)SetupDataNos.DATA_NO_USP_W20_TAB_PWM, set_no, *((byte*)pDat + 77280 + (set_no * 204)));
                propRec.SetValue((int)SetupDataNos.DATA_NO_USP_W20_TAB_PWM_EX, set_no, *((byte*)pDat + 77281 + (set_no * 204)));

                for (int set_no2 = 0; set_no2 < 2; set_no2++)
                {
                    for (int set_no3 = 0; set_no3 < 6; set_no3++)
                    {
                        propRec.SetValue((int)SetupDataNos.DATA_NO_USP_W20_TAB_PW_MODE, set_no, set_no2, set_no3, *((byte*)pDat + 77284 + (set_no * 204) + (set_no2 * 96) + (set_no3 * 16)));

                        propRec.SetValue((int)SetupDataNos.DATA_NO_USP_W20_TAB_PW_OWN, set_no, set_no2, set_no3, *((byte*)pDat + 77285 + (set_no * 204) + (set_no2 * 96) + (set_no3 * 16)));

                        propRec.SetValue((int)SetupDataNos.DATA_NO_USP_W20_TAB_PW_GAIN, set_no, set_no2, set_no3, *((byte*)pDat + 77286 + (set_no * 204) + (set_no2 * 96) + (set_no3 * 16)));

                        propRec.SetValue((int)SetupDataNos.DATA_NO_USP_W20_TAB_PW_AV, set_no, set_no2, set_no3, *((byte*)pDat + 77287 + (set_no * 204) + (set_no2 * 96) + (set_no3 * 16)));

                        propRec.SetValue((int)SetupDataNos.DATA_NO_USP_W20_TAB_PW_TAU, set_no, set_no2, set_no3, *((byte*)pDat + 77288 + (set_no * 204) + (set_no2 * 96) + (set_no3 * 16)));

                        propRec.SetValue((int)SetupDataNos.DATA_NO_USP_W20_TAB_PW_ABASE, set_no, set_no2, set_no3, *((byte*)pDat + 77292 + (set_no * 204) + (set_no2 * 96) + (set_no3 * 16)));

                        propRec.SetValue((int)SetupDataNos.DATA_NO_USP_W20_TAB_PW_A1, set_no, set_no2, set_no3, *((byte*)pDat + 77293 + (set_no * 204) + (set_no2 * 96) + (set_no3 * 16)));

                        propRec.SetValue((int)SetupDataNos.DATA_NO_USP_W20_TAB_PW_A2, set_no, set_no2, set_no3, *((byte*)pDat + 77296 + (set_no * 204) + (set_no2 * 96) + (set_no3 * 16)));

                        propRec.SetValue((int)SetupDataNos.DATA_NO_USP_W20_TAB_PW_PLIMIT, set_no, set_no2, set_no3, *((byte*)pDat + 77297 + (set_no * 204) + (set_no2 * 96) + (set_no3 * 16)));
                    }
                }
            }
            #endregion

            #region 地中地中気泡用追加設定項目
            // This block starts with a UInt16 at 80536–80537 followed by two single bytes. The
            // per-frequency table then begins at 80540.
            propRec.SetValue((int)SetupDataNos.DATA_NO_OffsetX_OFFSET_PLUS, *((UInt16*)((byte*)pDat + 80536)));	// TGI オフセット＋

            propRec.SetValue((int)SetupDataNos.DATA_NO_OffsetX_OFFSET_MINUS, *((byte*)pDat + 80538));	// TGI オフセット−

            propRec.SetValue((int)SetupDataNos.DATA_NO_OffsetX_OFFSET_MODE, *((byte*)pDat + 80539));	// TGI オフセットモード

            for (int set_no = 0; set_no < 128; set_no++)
            {
                // There are 128 records of 12 bytes, and 80542 + set_no × 12 points two bytes into
                // each record. The SURVEY_FREQ UInt16 sits at that point minus 2, six single bytes
                // follow at +0..+5, and two UInt16 values sit at +6 and +8. Record 0 spans
                // 80540–80551. 128 × 12 = 1536 bytes bring the end to 82076, where the 128
                // PROXI_THRES bytes start.
                propRec.SetValue((int)SetupDataNos.DATA_NO_TGI_SURVEY_FREQ, set_no, *((UInt16*)((byte*)pDat + 80542 + (set_no * 12) - 2)));	//	任意周波数

                propRec.SetValue((int)SetupDataNos.DATA_NO_TGI_SENSITIVITY, set_no, *((byte*)pDat + 80542 + (set_no * 12)));	// 感度

                propRec.SetValue((int)SetupDataNos.DATA_NO_DefFreq_BASE_PD, set_no, *((byte*)pDat + 80542 + (set_no * 12) + 1)); // PLL位相差選択

                propRec.SetValue((int)SetupDataNos.DATA_NO_DefFreq_BASE_SENSOR, set_no, *((byte*)pDat + 80542 + (set_no * 12) + 2)); // NG復帰感度

                propRec.SetValue((int)SetupDataNos.DATA_NO_DefFreq_BASE_TONE, set_no, *((byte*)pDat + 80542 + (set_no * 12) + 3));	// トーン制御

                propRec.SetValue((int)SetupDataNos.DATA_NO_DefFreq_BASE_GAIN, set_no, *((byte*)pDat + 80542 + (set_no * 12) + 4));	// ゲイン

                propRec.SetValue((int)SetupDataNos.DATA_NO_SensitivityBaseOffset, set_no, *((byte*)pDat + 80542 + (set_no * 12) + 5));   // 感度補正

                propRec.SetValue((int)SetupDataNos.DATA_NO_TGI_MODE_GAIN, set_no, *((UInt16*)((byte*)pDat + 80542 + (set_no * 12) + 6)));   // ゲイン（大気中のみ補正）

                propRec.SetValue((int)SetupDataNos.DATA_NO_TGI_MODE_HEIGHT, set_no, *((UInt16*)((byte*)pDat + 80542 + (set_no * 12) + 8)));   // 対地高（大気中のみ補正）

            }

            #endregion

            // 近接信号関連
            for (int set_no = 0; set_no < 128; set_no++)
            {
                // 閾値
                propRec.SetValue((int)SetupDataNos.DATA_NO_PROXI_THRES, set_no, *((byte*)pDat + 82076 + set_no));

            }

            // 音声記号化：ビット精度 
            propRec.SetValue((int)SetupDataNos.DATA_NO_VOICE_SYNTHESIS_METAL_TUNE, *((byte*)pDat + 82204));

            // 音声記号化：音声合成ピッチ 
            propRec.SetValue((int)SetupDataNos.DATA_NO_VOICE_SYNTHESIS_PITCH, *((byte*)pDat + 82205));

            // 音声記号化：ピッチ感度 
            propRec.SetValue((int)SetupDataNos.DATA_NO_VOICE_SYNTHESIS_PITCH_SENSITIVITY, *((byte*)pDat + 82206));

            // 音声記号化：ピッチ追従最大速度 
            propRec.SetValue((int)SetupDataNos.DATA_NO_VOICE_SYNTHESIS_PITCH_MAX_SPEED, *((byte*)pDat + 82207));

            // 音声記号化：ピッチ緩変速度 
            propRec.SetValue((int)SetupDataNos.DATA_NO_VOICE_SYNTHESIS_PITCH_SLOW_SPEED, *((byte*)pDat + 82208));

            // 音声記号化：単音変更時応答 
            propRec.SetValue((int)SetupDataNos.DATA_NO_VOICE_SYNTHESIS_TONE_CHANGE_RESPONSE, *((byte*)pDat + 82209));

            // 音声記号化：直流分オフセット値 
            for (int set_no = 0; set_no < 4; set_no++)
            {
                // Bytes 82204–82209 carry the six single voice-synthesis settings above. 82210 is
                // read later as DATA_NO_MG_M_ALL_LIMIT. These four DC offset bytes fill
                // 82212–82215.
                propRec.SetValue((int)SetupDataNos.DATA_NO_OFFSET_VOICE_SYNTHESIS_METAL_TUNE, set_no, *((byte*)pDat + 82212 + set_no));
            }

            // 音声記号化：直流分オフセットCH状態 
            propRec.SetValue((int)SetupDataNos.DATA_NO_DC_OFFSET_ONOFF_SET, *((byte*)pDat + 82216));
            // 82216 and 82217 are the last single bytes before the user voice records, which start
            // at 82220.
            propRec.SetValue((int)SetupDataNos.DATA_NO_NATURAL_VOICEIZE_CORR, *((byte*)pDat + 82217));

            // 音声記号化：ユーザ音声情報データ 

            for (int set_no = 0; set_no < 128; set_no++)
            {

                // There are 128 user voice records of 568 bytes from 82220. Each has the use flag
                // at +0 and the tone count at +1. A 49-byte message at +4 is read near the end of
                // the method as DATA_NO_USP_MESSAGE. From +56 comes a table of 128 four-byte
                // entries, each with a GAIN byte at +0 and a DEFRE UInt16 at +2. 56 + 128 × 4 =
                // 568 fills the record exactly. For set_no 1 and set_no2 3, GAIN is at 82276 + 568
                // + 12 = 82856.
                propRec.SetValue((int)SetupDataNos.DATA_NO_VOICE_SYNTHESIS_USER_USE_FLG, set_no, *((byte*)pDat + 82220 + (set_no * 568)));

                propRec.SetValue((int)SetupDataNos.DATA_NO_VOICE_SYNTHESIS_USER_TONE_NUM, set_no, *((byte*)pDat + 82221 + (set_no * 568)));

                for (int set_no2 = 0; set_no2 < 128; set_no2++)
                {

                    propRec.SetValue((int)SetupDataNos.DATA_NO_VOICE_SYNTHESIS_USER_GAIN, set_no, set_no2, *((byte*)pDat + 82276 + (set_no * 568) + (set_no2 * 4)));

                    propRec.SetValue((int)SetupDataNos.DATA_NO_VOICE_SYNTHESIS_USER_DEFRE, set_no, set_no2, *((UInt16*)((byte*)pDat + 82278 + (set_no * 568) + (set_no2 * 4))));

                }

            }

            // 低周波数帯域音声記号化
            propRec.SetValue((int)SetupDataNos.DATA_NO_LOW_FREQ_VOICE_USE_FLG, *((byte*)pDat + 154924));

            propRec.SetValue((int)SetupDataNos.DATA_NO_LOW_FREQ_VOICE_TONE_NUM, *((byte*)pDat + 154925));

            // The low-frequency block repeats the user voice record layout, after two header bytes
            // at 154924–154925; 82220 + 128 × 568 = 154924. Its records start at 154928 with gains
            // at +56. The 49-byte message slot at +4 is not read for this block.
            for (int set_no = 0; set_no < 128; set_no++)
            {

                propRec.SetValue((int)SetupDataNos.DATA_NO_LOW_FREQ_VOICE_USER_USE_FLG, set_no, *((byte*)pDat + 154928 + (set_no * 568)));

                propRec.SetValue((int)SetupDataNos.DATA_NO_LOW_FREQ_VOICE_USER_TONE_NUM, set_no, *((byte*)pDat + 154929 + (set_no * 568)));

                for (int set_no2 = 0; set_no2 < 128; set_no2++)
                {

                    propRec.SetValue((int)SetupDataNos.DATA_NO_LOW_FREQ_VOICE_GAIN, set_no, set_no2, *((byte*)pDat + 154984 + (set_no * 568) + (set_no2 * 4)));

                    propRec.SetValue((int)SetupDataNos.DATA_NO_LOW_FREQ_VOICE_DEFRE, set_no, set_no2, *((UInt16*)((byte*)pDat + 154986 + (set_no * 568) + (set_no2 * 4))));
                }
            }



            // 補正前音声記号化
            propRec.SetValue((int)SetupDataNos.DATA_NO_CORE_VOICE_USE_FLG, *((byte*)pDat + 227632));

            propRec.SetValue((int)SetupDataNos.DATA_NO_CORE_VOICE_TONE_NUM, *((byte*)pDat + 227633));

            // The pre-correction block has the same shape again: header bytes at 227632–227633,
            // then records from 227636 with gains at +56. The messages at +4 are read later as
            // DATA_NO_CORE_MESSAGE. 227636 + 128 × 568 = 300340, where the GPS_* fields begin.
            for (int set_no = 0; set_no < 128; set_no++)
            {

                propRec.SetValue((int)SetupDataNos.DATA_NO_CORE_VOICE_USER_USE_FLG, set_no, *((byte*)pDat + 227636 + (set_no * 568)));

                propRec.SetValue((int)SetupDataNos.DATA_NO_CORE_VOICE_USER_TONE_NUM, set_no, *((byte*)pDat + 227637 + (set_no * 568)));

                for (int set_no2 = 0; set_no2 < 128; set_no2++)
                {

                    propRec.SetValue((int)SetupDataNos.DATA_NO_CORE_VOICE_GAIN, set_no, set_no2, *((byte*)pDat + 227692 + (set_no * 568) + (set_no2 * 4)));

                    propRec.SetValue((int)SetupDataNos.DATA_NO_CORE_VOICE_DEFRE, set_no, set_no2, *((UInt16*)((byte*)pDat + 227694 + (set_no * 568) + (set_no2 * 4))));
                }
            }

            //
            // ■GPS関連##################################################
            //
            propRec.SetValue((int)SetupDataNos.DATA_NO_GPS_PINPOINT_VOICE_GPSPAULS, *((byte*)pDat + 300340));
            // 300340–300342 are three single bytes. 300343 is read near the end as MG_PRM_CORE.
            propRec.SetValue((int)SetupDataNos.DATA_NO_GPS_PINPOINT_VOICE_GPSPPS, *((byte*)pDat + 300341));
            propRec.SetValue((int)SetupDataNos.DATA_NO_GPS_RECORRECTION_MENU, *((byte*)pDat + 300342));

            // Each of the 4 sets has two halves. GPSMETALCORR, AVERAGENUMMIN and GPSSPEEDTHRESHOLD
            // come from the 4-byte slot at 300344 + set_no × 4. RECORRECTMAX and RECORRECTMIN come
            // from the slot at 300360 + set_no × 4. For set_no 3 that is 300356–300358 and
            // 300372–300373. The first half leaves the last byte of each slot unread, and the
            // second half the last two.
            for (int set_no = 0; set_no < 4; set_no++)
            {
                //(0)補正ピッチ
                propRec.SetValue((int)SetupDataNos.DATA_NO_GPS_PINPOINT_VOICE_GPSMETALCORR, set_no, *((byte*)pDat + 300345 + (set_no * 4) - 1));
                //(1)補正EV制限[min]
                propRec.SetValue((int)SetupDataNos.DATA_NO_GPS_PINPOINT_VOICE_AVERAGENUMMIN, set_no, *((byte*)pDat + 300345 + (set_no * 4)));
                //(2)移動判定閾値
                propRec.SetValue((int)SetupDataNos.DATA_NO_GPS_PINPOINT_VOICE_GPSSPEEDTHRESHOLD, set_no, *((byte*)pDat + 300345 + (set_no * 4) + 1));
                //(3)補正EV制限[max]
                propRec.SetValue((int)SetupDataNos.DATA_NO_GPS_PINPOINT_VOICE_RECORRECTMAX, set_no, *((byte*)pDat + 300345 + (set_no * 4) + 15));
                propRec.SetValue((int)SetupDataNos.DATA_NO_GPS_PINPOINT_VOICE_RECORRECTMIN, set_no, *((byte*)pDat + 300345 + (set_no * 4) + 16));
            }

            // After the GPS sets end at 300375, three MG fields follow: two single bytes and a
            // UInt16 DIAMETER at 300378–300379.
            propRec.SetValue((int)SetupDataNos.DATA_NO_MG_VERSION_UP, *((byte*)pDat + 300376));
            propRec.SetValue((int)SetupDataNos.DATA_NO_MG_MEASUMENT_AREA, *((byte*)pDat + 300377));
            propRec.SetValue((int)SetupDataNos.DATA_NO_MG_DIAMETER, *((UInt16*)((byte*)pDat + 300378)));

            // Two parallel 128-byte tables are indexed directly by set_no: M_START at
            // 300380–300507, then M_END at 300508–300635.
            for (int set_no = 0; set_no < 128; set_no++)
            {
                //基準キーストローク角度
                propRec.SetValue((int)SetupDataNos.DATA_NO_MG_M_START, set_no, *((byte*)pDat + 300508 - 128 + (set_no * 1)));
                //基準キーストローク振幅
                propRec.SetValue((int)SetupDataNos.DATA_NO_MG_M_END, set_no, *((byte*)pDat + 300508 + (set_no * 1)));
            }

            // Four mouse bytes sit at 300636–300639. 300640 and 300641 are read near the end as
            // MG_M_USER_ADJUST_CORE and MG_CM_0_E.
            propRec.SetValue((int)SetupDataNos.DATA_NO_MG_MOUSE_SET, *((byte*)pDat + 300636));
            propRec.SetValue((int)SetupDataNos.DATA_NO_MG_MOUSE_NORMAL, *((byte*)pDat + 300637));
            propRec.SetValue((int)SetupDataNos.DATA_NO_MG_MOUSE_WIDE, *((byte*)pDat + 300638));
            propRec.SetValue((int)SetupDataNos.DATA_NO_MG_MOUSE_2D, *((byte*)pDat + 300639));

            // 30 three-byte groups sit in 4-byte slots starting at 300656: AVER at slot +0, STBLE
            // at +1 and RANGE at +2. 30 × 4 = 120 bytes end at 300776, where the pass-message
            // records read later begin.
            for (int set_no = 0; set_no < 30; set_no++)
            {
                propRec.SetValue((int)SetupDataNos.DATA_NO_MG_M_SET_AVER, set_no, *((byte*)pDat + 300657 + (set_no * 4) - 1));
                propRec.SetValue((int)SetupDataNos.DATA_NO_MG_M_SET_STBLE, set_no, *((byte*)pDat + 300657 + (set_no * 4)));
                propRec.SetValue((int)SetupDataNos.DATA_NO_MG_M_SET_RANGE, set_no, *((byte*)pDat + 300657 + (set_no * 4) + 1));
            }

            // 301672–301811 hold the extension values and table read further down, so the menu
            // bytes resume at 301812.
            propRec.SetValue((int)SetupDataNos.DATA_NO_MG_M_MENU, *((byte*)pDat + 301812));
            propRec.SetValue((int)SetupDataNos.DATA_NO_MG_M_SET_MESG, *((byte*)pDat + 301813));

            // 128 message strings are each decoded from a 49-byte window in a 52-byte slot
            // starting at 301816. 128 × 52 = 6656 bytes end at 308472.
            for (int set_no = 0; set_no < 128; set_no++)
            {
                // 自由指標メッセージ
                str = GetStringUtf8((byte*)pDat + 301816 + (set_no * 52), 49);
                propRec.SetValue((int)SetupDataNos.DATA_NO_MG_M_SET_MESG_USER, set_no, str);
            }

            // LEVEL, ALL and AUTO are at 308472–308474. The 128-byte stroke table follows from
            // 308476 to 308603.
            propRec.SetValue((int)SetupDataNos.DATA_NO_MG_M_LEVEL, *((byte*)pDat + 308472));
            propRec.SetValue((int)SetupDataNos.DATA_NO_MG_M_ALL, *((byte*)pDat + 308473));
            propRec.SetValue((int)SetupDataNos.DATA_NO_MG_M_AUTO, *((byte*)pDat + 308474));

            for (int set_no = 0; set_no < 128; set_no++)
            {
                //自動切り替え閾値1
                propRec.SetValue((int)SetupDataNos.DATA_NO_MG_M_STROKE, set_no, *((byte*)pDat + 308476 + (set_no * 1)));
            }

            // Four test bytes sit at 308604–308607. 308608–308610 are read later as MG_M_TEST_EXT,
            // MG_M_TEST_SW4 and SC_COD_MODE2, and the 40-byte table starts at 308612.
            propRec.SetValue((int)SetupDataNos.DATA_NO_MG_M_TEST_MODE, *((byte*)pDat + 308604));
            propRec.SetValue((int)SetupDataNos.DATA_NO_MG_M_TEST_SW1, *((byte*)pDat + 308605));
            propRec.SetValue((int)SetupDataNos.DATA_NO_MG_M_TEST_SW2, *((byte*)pDat + 308606));
            propRec.SetValue((int)SetupDataNos.DATA_NO_MG_M_TEST_SW3, *((byte*)pDat + 308607));

            for (int set_no = 0; set_no < 40; set_no++)
            {
                propRec.SetValue((int)SetupDataNos.DATA_NO_MG_M_OTHER, set_no, *((byte*)pDat + 308612 + (set_no * 1)));
            }

            propRec.SetValue((int)SetupDataNos.DATA_NO_MG_M_COLOR_FLG, *((byte*)pDat + 308652));

            // Flags in this layout are true only when the byte is exactly 0x01. A 0x00, 0x02 or
            // 0xFF all load as false, so any other non-zero value does not enable them.
            b = ((*((byte*)pDat + 308653) == 0x01) ? true : false);
            propRec.SetValue((int)SetupDataNos.DATA_NO_MG_M_COLOR, b);

            // 308654–308655 are skipped. Three bytes follow at 308656–308658, and the 128-byte
            // group-skip table starts at 308660.
            propRec.SetValue((int)SetupDataNos.DATA_NO_MG_M_MENU_DEFAULT, *((byte*)pDat + 308656));
            propRec.SetValue((int)SetupDataNos.DATA_NO_MG_PRM, *((byte*)pDat + 308657));
            propRec.SetValue((int)SetupDataNos.DATA_NO_MG_MEASUMENT_AREA_DEF, *((byte*)pDat + 308658));

            for (int set_no = 0; set_no < 128; set_no++)
            {
                propRec.SetValue((int)SetupDataNos.DATA_NO_MG_M_GROUP_SKIP, set_no, *((byte*)pDat + 308660 + (set_no * 1)));
            }

            // These two single bytes at 308788–308789 sit between the group-skip table, which ends
            // at 308787, and the user-skip table at 308792–308919.
            propRec.SetValue((int)SetupDataNos.DATA_NO_MG_M_METAL_OFFSET, *((byte*)pDat + 308788));	//金属検出位置
            propRec.SetValue((int)SetupDataNos.DATA_NO_MG_M_USER_ADJUST, *((byte*)pDat + 308789));

            for (int set_no = 0; set_no < 128; set_no++)
            {
                propRec.SetValue((int)SetupDataNos.DATA_NO_MG_M_USER_SKIP, set_no, *((byte*)pDat + 308792 + (set_no * 1)));
            }

            //自由指標「区分け」のデータ文字
            for (int set_no = 0; set_no < 8; set_no++)
            {
                // Eight names are decoded from 49-byte windows in 52-byte slots starting at
                // 308920. 8 × 52 = 416 bytes end at 309336. There four CM bytes start at
                // 309336–309339; the fourth is read later as MG_CM_3.
                str = GetStringUtf8((byte*)pDat + 308920 + (set_no * 52), 49);
                propRec.SetValue((int)SetupDataNos.DATA_NO_MG_M_USER_NAME, set_no, str);
            }

            propRec.SetValue((int)SetupDataNos.DATA_NO_MG_CM_0, *((byte*)pDat + 309336));
            propRec.SetValue((int)SetupDataNos.DATA_NO_MG_CM_1, *((byte*)pDat + 309337));
            propRec.SetValue((int)SetupDataNos.DATA_NO_MG_CM_2, *((byte*)pDat + 309338));

            //
            // ■CM関連##################################################
            //

            propRec.SetValue((int)SetupDataNos.DATA_NO_CM_MEASURMENT_LEVEL, *((byte*)pDat + 309352));
            // The CM settings occupy 309352–309359: a level byte, a flag true only at 0x01, speed
            // and default bytes, then two UInt16 corrections at 309356 and 309358. 309360 is read
            // at the end as LSH_CALI_STARTUP_CORE.
            b = ((*((byte*)pDat + 309353) == 0x01) ? true : false);
            propRec.SetValue((int)SetupDataNos.DATA_NO_CM_COLOR, b);
            propRec.SetValue((int)SetupDataNos.DATA_NO_CM_SPEED_LEVEL, *((byte*)pDat + 309354));
            propRec.SetValue((int)SetupDataNos.DATA_NO_CM_DEFAULT, *((byte*)pDat + 309355));
            propRec.SetValue((int)SetupDataNos.DATA_NO_MG_CM_CORR_0, *((UInt16*)((byte*)pDat + 309356)));
            propRec.SetValue((int)SetupDataNos.DATA_NO_MG_CM_CORR_1, *((UInt16*)((byte*)pDat + 309358)));

            //
            // ■周波数補正##################################################
            //
            byte[] MG_CLASS = new byte[4];
            // Three four-byte arrays hold the MG_CLASS, CM_COD and CM_TYPE bytes of the current
            // set while the loop below fills them.
            byte[] CM_COD = new byte[4];
            byte[] CM_TYPE = new byte[4];

            // There are three 16-byte records, and the anchor 309376 + set_no × 16 lies 12 bytes
            // into each. Class bytes sit at anchor -12..-9, code at -8..-5 and type at -4..-1. The
            // ID flag is at the anchor and the color at +1. For set_no 2 the record runs from
            // 309396, with the flag at 309408 and the color at 309409.
            for (int set_no = 0; set_no < 3; set_no++)
            {
                for (int cnt_try = 0; cnt_try < 4; cnt_try++)
                {
                    MG_CLASS[cnt_try] = *((byte*)pDat + 309376 + (set_no * 16) - 8 + (cnt_try * 1) - 4);
                    CM_COD[cnt_try] = *((byte*)pDat + 309376 + (set_no * 16) - 8 + (cnt_try * 1));
                    CM_TYPE[cnt_try] = *((byte*)pDat + 309376 + (set_no * 16) - 8 + (cnt_try * 1) + 4);
                }
                propRec.SetValue((int)SetupDataNos.DATA_NO_MG_CLASS, set_no, MG_CLASS);
                propRec.SetValue((int)SetupDataNos.DATA_NO_CM_COD, set_no, CM_COD);
                propRec.SetValue((int)SetupDataNos.DATA_NO_CM_TYPE, set_no, CM_TYPE);

                b = ((*((byte*)pDat + 309376 + (set_no * 16)) == 0x01) ? true : false);
                propRec.SetValue((int)SetupDataNos.DATA_NO_CM_STR_ID_FLAG, set_no, b);

                propRec.SetValue((int)SetupDataNos.DATA_NO_CM_TYPE_COLOR, set_no, *((byte*)pDat + 309376 + (set_no * 16) + 1));
            }

            // 309412–309414 hold the VPP byte, a flag true only at 0x01 and a level byte. The two
            // 64-byte offset tables follow at 309416 and 309480.
            propRec.SetValue((int)SetupDataNos.DATA_NO_NON_SYMMETRIC_VPP, *((byte*)pDat + 309412));

            b = ((*((byte*)pDat + 309413) == 0x01) ? true : false);
            propRec.SetValue((int)SetupDataNos.DATA_NO_NON_SYMMETRIC, b);
            propRec.SetValue((int)SetupDataNos.DATA_NO_NON_SYMMETRIC_VPP_LEVEL, *((byte*)pDat + 309414));

            byte[] NON_SYMMETRIC = new byte[64];
            byte[] NON_SYMMETRIC_X = new byte[64];

            // Left offsets are taken from 309416–309479 and right offsets from 309480–309543, one
            // byte per cnt_try. They go into two arrays created once for this call.
            for (int cnt_try = 0; cnt_try < 64; cnt_try++)
            {
                NON_SYMMETRIC[cnt_try] = *((byte*)pDat + 309480 + (cnt_try * 1) - 64); // 左オフセット
                NON_SYMMETRIC_X[cnt_try] = *((byte*)pDat + 309480 + (cnt_try * 1)); // 右オフセット
            }
            propRec.SetValue((int)SetupDataNos.DATA_NO_NON_SYMMETRIC_OFFSET, NON_SYMMETRIC);
            propRec.SetValue((int)SetupDataNos.DATA_NO_NON_SYMMETRIC_OFFSET_X, NON_SYMMETRIC_X);

            // Two offset profiles share one layout: a mode byte, two 64-byte names and a 256-byte
            // message. The first has its mode byte at 309544 and strings at 309548, 309612 and
            // 309676. The second repeats 388 bytes later, at 309932, 309936, 310000 and 310064.
            propRec.SetValue((int)SetupDataNos.DATA_NO_NON_SYMMETRIC_OFFSET_MODE, *((byte*)pDat + 309544));	//オフセットモード０
            str = GetStringUtf8((byte*)pDat + 309548, 64);
            propRec.SetValue((int)SetupDataNos.DATA_NO_NON_SYMMETRIC_OFFSET_NAME, str);	//オフセット文字列
            str = GetStringUtf8((byte*)pDat + 309612, 64);
            propRec.SetValue((int)SetupDataNos.DATA_NO_NON_SYMMETRIC_OFFSET_NAME_X, str);	//オフセット文字列
            str = GetStringUtf8((byte*)pDat + 309676, 256);
            propRec.SetValue((int)SetupDataNos.DATA_NO_NON_SYMMETRIC_MESSAGE, str);	//オフセット文字列

            propRec.SetValue((int)SetupDataNos.DATA_NO_NON_SYMMETRIC_OFFSET_MODE_X, *((byte*)pDat + 309932));	//オフセットモード１
            str = GetStringUtf8((byte*)pDat + 309936, 64);
            propRec.SetValue((int)SetupDataNos.DATA_NO_NON_SYMMETRIC_OFFSET_NAME_X2, str);	//オフセット文字列
            str = GetStringUtf8((byte*)pDat + 310000, 64);
            propRec.SetValue((int)SetupDataNos.DATA_NO_NON_SYMMETRIC_OFFSET_NAME_X_X2, str);	//オフセット文字列
            str = GetStringUtf8((byte*)pDat + 310064, 256);
            propRec.SetValue((int)SetupDataNos.DATA_NO_NON_SYMMETRIC_MESSAGE_X2, str);	//オフセット文字列

            // The pinpoint line fields are an enable byte at 310320 and three flags at
            // 310321–310323 that are true only at 0x01. A UInt16 timer follows at 310328 after a
            // 4-byte gap, then a selection byte, then two 512-byte messages from 310336.
            propRec.SetValue((int)SetupDataNos.DATA_NO_PINPOINT_LINE_LSH_EN, *((byte*)pDat + 310320));
            b2 = ((*((byte*)pDat + 310321) == 0x01) ? true : false);
            propRec.SetValue((int)SetupDataNos.DATA_NO_PINPOINT_LINE_CV_SEL, b2);
            b2 = ((*((byte*)pDat + 310322) == 0x01) ? true : false);
            propRec.SetValue((int)SetupDataNos.DATA_NO_PINPOINT_LINE_RUN_SEL, b2);
            b2 = ((*((byte*)pDat + 310323) == 0x01) ? true : false);
            propRec.SetValue((int)SetupDataNos.DATA_NO_PINPOINT_LINE_AUTO, b2);
            propRec.SetValue((int)SetupDataNos.DATA_NO_PINPOINT_LINE_TIMER, *((UInt16*)((byte*)pDat + 310328)));
            propRec.SetValue((int)SetupDataNos.DATA_NO_PINPOINT_LINE_SELECTION, *((byte*)pDat + 310330));
            str = GetStringUtf8((byte*)pDat + 310336, 512);
            propRec.SetValue((int)SetupDataNos.DATA_NO_PINPOINT_COL_SELECTION_MESSAGE, str);
            str = GetStringUtf8((byte*)pDat + 310848, 512);
            propRec.SetValue((int)SetupDataNos.DATA_NO_PINPOINT_COL_SELECTION_MESSAGE2, str);
            // Power is a UInt16 at 311360 with a value byte two bytes later and a message at
            // 311368. The 512-byte field at 311880 goes to BATTERY_MESSAGE. The battery UInt16,
            // value byte and 256-byte message follow the same pattern at 312392, 312394 and
            // 312400.
            propRec.SetValue((int)SetupDataNos.DATA_NO_PINPOINT_PWR, *((UInt16*)((byte*)pDat + 311360)));
            propRec.SetValue((int)SetupDataNos.DATA_NO_PINPOINT_PWR_VAL, *((byte*)pDat + 311362));
            str = GetStringUtf8((byte*)pDat + 311368, 512);
            propRec.SetValue((int)SetupDataNos.DATA_NO_PINPOINT_PWR_MESSAGE, str);
            str = GetStringUtf8((byte*)pDat + 311880, 512);
            propRec.SetValue((int)SetupDataNos.DATA_NO_PINPOINT_BATTERY_MESSAGE, str);

            propRec.SetValue((int)SetupDataNos.DATA_NO_PINPOINT_BATTERY, *((UInt16*)((byte*)pDat + 312392)));
            propRec.SetValue((int)SetupDataNos.DATA_NO_PINPOINT_BATTERY_VAL, *((byte*)pDat + 312394));
            str = GetStringUtf8((byte*)pDat + 312400, 256);
            propRec.SetValue((int)SetupDataNos.DATA_NO_PINPOINT_BATTERY_MESSAGE1, str);

            // THG uses a UInt16 at 312656, two single bytes at 312658–312659 and two 256-byte
            // messages from 312660 and 312916.
            propRec.SetValue((int)SetupDataNos.DATA_NO_PINPOINT_THG, *((UInt16*)((byte*)pDat + 312656)));
            propRec.SetValue((int)SetupDataNos.DATA_NO_PINPOINT_THG_RATE, *((byte*)pDat + 312658));
            propRec.SetValue((int)SetupDataNos.DATA_NO_PINPOINT_THG_RATE_VAL, *((byte*)pDat + 312659));
            str = GetStringUtf8((byte*)pDat + 312660, 256);
            propRec.SetValue((int)SetupDataNos.DATA_NO_PINPOINT_THG_RATE_MESSAGE, str);
            str = GetStringUtf8((byte*)pDat + 312916, 256);
            propRec.SetValue((int)SetupDataNos.DATA_NO_PINPOINT_THG_MESSAGE, str);

            // Two 33-byte voice names sit in 36-byte slots at 313172 and 313208. A 128-byte field
            // follows at 313244 and ends at 313372, where the first calibration voice string
            // begins.
            str = GetStringUtf8((byte*)pDat + 313172, 33);
            propRec.SetValue((int)SetupDataNos.DATA_NO_PINPOINT_VOICE_SYNTH_A_SH_05hz, str);
            str = GetStringUtf8((byte*)pDat + 313208, 33);
            propRec.SetValue((int)SetupDataNos.DATA_NO_PINPOINT_VOICE_SYNTH_A_END_05hz, str);
            str = GetStringUtf8((byte*)pDat + 313244, 128);
            propRec.SetValue((int)SetupDataNos.DATA_NO_PINPOINT_SOLID_VOICE, str);

            // Four 260-byte calibration records are anchored at 313628 + set_no × 260. The
            // 256-byte voice string lies just before the anchor, at 313372 for set_no 0. UUG is at
            // the anchor and GAIN at +1, leaving two bytes unread. set_no 3 reads its string at
            // 314152 and its UUG at 314408.
            for (int set_no = 0; set_no < 4; set_no++)
            {
                str = GetStringUtf8((byte*)pDat + 313628 + (set_no * 260 - 256), 256);
                propRec.SetValue((int)SetupDataNos.DATA_NO_PINPOINT_CALIBRATION_VOICE, set_no, str);

                propRec.SetValue((int)SetupDataNos.DATA_NO_LSH_CALI_UUG, set_no, *((byte*)pDat + 313628 + (set_no * 260)));
                propRec.SetValue((int)SetupDataNos.DATA_NO_LSH_CALI_GAIN, set_no, *((byte*)pDat + 313628 + (set_no * 260) + 1));
            }

            // A UInt16 count sits at 314412 and an enable byte at 314414. Eight 256-byte strings
            // (4 × 2 entries) follow back to back from 314416 to 316463.
            propRec.SetValue((int)SetupDataNos.DATA_NO_CABRATE_NUM_USER_ADD, *((UInt16*)((byte*)pDat + 314412)));
            propRec.SetValue((int)SetupDataNos.DATA_NO_CABRATE_NUM_USER_ADD_ENABLE, *((byte*)pDat + 314414));

            for (int set_no = 0; set_no < 4 * 2; set_no++)
            {
                str = GetStringUtf8((byte*)pDat + 314416 + (set_no * 256), 256);
                propRec.SetValue((int)SetupDataNos.DATA_NO_CABRATE_CALI_USER_ADD, set_no, str);
            }

            // 319724 is a flag true only at 0x01, and 319725 is read at the end as MULTI_SCALE_UP.
            // The 256-byte messages from 319728 are followed by a 33-byte label at 320240. That
            // leaves 320273 for NON_SYMMETRIC_EN, read later.
            b = ((*((byte*)pDat + 319724) == 0x01) ? true : false);
            propRec.SetValue((int)SetupDataNos.DATA_NO_LSH_CALI_STARTUP, b);

            str = GetStringUtf8((byte*)pDat + 319728, 256);
            propRec.SetValue((int)SetupDataNos.DATA_NO_CABRATE_CALI_USER_INIT_MESSAGE_REVERSED, str);

            str = GetStringUtf8((byte*)pDat + 319984, 256);
            propRec.SetValue((int)SetupDataNos.DATA_NO_CABRATE_CALI_USER_INIT_MESSAGE, str);

            str = GetStringUtf8((byte*)pDat + 320240, 33);
            propRec.SetValue((int)SetupDataNos.DATA_NO_LSH_CALI_VOICE_SPEED_LABEL, str);

            // Three more 256-byte strings sit at 320276, 320532 and 320788. 320788 + 256 = 321044,
            // where the mouse bytes read later start.
            str = GetStringUtf8((byte*)pDat + 320276, 256);
            propRec.SetValue((int)SetupDataNos.DATA_NO_CABRATE_CALI_USER_INIT_MESSAGE_REVERSED2, str);

            str = GetStringUtf8((byte*)pDat + 320532, 256);
            propRec.SetValue((int)SetupDataNos.DATA_NO_CABRATE_CALI_USER_INIT_MESSAGE2, str);

            str = GetStringUtf8((byte*)pDat + 320788, 256);
            propRec.SetValue((int)SetupDataNos.DATA_NO_PINPOINT_COL_SELECTION_MESSAGE3, str);

            // 321124 starts after the mouse bytes at 321044–321046 and the two 33-byte velocity
            // strings at 321052 and 321088. 321124 + 256 = 321380, where the two 33-byte
            // announcement names begin.
            str = GetStringUtf8((byte*)pDat + 321124, 256);
            propRec.SetValue((int)SetupDataNos.DATA_NO_LSH_CALI_INI_MESSAGE5, str);

            str = GetStringUtf8((byte*)pDat + 321380, 33);   //校正開始のアナウンスのファイル名
            propRec.SetValue((int)SetupDataNos.DATA_NO_CABRATE_START, str);

            str = GetStringUtf8((byte*)pDat + 321416, 33);   //校正完了の
            propRec.SetValue((int)SetupDataNos.DATA_NO_CABRATE_COMPLETE, str);

            // A frequency-active byte sits at 321452 with its 256-byte announcement at 321456. The
            // push and manual-algorithm fields then occupy 321712–321723, the last as a UInt16 at
            // 321722. Two 256-byte strings follow.
            propRec.SetValue((int)SetupDataNos.DATA_NO_CABRATE_FRQ_ACTIVE, *((byte*)pDat + 321452));
            str = GetStringUtf8((byte*)pDat + 321456, 256);         //校正周波数のアナウンスのファイル名
            propRec.SetValue((int)SetupDataNos.DATA_NO_CABRATE_FRQ_ANNOUNCE, str);

            propRec.SetValue((int)SetupDataNos.DATA_NO_TABLE_DATA_FRQ_PUSH_SP, *((byte*)pDat + 321712));
            propRec.SetValue((int)SetupDataNos.DATA_NO_MANUAL_ALGO_SET_SET, *((byte*)pDat + 321716));
            propRec.SetValue((int)SetupDataNos.DATA_NO_MANUAL_ALGO_SET_AV, *((byte*)pDat + 321717));
            propRec.SetValue((int)SetupDataNos.DATA_NO_MANUAL_ALGO_SET_TAU, *((byte*)pDat + 321720));
            propRec.SetValue((int)SetupDataNos.DATA_NO_MANUAL_ALGO_SET_PLIMIT, *((UInt16*)((byte*)pDat + 321722)));
            str = GetStringUtf8((byte*)pDat + 321724, 256);  //校正周波数テーブルのエラー
            propRec.SetValue((int)SetupDataNos.DATA_NO_TABLE_DATA_FRQ_PUSH, str);
            str = GetStringUtf8((byte*)pDat + 321980, 256);  //校正周波数テーブルのエラー
            propRec.SetValue((int)SetupDataNos.DATA_NO_TABLE_DATA_FRQ_PUSH2, str);

            // 322236 holds a count byte ahead of the UInt16 frequency table at 322240–322495. The
            // loop loads all 128 entries whatever that count holds.
            propRec.SetValue((int)SetupDataNos.DATA_NO_CABRATE_FRQ_FRQ_NUM, *((byte*)pDat + 322236));

            for (int set_no = 0; set_no < 128; set_no++)
            {
                propRec.SetValue((int)SetupDataNos.DATA_NO_CABRATE_FRQ_FRQ, set_no, *((UInt16*)((byte*)pDat + 322240 + (set_no * 2))));
            }

            // A pitch byte sits at 322496 and a UInt16 at 322498. 322504–322511 carry the eight
            // base sensitivities loaded later, and 322512 begins the 20 CM extension records.
            propRec.SetValue((int)SetupDataNos.DATA_NO_CABRATE_FRQ_L_LSH_PITCH, *((byte*)pDat + 322496));
            propRec.SetValue((int)SetupDataNos.DATA_NO_CABRATE_FRQ_L_LSH_PITCH_FREQ, *((UInt16*)((byte*)pDat + 322498)));

            // 324312–324316 are five single settings, four of them flags true only at 0x01. They
            // sit right after the two 8-byte pattern-set records at 324296–324311, which are read
            // later.
            b2 = ((*((byte*)pDat + 324312) == 0x01) ? true : false);
            propRec.SetValue((int)SetupDataNos.DATA_NO_INTEGRAL_CALI_ENABLE, b2);
            b2 = ((*((byte*)pDat + 324313) == 0x01) ? true : false);
            propRec.SetValue((int)SetupDataNos.DATA_NO_INTEGRAL_CALI_SET_SET, b2);
            propRec.SetValue((int)SetupDataNos.DATA_NO_INTEGRAL_CALI_COD, *((byte*)pDat + 324314));
            b2 = ((*((byte*)pDat + 324315) == 0x01) ? true : false);
            propRec.SetValue((int)SetupDataNos.DATA_NO_INTEGRAL_CALI_ENABLE_SAI, b2);
            b2 = ((*((byte*)pDat + 324316) == 0x01) ? true : false);
            propRec.SetValue((int)SetupDataNos.DATA_NO_INTEGRAL_CALI_SET_SET_SAI, b2);

            for (int set_no = 0; set_no < 4; set_no++)
            {
                // Four 8-byte auto-set records start at 324320. The offsets are written as 324321
                // - 1 and so on, but resolve to +0..+6 of each record, with +7 unread. For set_no
                // 2, ANGLELOCK is at 324320 + 16 + 6 = 324342.
                b3 = ((*((byte*)pDat + 324321 - 1 + (set_no * 8)) == 0x01) ? true : false);
                propRec.SetValue((int)SetupDataNos.DATA_NO_INTEGRAL_CALI_AUTO_SET, set_no, b3);
                b3 = ((*((byte*)pDat + 324322 - 1 + (set_no * 8)) == 0x01) ? true : false);
                propRec.SetValue((int)SetupDataNos.DATA_NO_INTEGRAL_CALI_AUTO_SET_SET, set_no, b3);
                b3 = ((*((byte*)pDat + 324323 - 1 + (set_no * 8)) == 0x01) ? true : false);
                propRec.SetValue((int)SetupDataNos.DATA_NO_INTEGRAL_CALI_AUTO_SET_ENABLE_SAI, set_no, b3);
                b3 = ((*((byte*)pDat + 324324 - 1 + (set_no * 8)) == 0x01) ? true : false);
                propRec.SetValue((int)SetupDataNos.DATA_NO_INTEGRAL_CALI_AUTO_SET_SET_SAI, set_no, b3);
                b3 = ((*((byte*)pDat + 324325 - 1 + (set_no * 8)) == 0x01) ? true : false);
                propRec.SetValue((int)SetupDataNos.DATA_NO_INTEGRAL_CALI_AUTO_SET_CLASSABLE, set_no, b3);
                b3 = ((*((byte*)pDat + 324326 - 1 + (set_no * 8)) == 0x01) ? true : false);
                propRec.SetValue((int)SetupDataNos.DATA_NO_INTEGRAL_CALI_AUTO_SET_CLASSABLE_SAI, set_no, b3);
                b3 = ((*((byte*)pDat + 324327 - 1 + (set_no * 8)) == 0x01) ? true : false);
                propRec.SetValue((int)SetupDataNos.DATA_NO_INTEGRAL_CALI_AUTO_SET_ANGLELOCK, set_no, b3);

                // Each set owns 512 bytes from 324352 + set_no × 512: 128 four-byte slots, of
                // which only the first byte is tested against 0x01. 324352 + 4 × 512 = 326400,
                // where the two names begin.
                for (int set_no2 = 0; set_no2 < 128; set_no2++)
                {
                    b3 = ((*((byte*)pDat + 324352 + (set_no * 512) + (set_no2 * 4)) == 0x01) ? true : false);
                    propRec.SetValue((int)SetupDataNos.DATA_NO_INTEGRAL_CALI_SET_SET_OFFSE, set_no, set_no2, b3);
                }
            }

            // The two 33-byte names sit in 36-byte slots at 326400 and 326436. A flag and three
            // bytes follow at 326472–326475. These single values are stored under index 0 of their
            // SetupDataNos numbers.
            str = GetStringUtf8((byte*)pDat + 326400, 33);
            propRec.SetValue((int)SetupDataNos.DATA_NO_INTEGRAL_CALI_AUTO_SET1_NAME, 0, str);
            str = GetStringUtf8((byte*)pDat + 326436, 33);
            propRec.SetValue((int)SetupDataNos.DATA_NO_INTEGRAL_CALI_AUTO_SET2_NAME, 0, str);
            b3 = ((*((byte*)pDat + 326472) == 0x01) ? true : false);
            propRec.SetValue((int)SetupDataNos.DATA_NO_INTEGRAL_CALI_AUTO_SET_PINPOINT, 0, b3);
            propRec.SetValue((int)SetupDataNos.DATA_NO_INTEGRAL_CALI_AUTO_SET_SOLID, 0, *((byte*)pDat + 326473));
            propRec.SetValue((int)SetupDataNos.DATA_NO_INTEGRAL_CALI_AUTO_SET_DIST, 0, *((byte*)pDat + 326474));
            propRec.SetValue((int)SetupDataNos.DATA_NO_INTEGRAL_CALI_AUTO_SET_DIST_BLUETONE, 0, *((byte*)pDat + 326475));

            for (int set_no = 0; set_no < 256; set_no++)
            {
                // There are 256 records of 588 bytes, anchored at 327024 + set_no × 588. NAME lies
                // 36 bytes before the anchor and NAME2 at the anchor. ACTIVE is at +36 and three
                // selector bytes at +37..+39. From +40 comes a 128-slot table read by the
                // INTEGRAL_TABLE_ENABLE loop below. Record 0 spans 326988–327575. 256 × 588 =
                // 150528 bytes end at 477516.
                str = GetStringUtf8((byte*)pDat + 327024 - 36 + (set_no * 588), 33);
                propRec.SetValue((int)SetupDataNos.DATA_NO_INTEGRAL_CALI_FRQ_NAME, set_no, str);
                str = GetStringUtf8((byte*)pDat + 327024 + (set_no * 588), 33);
                propRec.SetValue((int)SetupDataNos.DATA_NO_INTEGRAL_CALI_FRQ_NAME2, set_no, str);

                b3 = ((*((byte*)pDat + 327060 + (set_no * 588)) == 0x01) ? true : false);
                propRec.SetValue((int)SetupDataNos.DATA_NO_INTEGRAL_CALI_FRQ_NAME_ACTIVE, set_no, b3);
                propRec.SetValue((int)SetupDataNos.DATA_NO_INTEGRAL_CALI_FRQ_PINPOINT_SEL, set_no, *((byte*)pDat + 327060 + 1 + (set_no * 588)));
                propRec.SetValue((int)SetupDataNos.DATA_NO_INTEGRAL_CALI_FRQ_FREQ_SEL, set_no, *((byte*)pDat + 327060 + 1 + 1 + (set_no * 588)));
                propRec.SetValue((int)SetupDataNos.DATA_NO_INTEGRAL_CALI_FRQ_TYPE_SEL, set_no, *((byte*)pDat + 327060 + 1 + 1 + 1 + (set_no * 588)));
            }

            // Two 33-byte group names sit at 477516 and 477552. The 32 group records of 68 bytes
            // after them each have a 64-byte label before the anchor 477652 + set_no × 68. ACTIVE
            // is at the anchor and SEL1 and SEL2 at +1 and +2. 477588 + 32 × 68 = 479764, where
            // the option bytes start.
            str = GetStringUtf8((byte*)pDat + 477516, 33);
            propRec.SetValue((int)SetupDataNos.DATA_NO_INTEGRAL_CALI_GROUP1_NAME, str);
            str = GetStringUtf8((byte*)pDat + 477552, 33);
            propRec.SetValue((int)SetupDataNos.DATA_NO_INTEGRAL_CALI_GROUP2_NAME, str);

            for (int set_no = 0; set_no < 32; set_no++)
            {
                str = GetStringUtf8((byte*)pDat + 477652 - 64 + (set_no * 68), 64);
                propRec.SetValue((int)SetupDataNos.DATA_NO_INTEGRAL_CALI_GROUP_LABEL, set_no, str);

                b3 = ((*((byte*)pDat + 477652 + (set_no * 68)) == 0x01) ? true : false);
                propRec.SetValue((int)SetupDataNos.DATA_NO_INTEGRAL_CALI_GROUP_ACTIVE, set_no, b3);
                propRec.SetValue((int)SetupDataNos.DATA_NO_INTEGRAL_CALI_GROUP_SEL1, set_no, *((byte*)pDat + 477652 + 1 + (set_no * 68)));
                propRec.SetValue((int)SetupDataNos.DATA_NO_INTEGRAL_CALI_GROUP_SEL2, set_no, *((byte*)pDat + 477652 + 2 + (set_no * 68)));
            }

            // 479764–479773 is a run of single bytes. It holds options, two flags true only at
            // 0x01, and at 479773 the pass-skip byte read later. 479774 and 479776–479783 are read
            // later as SC_COD fields, and the eight PARAM bytes follow at 479792–479799.
            propRec.SetValue((int)SetupDataNos.DATA_NO_INTEGRAL_CALI_OPTION1, *((byte*)pDat + 479764));
            propRec.SetValue((int)SetupDataNos.DATA_NO_INTEGRAL_CALI_OPTION2, *((byte*)pDat + 479765));
            propRec.SetValue((int)SetupDataNos.DATA_NO_INTEGRAL_CALI_OPTION3, *((byte*)pDat + 479766));
            propRec.SetValue((int)SetupDataNos.DATA_NO_INTEGRAL_CALI_OPTION4, *((byte*)pDat + 479767));
            propRec.SetValue((int)SetupDataNos.DATA_NO_INTEGRAL_CALI_OPTION5, *((byte*)pDat + 479768));
            b3 = ((*((byte*)pDat + 479769) == 0x01) ? true : false);
            propRec.SetValue((int)SetupDataNos.DATA_NO_INTEGRAL_CALI_FLAG1, b3);
            b3 = ((*((byte*)pDat + 479770) == 0x01) ? true : false);
            propRec.SetValue((int)SetupDataNos.DATA_NO_INTEGRAL_CALI_FLAG2, b3);
            propRec.SetValue((int)SetupDataNos.DATA_NO_INTEGRAL_CALI_OPTION6, *((byte*)pDat + 479771));
            propRec.SetValue((int)SetupDataNos.DATA_NO_INTEGRAL_CALI_OPTION7, *((byte*)pDat + 479772));

            propRec.SetValue((int)SetupDataNos.DATA_NO_INTEGRAL_CALI_PARAM1, *((byte*)pDat + 479792));
            propRec.SetValue((int)SetupDataNos.DATA_NO_INTEGRAL_CALI_PARAM2, *((byte*)pDat + 479793));
            propRec.SetValue((int)SetupDataNos.DATA_NO_INTEGRAL_CALI_PARAM3, *((byte*)pDat + 479794));
            propRec.SetValue((int)SetupDataNos.DATA_NO_INTEGRAL_CALI_PARAM4, *((byte*)pDat + 479795));
            propRec.SetValue((int)SetupDataNos.DATA_NO_INTEGRAL_CALI_PARAM5, *((byte*)pDat + 479796));
            propRec.SetValue((int)SetupDataNos.DATA_NO_INTEGRAL_CALI_PARAM6, *((byte*)pDat + 479797));
            propRec.SetValue((int)SetupDataNos.DATA_NO_INTEGRAL_CALI_PARAM7, *((byte*)pDat + 479798));
            propRec.SetValue((int)SetupDataNos.DATA_NO_INTEGRAL_CALI_PARAM8, *((byte*)pDat + 479799));

            // From here the method returns to areas it skipped earlier, so offsets jump backwards
            // and the statement order no longer follows the layout. These 128 bytes sit at
            // 301684–301811, between the pass-message records and the menu byte at 301812.
            for (int set_no = 0; set_no < 128; set_no++)
            {
                propRec.SetValue((int)SetupDataNos.DATA_NO_MG_M_EXT_TABLE, set_no, *((byte*)pDat + 301684 + set_no));
            }

            // Two UInt16 values sit at 301672 and 301674, and two four-byte int values at 301676
            // and 301680. These are the only int-sized reads in the layout.
            propRec.SetValue((int)SetupDataNos.DATA_NO_MG_M_EXT_VALUE1, *((UInt16*)((byte*)pDat + 301672)));
            propRec.SetValue((int)SetupDataNos.DATA_NO_MG_M_EXT_VALUE2, *((UInt16*)((byte*)pDat + 301674)));
            propRec.SetValue((int)SetupDataNos.DATA_NO_MG_M_EXT_LONG1, *((int*)((byte*)pDat + 301676)));
            propRec.SetValue((int)SetupDataNos.DATA_NO_MG_M_EXT_LONG2, *((int*)((byte*)pDat + 301680)));
            propRec.SetValue((int)SetupDataNos.DATA_NO_MG_M_TEST_EXT, *((byte*)pDat + 308608));
            propRec.SetValue((int)SetupDataNos.DATA_NO_MG_CM_3, *((byte*)pDat + 309339));

            // MODE, MIN and MAX sit at 323516–323518. They are followed by the 128-byte level
            // table at 323520–323647.
            propRec.SetValue((int)SetupDataNos.DATA_NO_CABRATE_LEVEL_MODE, *((byte*)pDat + 323516));
            propRec.SetValue((int)SetupDataNos.DATA_NO_CABRATE_LEVEL_MIN, *((byte*)pDat + 323517));
            propRec.SetValue((int)SetupDataNos.DATA_NO_CABRATE_LEVEL_MAX, *((byte*)pDat + 323518));

            for (int set_no = 0; set_no < 128; set_no++)
            {
                propRec.SetValue((int)SetupDataNos.DATA_NO_CABRATE_LEVEL_TABLE, set_no, *((byte*)pDat + 323520 + set_no));
            }

            for (int set_no = 0; set_no < 2; set_no++)
            {
                // Two 324-byte pattern records are anchored at 323652 + set_no × 324. The mode
                // byte sits 4 before the anchor, 64 pattern bytes start at the anchor and a
                // 256-byte message at +64. A new 64-byte array is made for each set. Record 1
                // reads its message from 324040 to 324295, just before the pattern sets.
                propRec.SetValue((int)SetupDataNos.DATA_NO_CABRATE_PATTERN_MODE, set_no, *((byte*)pDat + 323652 - 4 + (set_no * 324)));

                byte[] CabratePattern = new byte[64];
                for (int cnt_try = 0; cnt_try < 64; cnt_try++)
                {
                    CabratePattern[cnt_try] = *((byte*)pDat + 323652 + (set_no * 324) + cnt_try);
                }
                propRec.SetValue((int)SetupDataNos.DATA_NO_CABRATE_PATTERN, set_no, CabratePattern);

                str = GetStringUtf8((byte*)pDat + 323652 + 64 + (set_no * 324), 256);
                propRec.SetValue((int)SetupDataNos.DATA_NO_CABRATE_PATTERN_MESSAGE, set_no, str);
            }

            // Two 8-byte records start at 324296, with SET1 and SET2 at +0, +1 and SET3 and SET4
            // at +4, +5.
            for (int set_no = 0; set_no < 2; set_no++)
            {
                propRec.SetValue((int)SetupDataNos.DATA_NO_CABRATE_PATTERN_SET1, set_no, *((byte*)pDat + 324296 + (set_no * 8)));
                propRec.SetValue((int)SetupDataNos.DATA_NO_CABRATE_PATTERN_SET2, set_no, *((byte*)pDat + 324297 + (set_no * 8)));
                propRec.SetValue((int)SetupDataNos.DATA_NO_CABRATE_PATTERN_SET3, set_no, *((byte*)pDat + 324300 + (set_no * 8)));
                propRec.SetValue((int)SetupDataNos.DATA_NO_CABRATE_PATTERN_SET4, set_no, *((byte*)pDat + 324301 + (set_no * 8)));
            }

            propRec.SetValue((int)SetupDataNos.DATA_NO_ANNOUNCE_EXT_MODE, *((byte*)pDat + 322832));

            // After the mode byte at 322832, five 136-byte announcement records are anchored at
            // 322900 + set_no × 136. Each has a 64-byte table before the anchor and 33-byte SH and
            // END strings at the anchor and +36. A new table array is made per record. Record 4
            // has its anchor at 323444.
            for (int set_no = 0; set_no < 5; set_no++)
            {
                byte[] AnnounceTable = new byte[64];
                for (int cnt_try = 0; cnt_try < 64; cnt_try++)
                {
                    AnnounceTable[cnt_try] = *((byte*)pDat + 322900 - 64 + (set_no * 136) + cnt_try);
                }
                propRec.SetValue((int)SetupDataNos.DATA_NO_ANNOUNCE_EXT_TABLE, set_no, AnnounceTable);

                str = GetStringUtf8((byte*)pDat + 322900 + (set_no * 136), 33);
                propRec.SetValue((int)SetupDataNos.DATA_NO_ANNOUNCE_EXT_SH, set_no, str);
                str = GetStringUtf8((byte*)pDat + 322936 + (set_no * 136), 33);
                propRec.SetValue((int)SetupDataNos.DATA_NO_ANNOUNCE_EXT_END, set_no, str);
            }

            // The mode byte at 479800 and a 33-byte name at 479804 are the last plain fields.
            // Bytes from 479840 on hold the check values and the 16 bytes the second one covers.
            propRec.SetValue((int)SetupDataNos.DATA_NO_SUB_ANNOUNCE_MODE, *((byte*)pDat + 479800));
            str = GetStringUtf8((byte*)pDat + 479804, 33);
            propRec.SetValue((int)SetupDataNos.DATA_NO_SUB_ANNOUNCE_NAME, str);

            for (int set_no = 0; set_no < 20; set_no++)
            {
                // 20 CM extension records of 16 bytes are anchored at 322516 + set_no × 16. A flag
                // byte sits 4 before the anchor, then class, code and type as three 4-byte arrays.
                // Each array is freshly allocated before it is filled. Record 19 places its flag
                // at 322816 and its type at 322828–322831, just before the announcement mode byte.
                propRec.SetValue((int)SetupDataNos.DATA_NO_CM_EXT_FLAG, set_no, *((byte*)pDat + 322516 - 4 + (set_no * 16)));

                byte[] CmExt = new byte[4];
                for (int cnt_try = 0; cnt_try < 4; cnt_try++)
                {
                    CmExt[cnt_try] = *((byte*)pDat + 322516 + (set_no * 16) + cnt_try);
                }
                propRec.SetValue((int)SetupDataNos.DATA_NO_CM_EXT_MG_CLASS, set_no, CmExt);

                CmExt = new byte[4];
                for (int cnt_try = 0; cnt_try < 4; cnt_try++)
                {
                    CmExt[cnt_try] = *((byte*)pDat + 322520 + (set_no * 16) + cnt_try);
                }
                propRec.SetValue((int)SetupDataNos.DATA_NO_CM_EXT_COD, set_no, CmExt);

                CmExt = new byte[4];
                for (int cnt_try = 0; cnt_try < 4; cnt_try++)
                {
                    CmExt[cnt_try] = *((byte*)pDat + 322524 + (set_no * 16) + cnt_try);
                }
                propRec.SetValue((int)SetupDataNos.DATA_NO_CM_EXT_TYPE, set_no, CmExt);
            }

            for (int set_no = 0; set_no < 256; set_no++)
            {
                for (int set_no2 = 0; set_no2 < 128; set_no2++)
                {
                    // Two bytes of each 4-byte slot in the 588-byte records, at +40 and +41 past
                    // the anchor, are folded into one of three values. The value is 2 when the
                    // first byte is not 0x01, 0 when both are 0x01, and 1 when only the first is.
                    // Example: set_no 2, set_no2 3 reads 327064 + 1176 + 12 = 328252 and 328253;
                    // bytes 0x01 and 0x00 give 1.
                    if (*((byte*)pDat + 327065 - 1 + (set_no * 588) + (set_no2 * 4)) == 0x01)
                    {
                        if (*((byte*)pDat + 327065 + (set_no * 588) + (set_no2 * 4)) == 0x01)
                        {
                            propRec.SetValue((int)SetupDataNos.DATA_NO_INTEGRAL_TABLE_ENABLE, set_no, set_no2, 0);
                        }
                        else
                        {
                            propRec.SetValue((int)SetupDataNos.DATA_NO_INTEGRAL_TABLE_ENABLE, set_no, set_no2, 1);
                        }
                    }
                    else
                    {
                        propRec.SetValue((int)SetupDataNos.DATA_NO_INTEGRAL_TABLE_ENABLE, set_no, set_no2, 2);
                    }
                }
            }

            // Three single bytes come from earlier areas. 300640 sits after the mouse bytes,
            // 308609 after TEST_EXT, and 300343 after the three GPS_* menu bytes.
            propRec.SetValue((int)SetupDataNos.DATA_NO_MG_M_USER_ADJUST_CORE, *((byte*)pDat + 300640));
            propRec.SetValue((int)SetupDataNos.DATA_NO_MG_M_TEST_SW4, *((byte*)pDat + 308609));
            propRec.SetValue((int)SetupDataNos.DATA_NO_MG_PRM_CORE, *((byte*)pDat + 300343));

            // 77152 lies in the gap between the 33-byte USP NAME at 77116–77148 and DEF_PWM at
            // 77168.
            propRec.SetValue((int)SetupDataNos.DATA_NO_MG_MOUSE_LIMIT, *((byte*)pDat + 77152));		// YT－マウス変換アプリ　ダイナミックレンジ

            // #####　マウスレンジ設定追加版
            for (int set_no = 0; set_no < 192; set_no++)
            {
                // This reads record offset +337 of each 392-byte record from the first loop, the
                // byte between ALARM_FLAG and ALARM_NAME.
                propRec.SetValue((int)SetupDataNos.DATA_NO_MG_MOUSE_LIMIT_WAIT, set_no, *((byte*)pDat + 422 + (set_no * 392)));		// YT－マウス変換待ちライン
            }

            // 321044–321046 are three mouse bytes. The two 33-byte velocity strings below sit in
            // 36-byte slots at 321052 and 321088 and fill the gap before 321124.
            propRec.SetValue((int)SetupDataNos.DATA_NO_MG_MOUSE_SEC, *((byte*)pDat + 321044));		// YT－マウス秒数
            propRec.SetValue((int)SetupDataNos.DATA_NO_MG_MOUSE_2DMODE, *((byte*)pDat + 321045));		// YT－マウス2D強制変換
            propRec.SetValue((int)SetupDataNos.DATA_NO_MG_MOUSE_V20, *((byte*)pDat + 321046));		// YT－マウス新タイプ
            str = GetStringUtf8((byte*)pDat + 321052, 33);
            propRec.SetValue((int)SetupDataNos.DATA_NO_ANNOUNCE_VELOCITY_SH, str);	// 速度表の開始部データ
            str = GetStringUtf8((byte*)pDat + 321088, 33);
            propRec.SetValue((int)SetupDataNos.DATA_NO_ANNOUNCE_VELOCITY_END, str);	// 速度表の前部データ
            for (int set_no = 0; set_no < 192; set_no++)
            {
                // These read +338 and +372 of the same 392-byte records. H_LIMIT is the byte just
                // before ALARM_NAME (423 = 457 - 34 for record 0). L_LIMIT is the byte right after
                // the 33-byte ALARM_NAME at 424–456.
                propRec.SetValue((int)SetupDataNos.DATA_NO_MG_MOUSE_H_LIMIT, set_no, *((byte*)pDat + 457 - 34 + (set_no * 392)));		// YT－マウス変換待ちライン
                propRec.SetValue((int)SetupDataNos.DATA_NO_MG_MOUSE_L_LIMIT, set_no, *((byte*)pDat + 457 + (set_no * 392)));		// YT－マウス変換待ちライン
            }

            // 82210 is the free byte between the voice-synthesis settings at 82204–82209 and the
            // DC offsets at 82212.
            propRec.SetValue((int)SetupDataNos.DATA_NO_MG_M_ALL_LIMIT, *((byte*)pDat + 82210));		// 全段階表示の最大段階数

            // 通過音声
            for (int set_no = 0; set_no < 16; set_no++)
            {
                // 16 pass-message records of 56 bytes are anchored at 300828 + set_no × 56. Each
                // has a 49-byte message 52 bytes before the anchor and a UInt16 frequency at the
                // anchor. Record 0 spans 300776–300831, and the 16 records end at 301672.
                str = GetStringUtf8((byte*)pDat + 300828 - 52 + (set_no * 56), 49);
                propRec.SetValue((int)SetupDataNos.DATA_NO_PASS_MESSAGE_USER_MESSAGE, set_no, str);
                propRec.SetValue((int)SetupDataNos.DATA_NO_PASS_MESSAGE_USER_FRQ, set_no, *((UInt16*)((byte*)pDat + 300828 + (set_no * 56))));
            }

            // 479773 is the last byte of the option run that starts at 479764.
            propRec.SetValue((int)SetupDataNos.DATA_NO_MG_M_PASS, *((byte*)pDat + 479773));		// 通過音声スキップ

            // Eight base sensitivity bytes sit at 322504–322511, after the pitch UInt16 at 322498.
            for (int set_no = 0; set_no < 8; set_no++)
            {
                propRec.SetValue((int)SetupDataNos.DATA_NO_CABRATE_BASE_SENSITIVITY, set_no, *((byte*)pDat + 322504 + (set_no * 1)));
            }

            // 320273 is the byte right after the 33-byte label at 320240.
            propRec.SetValue((int)SetupDataNos.DATA_NO_NON_SYMMETRIC_EN, *((byte*)pDat + 320273));		// 導電率方向ＮＧ検出スキップ

            propRec.SetValue((int)SetupDataNos.DATA_NO_MG_CM_0_E, *((byte*)pDat + 300641));
            // 77153 is the byte after MOUSE_LIMIT, in the gap before DEF_PWM.
            propRec.SetValue((int)SetupDataNos.DATA_NO_MG_M_USER_ADJUST_V20, *((byte*)pDat + 77153));

            // This fills the 49-byte message slot at +4 of each user voice record, 82224 + set_no
            // × 568, which the gain loop skipped.
            for (int set_no = 0; set_no < 128; set_no++)
            {
                str = GetStringUtf8((byte*)pDat + 82224 + (set_no * 568), 49);
                propRec.SetValue((int)SetupDataNos.DATA_NO_USP_MESSAGE, set_no, str);
            }

            // This is the same +4 message slot for the pre-correction records that start at
            // 227636.
            for (int set_no = 0; set_no < 128; set_no++)
            {
                str = GetStringUtf8((byte*)pDat + 227640 + (set_no * 568), 49);
                propRec.SetValue((int)SetupDataNos.DATA_NO_CORE_MESSAGE, set_no, str);
            }

            for (int set_no = 0; set_no < 5; set_no++)
            {
                // Five 652-byte calibration message records are anchored at 316732 + set_no × 652.
                // Each has five single bytes at -268..-264, a 256-byte filename at -256, the
                // message at the anchor and two 64-byte keys at +256 and +320. Record 0 starts at
                // 316464, right after the eight user strings. Record 4's second key ends just
                // before 319724.
                str = GetStringUtf8((byte*)pDat + 316732 + (set_no * 652) - 256, 256);	//	ファイル名
                propRec.SetValue((int)SetupDataNos.DATA_NO_CABRATE_MESSAGE_FILENAME, set_no, str);
                str = GetStringUtf8((byte*)pDat + 316732 + (set_no * 652), 256);	//	確認メッセージ
                propRec.SetValue((int)SetupDataNos.DATA_NO_CABRATE_MESSAGE, set_no, str);
                str = GetStringUtf8((byte*)pDat + 316732 + (set_no * 652) + 256, 64);
                propRec.SetValue((int)SetupDataNos.DATA_NO_CABRATE_MESSAGE_KEY1, set_no, str);	//	キー番号１
                str = GetStringUtf8((byte*)pDat + 316732 + (set_no * 652) + 320, 64);
                propRec.SetValue((int)SetupDataNos.DATA_NO_CABRATE_MESSAGE_KEY2, set_no, str);	//	キー番号２
                propRec.SetValue((int)SetupDataNos.DATA_NO_CABRATE_MESSAGE_SEARCHGAIN, set_no, *((byte*)pDat + 316732 + (set_no * 652) - 268));	//	探査ゲイン
                propRec.SetValue((int)SetupDataNos.DATA_NO_CABRATE_MESSAGE_THRESHOLD, set_no, *((byte*)pDat + 316732 + (set_no * 652) - 267));	//	閾値
                propRec.SetValue((int)SetupDataNos.DATA_NO_CABRATE_MESSAGE_TESTNORMAL, set_no, *((byte*)pDat + 316732 + (set_no * 652) - 266));	//	テストＥＶ基準値
                propRec.SetValue((int)SetupDataNos.DATA_NO_CABRATE_MESSAGE_TONE, set_no, *((byte*)pDat + 316732 + (set_no * 652) - 265));	//	出力音色
                propRec.SetValue((int)SetupDataNos.DATA_NO_CABRATE_MESSAGE_OPTION, set_no, *((byte*)pDat + 316732 + (set_no * 652) - 264));
            }

            // Eight code bytes sit at 479776–479783, after the mode byte at 479774.
            for (int set_no = 0; set_no < 8; set_no++)
            {
                propRec.SetValue((int)SetupDataNos.DATA_NO_SC_COD, set_no, *((byte*)pDat + 479776 + (set_no * 1)));		// フォーカス初期コード
            }

            // These mode bytes come from three separate areas: 479774, 308610 and 479852–479854.
            // The last three, with the two bytes at 479844–479845, lie inside the 16 bytes covered
            // by the second check value.
            propRec.SetValue((int)SetupDataNos.DATA_NO_SC_COD_MODE, *((byte*)pDat + 479774));		// フォーカス初期コード　モード
            propRec.SetValue((int)SetupDataNos.DATA_NO_SC_COD_MODE2, *((byte*)pDat + 308610));		// フォーカス初期コード　モード２
            propRec.SetValue((int)SetupDataNos.DATA_NO_SC_COD_MODE3, *((byte*)pDat + 479852));		// フォーカス初期コード　モード３
            propRec.SetValue((int)SetupDataNos.DATA_NO_SC_COD_MODE4, *((byte*)pDat + 479853));		// フォーカス初期コード　モード４
            propRec.SetValue((int)SetupDataNos.DATA_NO_SC_COD_MODE5, *((byte*)pDat + 479854));		// フォーカス初期コード　モード５
            propRec.SetValue((int)SetupDataNos.DATA_NO_INISENDEF, *((byte*)pDat + 479844));		// 送信電流初期化
            propRec.SetValue((int)SetupDataNos.DATA_NO_INISENDTYPE, *((byte*)pDat + 479845));		// 送信状態初期化

            // 309360 follows the two CM correction UInt16 values at 309356–309359.
            propRec.SetValue((int)SetupDataNos.DATA_NO_LSH_CALI_STARTUP_CORE, *((byte*)pDat + 309360));	// 校正開始アナウンス

            propRec.SetValue((int)SetupDataNos.DATA_NO_MULTI_SCALE_UP, *((byte*)pDat + 319725));		// マルチスケール増加

            propRec.SetValue((int)SetupDataNos.DATA_NO_SUBBARIA_DATABK_INIT, *((byte*)pDat + 77154));		// サブData初期化BK
            // Reaching here means both check values matched. Values are stored as read, with no
            // range check in this method.
            return RESULT_NORMAL;
        }

        //---------------------------------------------------------------------//
        /// <summary>
        /// setup.dat用のファイル読み込みと、書き込みのチェック
        /// </summary>
        /// <returns>0x0 / 報知ID</returns>
        unsafe protected override int ValidSetupFileBin(byte* pFileBuf, int dwFileLen)
        {
            // Runs two base-class checks in order: the version word at offset 4 through
            // CheckVerBin, then the length through CheckSizeBin. It returns the first result other
            // than RESULT_NORMAL after logging it. Because the version is checked first, a buffer
            // failing both reports the version result. Unlike ValidSetupFileBinCsv, this method
            // does not examine the type byte at offset 8.
            int ret = CheckVerBin(*(UInt16*)(pFileBuf + 4));
            if (RESULT_NORMAL != ret)
            {
                // ToString("X2") pads to at least two hex digits, so a full word such as 0xF7FE
                // prints as F7FE.
                AppLog.WriteOld("File Version Error!::3671 0x" + (*(UInt16*)(pFileBuf + 4)).ToString("X2"));
                return ret;
            }
            // ファイルサイズのチェック
            ret = CheckSizeBin(dwFileLen);
            if (RESULT_NORMAL != ret)
            {
                AppLog.WriteOld("Size Error!:3679");
                return ret;
            }

            return RESULT_NORMAL;
        }

        /// <summary>
        /// setup.dat用リリースバージョン
        /// </summary>
        /// <returns></returns>
        protected override UInt16 GetSoftwareVersion()
        {
            // This release version word is written at offset 4 by SetupVerBin and compared against
            // file versions by ValidSetupFileBinCsv. CheckVerBinAll tests the same value as a
            // literal, so the two values need to stay equal.
            return (UInt16)0xF7FE;
        }

        /// <summary>
        /// setup.dat用ファイルサイズ
        /// </summary>
        protected override int GetFileSizeNx4()
        {
            // This total is also tested as a literal by CheckSizeBinAll. The last field LoadBinNx
            // reads is the check value at 479860–479861, so 479862–479863 are never read.
            return 479864;
        }

        /// <summary>
        /// setup.dat用バージョン設定
        /// </summary>
        unsafe protected override int SetupVerBin(void* pDat)
        {
            // Writes the version into the buffer: the word from GetSoftwareVersion at offset 4,
            // and at offset 6 the sum of its low and high bytes as Int16. For 0xF7FE that is 0xFE
            // + 0xF7 = 254 + 247 = 501 (0x01F5). Offset 6 is the word LoadBinNx stores as
            // DATA_NO_County_Code. Bytes 4–7 lie inside the range covered by the first check
            // value, which this method does not update.
            UInt16 VerRel = GetSoftwareVersion();
            *(UInt16*)((byte*)pDat + 4) = VerRel;//リリース
            *(Int16*)((byte*)pDat + 6) = (Int16)((VerRel & 0x00FF) + ((VerRel & 0xFF00) >> 8));
            return RESULT_NORMAL;
        }

        //---------------------------------------------------------------------//
        /// <summary>
        /// データベース用CSVのサイズ、バージョンチェック
        /// </summary>
        /// <remarks></remarks>
        /// <returns></returns>
        unsafe protected override int ValidSetupFileBinCsv(byte* pFileBuf, int dwFileLen)
        {
            // Accepts only type bytes 29, 30 and 31 at offset 8 and returns RESULT_NG_TYPE for any
            // other, without logging. For an accepted type, version and length are checked only
            // when the version word is at least GetSoftwareVersion(). CheckVerBinAll then requires
            // exactly 0xF7FE and CheckSizeBinAll exactly 479864. A lower version word returns
            // RESULT_NORMAL whatever the length.
            int rtn;

            int type_val = *(pFileBuf + 8);
            switch (type_val)
            {
                case 29:
                case 30:
                case 31:
                    {
                        UInt16 Version = *(UInt16*)(pFileBuf + 4);
                        UInt16 Software = GetSoftwareVersion();
                        // ●リリースバージョンよりが小さい場合はチェック
                        if (Software <= Version)
                        {
                            // Example: 0xF7FE with length 479864 passes both tests. 0xF7FF enters
                            // this branch and fails with RESULT_NOMATCH_VERSION. 0x1234 skips the
                            // branch and passes.
                            rtn = CheckVerBinAll(Version);
                            // ファイルバージョンのチェック
                            if (RESULT_NORMAL != rtn)
                            {
                                AppLog.WriteOld("File Version Error!::3714 0x" + (*(UInt16*)(pFileBuf + 4)).ToString("X2"));
                                return rtn;
                            }
                            // ファイルサイズのチェック
                            rtn = CheckSizeBinAll(dwFileLen);
                            if (RESULT_NORMAL != rtn)
                            {
                                AppLog.WriteOld("Size Error!:3722");
                                return rtn;
                            }
                        }
                    }
                    break;
                default:
                    return RESULT_NG_TYPE;
            }

            return RESULT_NORMAL;
        }

        /// <summary>
        /// setup.dat用バージョンチェック
        /// </summary>
        protected virtual int CheckVerBinAll(UInt16 fileVersion)
        {
            // This method is virtual, so a derived class can accept other versions. Here only
            // 0xF7FE gives RESULT_NORMAL, and every other word yields RESULT_NOMATCH_VERSION. The
            // caller writes the log line.
            int ret;

            if (fileVersion == 0xF7FE)
            {
                ret = RESULT_NORMAL;
            }
            else
            {
                ret = RESULT_NOMATCH_VERSION;
            }

            return ret;
        }

        /// <summary>
        /// setup.dat用サイズチェック
        /// </summary>
        protected virtual int CheckSizeBinAll(int len)
        {
            // This method is virtual. Only an exact match passes, so 479863 and 479865 both yield
            // RESULT_NOMATCH_FILE_SIZE. The literal equals the value GetFileSizeNx4 returns.
            int ret;

            if (len == 479864)
            {
                ret = RESULT_NORMAL;
            }
            else
            {
                ret = RESULT_NOMATCH_FILE_SIZE;
            }

            return ret;
        }


        #endregion
    }
}
