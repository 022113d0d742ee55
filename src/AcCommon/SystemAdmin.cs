/*
 * Device kinds and recorder models used by the name and version checks. ModelRecorder values count
 * up from 0 in declaration order, so HD300 is 5.
 */
namespace Lorvolin.Bus.AdminConsole.AcCommon.SystemAdmin
{
    /// <summary>
    /// 機器種別
    /// </summary>
    public enum eSaDeviceKinds
    {
        /// <summary>無効</summary>
        SADEVICE_INVALID = -1,
        /// <summary>レコーダー</summary>
        SADEVICE_RECORDER = 0,
        /// <summary>カメラ</summary>
        SADEVICE_CAMERA = 1,
        /// <summary>増設デバイス</summary>
        SADEVICE_DV = 2,

        /// <summary>レコーダー（別名）</summary>
        SaDeviceKinds_Recorder = SADEVICE_RECORDER,
        /// <summary>カメラ（別名）</summary>
        SaDeviceKinds_Camera = SADEVICE_CAMERA,
    }

    /// <summary>
    /// レコーダー機種
    /// </summary>
    public enum ModelRecorder
    {
        /// <summary>
        /// INVALID is rejected by both name lookups in DeviceInfoBasic.
        /// </summary>
        INVALID = -1,
        ND100 = 0,
        ND200,
        ND300,
        HD200,
        HD250,
        HD300,
        HD310,
        HD350,
        HD400,
        HD450,
    }
}
