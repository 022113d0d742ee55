/*
 * Extends the 4.3x handler with the 5.0x format version and file size, and repeats the area-2
 * handling of the ONVIF event-recording byte on top of the 4.3x code it calls first. Each override
 * calls base before doing its own work, so the 4.3x checks and writes on area 2 run before the
 * identical ones here. Any failure code from the base is returned unchanged. Validation accepts
 * exactly the 5.0x version and a length of NX20_V50X_FILE_SIZE_CSV, and passes anything else to
 * the 4.3x checks.
 */
namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    #region Using Directives

    using Lorvolin.Bus.AdminConsole.AcDocument;
    using System;
    using System.Collections.Generic;
    using System.Text;

    #endregion

    /// <summary>
    /// NX20-50x Setup data file processing class
    /// </summary>
    public class DataFileNx20Rev50 : DataFileNx20Rev43
    {
        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public DataFileNx20Rev50() : base()
        {
        }
        #endregion

        #region Method

        #region LoadBinNx
        /// <summary>
        /// NX binary file date load
        /// </summary>
        /// <param name="pDat"></param>
        /// <param name="propRec"></param>
        /// <returns></returns>
        protected override unsafe int LoadBinNx(void* pDat, int nFileSize, RecProperties propRec)
        {
            // By the time the base returns success, the 4.3x loader has already compared the
            // area-2 sum and stored the event-recording byte.
            int nRet = base.LoadBinNx(pDat, nFileSize, propRec);
            if (ConstantData.ReadFileSuccess != nRet)
            {
                return nRet;
            }

            //sEventOnvif.bEveRecExtend
            //Are the check sums of area 2 the same?
            ushort sumValue = SETUP_SumValue((byte*)pDat + ConstantDataNx20V4x.OFFSET_CPSMEMORY_NX_UIVNTEVERECEXTEND, 8);
            // The area-2 sum over the 8 bytes starting at the event-recording offset is compared
            // again with the stored word. A mismatch here would already have failed in the 4.3x
            // loader.
            ushort cksum = *((ushort*)(((sbyte*)pDat) + ConstantDataNx20V4x.OFFSET_CPSMEMORY_NX_CKSUM_BAD_AREA2));
            if (sumValue != cksum)
            {
                AppLog.WriteOld(string.Format(
                                    null,
                                    "CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]",
                                    74,//DataFileCtrlNx.cs
                                    sumValue,
                                    cksum));
                // ReadFileInvalidFile is returned, and the fields stored earlier in the chain stay
                // set in propRec.
                return (ConstantData.ReadFileInvalidFile);
            }
            //Set up sEventOnvif.bEveRecExtend
            int bEveRecExtend = *(((byte*)pDat) + ConstantDataNx20V4x.OFFSET_CPSMEMORY_NX_UIVNTEVERECEXTEND);
            // The same unsigned byte, 0 to 255, is stored under the same key, so the 4.3x loader's
            // value is set again with the same number.
            propRec.SetValue(ConstantDataNx20V4x.RECPROP_KEY_CPS_EVE_EVERECEXTEND, bEveRecExtend);

            return (ConstantData.ReadFileSuccess);
        }
        #endregion LoadBinNx

        #region SaveBinNx
        /// <summary>
        /// NX binary file date save
        /// </summary>
        /// <param name="pDat"></param>
        /// <param name="propRec"></param>
        /// <returns></returns>
        protected override unsafe int SaveBinNx(void* pDat, int nFileSize, RecProperties propRec)
        {
            // Before this code runs, the 4.3x save has written the byte and the area-2 sum, and
            // the 4.2x save beneath it has written the area-1 checksum.
            int nRet = base.SaveBinNx(pDat, nFileSize, propRec);
            if (ConstantData.ReadFileSuccess != nRet)
            {
                return nRet;
            }

            //sEventOnvif.bEveRecExtend

            //Magic Code
            *(int*)pDat = ConstantData.NX_MAGIC_CODE;
            //Set up sEventOnvif.bEveRecExtend
            int nValue;
            // The magic code is written at offset 0, and then the low 8 bits of the property go
            // into area 2. A value of 300 (0x12C) would be stored as 0x2C.
            propRec.GetValue(ConstantDataNx20V4x.RECPROP_KEY_CPS_EVE_EVERECEXTEND, out nValue);
            // The area-2 sum is recomputed after the byte is written, so it matches what LoadBinNx
            // checks on the next read.
            void* pArea2 = (void*)(((sbyte*)pDat) + ConstantDataNx20V4x.OFFSET_CPSMEMORY_NX_UIVNTEVERECEXTEND);
            *((sbyte*)pArea2) = (sbyte)nValue;
            //Set up area 2.
            *((ushort*)(((sbyte*)pDat) + ConstantDataNx20V4x.OFFSET_CPSMEMORY_NX_CKSUM_BAD_AREA2)) = SETUP_SumValue((byte*)pArea2, 8);

            return (ConstantData.ReadFileSuccess);
        }
        #endregion SaveBinNx

        #region LoadBinCsvNx
        /// <summary>
        /// CSV load of NX binary file
        /// </summary>
        /// <param name="pDat"></param>
        /// <param name="recProp"></param>
        /// <returns></returns>
        protected override unsafe int LoadBinCsvNx(void* pDat, int nFileSize, ref List<RecStructData> recProp, string model)
        {
            string strValue = null;
            // Through the 4.3x override, the base CSV load may already have appended an entry for
            // the event-recording byte, when the file's version is at most 4.3x.
            int nRet = base.LoadBinCsvNx(pDat, nFileSize, ref recProp, model);
            if (ConstantData.ReadFileSuccess != nRet)
            {
                return nRet;
            }

            //sEventOnvif.bEveRecExtend
            //Detect the version I.
            if (ConstantDataNx20V4x.VERSION_NX4_V50X_CSV >= *((ushort*)(((sbyte*)pDat) + ConstantDataNx20V4x.OFFSET_CPSMEMORY_NX_VER)))
            {
                //Are the check sums of area 2 the same?
                ushort sumValue = SETUP_SumValue((byte*)pDat + ConstantDataNx20V4x.OFFSET_CPSMEMORY_NX_UIVNTEVERECEXTEND, 8);
                // This version block runs when the stored version word is not greater than
                // VERSION_NX4_V50X_CSV. It checks area 2 the same way LoadBinNx does before
                // reading the byte.
                ushort cksum = *((ushort*)(((sbyte*)pDat) + ConstantDataNx20V4x.OFFSET_CPSMEMORY_NX_CKSUM_BAD_AREA2));
                if (sumValue != cksum)
                {
                    AppLog.WriteOld(string.Format(
                                        null,
                                        "CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]",
                                        351,//DataFileCtrlNx.cs
                                        sumValue,
                                        cksum));
                    // A sum mismatch aborts the CSV load with ReadFileInvalidFile after the
                    // earlier entries have been added.
                    return (ConstantData.ReadFileInvalidFile);
                }

                // RecPropertiesNx2V50x, initialised with InitFuncs(true), turns the byte into
                // text. A non-zero return from GetString gives an empty value.
                RecPropertiesNx2V50x propties = new RecPropertiesNx2V50x();
                propties.InitFuncs(true);
                strValue = null;
                if (0 != propties.GetString(
                    ConstantDataNx20V4x.RECPROP_KEY_CPS_EVE_EVERECEXTEND,
                    (int)*(((byte*)pDat) + ConstantDataNx20V4x.OFFSET_CPSMEMORY_NX_UIVNTEVERECEXTEND),
                    out strValue))
                {
                    strValue = string.Empty;
                }
                // One entry is appended, with the same GUI name and fixed numeric arguments as the
                // 4.3x override uses.
                using (RecStructData tRec = new RecStructData(ConstantDataNx20V4x.GUI_NAME_CPS_EVE_EVERECEXTEND, strValue, ConstantData.AcGuiTab4, ConstantData.AcGuiTab4EventOnvifGrp, 6050002, 6040393, -1, -1))
                {
                    recProp.Add(tRec);
                }
            }
            return (ConstantData.ReadFileSuccess);
        }
        #endregion LoadBinCsvNx

        #region ValidSetupFileBin
        /// <summary>
        /// Verify the file header.
        /// </summary>
        /// <param name="pFileBuf"></param>
        /// <param name="dwFileLen"></param>
        /// <returns></returns>
        protected override unsafe int ValidSetupFileBin(byte* pFileBuf, int dwFileLen)
        {
            // CheckVerBin runs first, then CheckSizeBin, which through GetFileSizeNx4 requires a
            // length of NX20_V50X_FILE_SIZE_CSV bytes. The first check that fails is logged and
            // its code returned.
            int ret;
            //Check the version.
            ret = CheckVerBin(*((ushort*)(((sbyte*)pFileBuf) + ConstantDataNx20V4x.OFFSET_CPSMEMORY_NX_VER)));
            if (ConstantData.ReadFileSuccess != ret)
            {
                AppLog.WriteOld(string.Format(
                                    null,
                                    "File Version Error!::{0:D} 0x{1:X2}",
                                    157,//DataFileCtrlNx.cs.
                                    *((ushort*)(((sbyte*)pFileBuf) + ConstantDataNx20V4x.OFFSET_CPSMEMORY_NX_VER))
                                    ));
                return (ret);
            }

            //Check the size.
            ret = CheckSizeBin(dwFileLen);
            if (ConstantData.ReadFileSuccess != ret)
            {
                AppLog.WriteOld("Size Error!:" + 165);//DataFileCtrlNx.cs.
                return (ret);
            }

            return (ConstantData.ReadFileSuccess);
        }
        #endregion ValidSetupFileBin

        #region GetSoftwareVersion
        /// <summary>
        /// Get software version.
        /// </summary>
        /// <returns></returns>
        protected override ushort GetSoftwareVersion()
        {
            // SetupVerBin reads this value for the version stamped on save, and
            // ValidSetupFileBinCsv uses it as the cut-off below which files skip the checks.
            return (ConstantDataNx20V4x.VERSION_NX4_V50X_CSV);
        }
        #endregion GetSoftwareVersion

        #region GetFileSizeNx4
        /// <summary>
        /// Get the file size of NX format.
        /// </summary>
        /// <returns></returns>
        protected override int GetFileSizeNx4()
        {
            // This is the exact length CheckSizeBin requires for a 5.0x file.
            return (ConstantDataNx20V4x.NX20_V50X_FILE_SIZE_CSV);
        }
        #endregion GetFileSizeNx4

        #region SetupVerBin
        /// <summary>
        /// Set up the format version.
        /// </summary>
        /// <param name="pDat"></param>
        /// <returns></returns>
        protected override unsafe int SetupVerBin(void* pDat)
        {
            // The 5.0x version is stamped together with the sum of its two bytes; 0x0500 gives
            // 0x00 + 0x05 = 5. The sum always fits in 16 bits, since two bytes add up to at most
            // 510.
            ushort softVer = GetSoftwareVersion();
            *((ushort*)(((sbyte*)pDat) + ConstantDataNx20V4x.OFFSET_CPSMEMORY_NX_VER)) = softVer;
            //Upper 1 byte + Lower 1 byte
            *((short*)(((sbyte*)pDat) + ConstantDataNx20V4x.OFFSET_CPSMEMORY_NX_SIZE)) = (short)((softVer & 0x00FF) + (softVer >> 8));
            return (ConstantData.ReadFileSuccess);
        }
        #endregion SetupVerBin

        #region ValidSetupFileBinCsv
        /// <summary>
        /// Check the validity of all version files.
        /// </summary>
        /// <param name="pFileBuf"></param>
        /// <param name="dwFileLen"></param>
        /// <returns></returns>
        protected override unsafe int ValidSetupFileBinCsv(byte* pFileBuf, int dwFileLen)
        {
            // Only files whose product byte equals FLAG_NX_CPS go further. All others get
            // E_SETUP_FILE_TYPE.
            int nRet;
            //NX
            if (ConstantDataNx20V4x.FLAG_NX_CPS != *(((sbyte*)pFileBuf) + ConstantDataNx20V4x.OFFSET_CPSMEMORY_NX_PRODUCT))
            {
                return (DataFileCtrl.E_SETUP_FILE_TYPE);
            }

            //Version
            ushort uiVer = *((ushort*)(((sbyte*)pFileBuf) + ConstantDataNx20V4x.OFFSET_CPSMEMORY_NX_VER));
            // A version lower than 5.0x returns success right away. The 5.0x version, or a higher
            // one, is checked through CheckVerBinAll and CheckSizeBinAll.
            if (GetSoftwareVersion() > uiVer)
            {
                //The latest version is acceptable and the data are read.
                return (ConstantData.ReadFileSuccess);
            }
            
            //Check the version.
            nRet = CheckVerBinAll(uiVer);
            if (ConstantData.ReadFileSuccess != nRet)
            {
                AppLog.WriteOld(string.Format(
                                    null,
                                    "File Version Error!::{0:D} 0x{1:X2}",
                                    198,//DataFileCtrlNx.cs
                                    *((ushort*)(((sbyte*)pFileBuf) + ConstantDataNx20V4x.OFFSET_CPSMEMORY_NX_VER))
                                    ));
                return (nRet);
            }

            //Check the size.
            nRet = CheckSizeBinAll(dwFileLen);
            if (ConstantData.ReadFileSuccess != nRet)
            {
                AppLog.WriteOld("Size Error!:" + 206);//DataFileCtrlNx.cs
                return (nRet);
            }

            return (ConstantData.ReadFileSuccess);
        }
        #endregion ValidSetupFileBinCsv

        #region CheckVerBinAll
        /// <summary>
        /// Check the version of all version files.
        /// </summary>
        /// <param name="fileVersion"></param>
        /// <returns></returns>
        protected override int CheckVerBinAll(ushort fileVersion)
        {
            // Exactly 5.0x succeeds here. Other values go to the 4.3x override and on down the
            // chain, so a 4.2x value succeeds two levels up.
            if (ConstantDataNx20V4x.VERSION_NX4_V50X_CSV != fileVersion)
            {
                return base.CheckVerBinAll(fileVersion);
            }

            return (ConstantData.ReadFileSuccess);
        }
        #endregion CheckVerBinAll

        #region CheckSizeBinAll
        /// <summary>
        /// Check the size of all version files.
        /// </summary>
        /// <param name="len"></param>
        /// <returns></returns>
        protected override int CheckSizeBinAll(int len)
        {
            // An exact 5.0x length succeeds here. Other lengths go down the chain to the 4.3x and
            // 4.2x size checks.
            if (ConstantDataNx20V4x.NX20_V50X_FILE_SIZE_CSV != len)
            {
                return base.CheckSizeBinAll(len);
            }

            return (ConstantData.ReadFileSuccess);
        }
        #endregion CheckSizeBinAll

        #endregion Method
    }
}
