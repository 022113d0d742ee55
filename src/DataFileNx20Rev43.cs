/*
 * Extends the 4.2x handler with the 4.3x layout, which adds the ONVIF event-recording byte inside
 * a second checksummed area of 8 bytes. Load, save and CSV load each call the 4.2x code first,
 * return its failure code unchanged, and then handle area 2. On load, the file is rejected with
 * ReadFileInvalidFile when a freshly computed area-2 sum differs from the stored one. On save, the
 * byte is written before that sum is recomputed. The validation overrides accept the 4.3x version
 * and size and pass any other value to the 4.2x checks.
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
    /// NX20-43x Setup data file processing class
    /// </summary>
    public class DataFileNx20Rev43 : DataFileNx20Rev42
    {
        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public DataFileNx20Rev43() : base()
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
            // The 4.2x loader runs first, so the subnet-only flag and older fields are already
            // stored in propRec when area 2 is checked.
            int nRet = base.LoadBinNx(pDat, nFileSize, propRec);
            if (ConstantData.ReadFileSuccess != nRet)
            {
                return nRet;
            }

            //sEventOnvif.bEveRecExtend
            //Are the check sums of area 2 the same?
            ushort sumValue = SETUP_SumValue((byte*)pDat + ConstantDataNx20V4x.OFFSET_CPSMEMORY_NX_UIVNTEVERECEXTEND, 8);
            // Area 2 is the 8 bytes starting at the event-recording byte. Their SETUP_SumValue
            // must equal the 16-bit word at OFFSET_CPSMEMORY_NX_CKSUM_BAD_AREA2. Changing any of
            // those bytes without resaving makes this load fail.
            ushort cksum = *((ushort*)(((sbyte*)pDat) + ConstantDataNx20V4x.OFFSET_CPSMEMORY_NX_CKSUM_BAD_AREA2));
            if (sumValue != cksum)
            {
                AppLog.WriteOld(string.Format(
                                    null,
                                    "CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]",
                                    74,//DataFileCtrlNx.cs
                                    sumValue,
                                    cksum));
                // On a mismatch, the event-recording property is left unset and
                // ReadFileInvalidFile is returned, even though the older fields have already been
                // stored in propRec.
                return (ConstantData.ReadFileInvalidFile);
            }
            //Set up sEventOnvif.bEveRecExtend
            int bEveRecExtend = *(((byte*)pDat) + ConstantDataNx20V4x.OFFSET_CPSMEMORY_NX_UIVNTEVERECEXTEND);
            // The byte is read unsigned, so the stored value lies in 0 to 255.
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
            // This runs after the 4.2x save, which has already written the magic code, the
            // subnet-only flag and the area-1 checksum. This override then writes the magic code
            // again and touches only area 2.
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
            // The value keeps only its low 8 bits when cast to sbyte. A value of 255 is stored as
            // 0xFF and reads back as 255, because loading reads the byte unsigned.
            propRec.GetValue(ConstantDataNx20V4x.RECPROP_KEY_CPS_EVE_EVERECEXTEND, out nValue);
            // pArea2 marks the start of the 8-byte area. The byte is written there before the sum
            // is taken, so the area-2 checksum covers the new value. This override leaves the
            // area-1 checksum as the 4.2x save computed it.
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
            // The 4.2x and older entries are appended first, and a failure there is returned
            // before area 2 is examined.
            int nRet = base.LoadBinCsvNx(pDat, nFileSize, ref recProp, model);
            if (ConstantData.ReadFileSuccess != nRet)
            {
                return nRet;
            }

            //sEventOnvif.bEveRecExtend
            //Detect the version I.
            if (ConstantDataNx20V4x.VERSION_NX4_V43X_CSV >= *((ushort*)(((sbyte*)pDat) + ConstantDataNx20V4x.OFFSET_CPSMEMORY_NX_VER)))
            {
                //Are the check sums of area 2 the same?
                ushort sumValue = SETUP_SumValue((byte*)pDat + ConstantDataNx20V4x.OFFSET_CPSMEMORY_NX_UIVNTEVERECEXTEND, 8);
                // This block runs when the file's version word is not greater than
                // VERSION_NX4_V43X_CSV, and it applies the same area-2 check as LoadBinNx. A bad
                // sum therefore aborts the whole CSV load with ReadFileInvalidFile after the older
                // entries have already been appended.
                ushort cksum = *((ushort*)(((sbyte*)pDat) + ConstantDataNx20V4x.OFFSET_CPSMEMORY_NX_CKSUM_BAD_AREA2));
                if (sumValue != cksum)
                {
                    AppLog.WriteOld(string.Format(
                                        null,
                                        "CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]",
                                        349,//DataFileCtrlNx.cs
                                        sumValue,
                                        cksum));
                    return (ConstantData.ReadFileInvalidFile);
                }

                // A RecPropertiesNx2V43x instance, initialised with InitFuncs(true), converts the
                // raw event-recording byte to display text.
                RecPropertiesNx2V43x propties = new RecPropertiesNx2V43x();
                propties.InitFuncs(true);
                strValue = null;
                if (0 != propties.GetString(
                    ConstantDataNx20V4x.RECPROP_KEY_CPS_EVE_EVERECEXTEND,
                    (int)*(((byte*)pDat) + ConstantDataNx20V4x.OFFSET_CPSMEMORY_NX_UIVNTEVERECEXTEND),
                    out strValue))
                {
                    // A non-zero GetString result still produces an entry, with an empty value.
                    strValue = string.Empty;
                }
                using (RecStructData tRec = new RecStructData(ConstantDataNx20V4x.GUI_NAME_CPS_EVE_EVERECEXTEND, strValue, ConstantData.AcGuiTab4, ConstantData.AcGuiTab4EventOnvifGrp, 6050002, 6040393, -1, -1))
                {
                    // One entry for the event-recording byte is appended after those added by the
                    // older revisions.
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
            // The flow matches the 4.2x override: the version is checked first through
            // CheckVerBin, then the length through CheckSizeBin. CheckSizeBin, as shown in
            // DataFileNx300, now compares against NX20_V43X_FILE_SIZE through GetFileSizeNx4.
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
            // Raising this value moves both the cut-off in ValidSetupFileBinCsv and the version
            // that SetupVerBin stamps on save.
            return (ConstantDataNx20V4x.VERSION_NX4_V43X_CSV);
        }
        #endregion GetSoftwareVersion

        #region GetFileSizeNx4
        /// <summary>
        /// Get the file size of NX format.
        /// </summary>
        /// <returns></returns>
        protected override int GetFileSizeNx4()
        {
            // A 4.3x file must be exactly this long to pass CheckSizeBin.
            return (ConstantDataNx20V4x.NX20_V43X_FILE_SIZE);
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
            // The stamping is the same as in the 4.2x override but uses the 4.3x version. The
            // second field holds the low byte plus the high byte, so 0x0304 gives 4 + 3 = 7.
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
            // The product byte is compared as a signed byte against FLAG_NX_CPS. A mismatch
            // returns E_SETUP_FILE_TYPE without logging.
            int nRet;
            //NX
            if (ConstantDataNx20V4x.FLAG_NX_CPS != *(((sbyte*)pFileBuf) + ConstantDataNx20V4x.OFFSET_CPSMEMORY_NX_PRODUCT))
            {
                return (DataFileCtrl.E_SETUP_FILE_TYPE);
            }

            //Version
            ushort uiVer = *((ushort*)(((sbyte*)pFileBuf) + ConstantDataNx20V4x.OFFSET_CPSMEMORY_NX_VER));
            // Files older than 4.3x pass immediately, with no version or size check. A 4.3x or
            // newer file continues to the checks below.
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
            // Only VERSION_NX4_V43X_CSV is accepted here. Any other value goes to the 4.2x
            // override, which accepts 4.2x or passes the value further up. A 4.2x version, for
            // example, fails here and succeeds one level up.
            if (ConstantDataNx20V4x.VERSION_NX4_V43X_CSV != fileVersion)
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
            // An exact 4.3x length succeeds here. Any other length falls through to the 4.2x size
            // check and beyond.
            if (ConstantDataNx20V4x.NX20_V43X_FILE_SIZE != len)
            {
                return base.CheckSizeBinAll(len);
            }

            return (ConstantData.ReadFileSuccess);
        }
        #endregion CheckSizeBinAll

        #endregion Method
    }
}
