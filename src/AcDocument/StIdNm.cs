/*
 * Settings item IDs used as the first key part in RecProperties, numbered consecutively from 1053
 * to 1075, together with named aliases for some of them.
 */
namespace Lorvolin.Bus.AdminConsole.AcDocument
{
    /// <summary>
    /// 設定項目 ID（V13x 以降の追加項目）
    /// NU の設定ファイルクラスが同じオフセットに書く ID と同じ値。
    /// </summary>
    public enum StIdNm
    {
        ID_MBE_N24_SMAIN_MONI_BYTE = 1053,
        ID_MBE_N27_BYTE = 1054,
        ID_MBE_N27B2_BYTE = 1055,
        ID_MBE_N27B3_BYTE = 1056,
        ID_MBE_MONILIVE_BYTE = 1057,
        ID_MBE_MONILIVE_BYTE2 = 1058,
        ID_MBE_N21_B12 = 1059,
        ID_MBE_N30_B11 = 1060,
        ID_MBE_N13_B33 = 1061,
        ID_MBE_N19_SNAP_B23_03 = 1062,
        ID_MBE_N25_CMOS_PASSWORD = 1063,
        ID_MBE_N24_COMMONDISP_BYTE = 1064,
        ID_MBE_N29_CHANGEDISP_BYTE = 1065,
        ID_MBE_N33_LANBYTE = 1066,
        ID_MBE_N33B1_BYTE = 1067,
        ID_MBE_N33_PORTUSERNAME = 1068,
        ID_MBE_N33_PORTPASSWORD = 1069,
        ID_MBE_N29_LOGBYTE = 1070,
        ID_MBE_N34_MLT_AI_B0_BYTE = 1071,
        ID_MBE_N34_MLT_AI_B1_BYTE = 1072,
        ID_MBE_N34_MLT_AI_B2_BYTE = 1073,
        ID_MBE_N34_MLT_AI_B3_BYTE = 1074,
        ID_MLT_AI_CAM_BASE = 1075,
    }

    /// <summary>
    /// 設定項目 ID（V15x の追加項目、StIdNm と同じ値）
    /// </summary>
    public static class RecPropList
    {
        /// <summary>
        /// Each alias is cast from the enum so the two stay equal; for example,
        /// sMaintenance_bSetupErrDetect is 1070. Because these are const, the values are compiled
        /// into calling assemblies, which must be rebuilt if the values change.
        /// </summary>
        public const int sMaintenance_bSetupErrDetect = (int)StIdNm.ID_MBE_N29_LOGBYTE;
        public const int sMltAi_bWriteMode = (int)StIdNm.ID_MBE_N34_MLT_AI_B0_BYTE;
        public const int sMltAi_bPeriod_Human = (int)StIdNm.ID_MBE_N34_MLT_AI_B1_BYTE;
        public const int sMltAi_bPeriod_Vehicle = (int)StIdNm.ID_MBE_N34_MLT_AI_B2_BYTE;
        public const int sMltAi_bDel_Hour = (int)StIdNm.ID_MBE_N34_MLT_AI_B3_BYTE;
        public const int sMltAi_bCam = (int)StIdNm.ID_MLT_AI_CAM_BASE;
    }
}
