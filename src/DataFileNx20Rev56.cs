/*
 * Extends the 5.0x handler with the 5.6x layout, which adds one byte: the maintenance
 * setup-error-detect flag. Every override runs the 5.0x code first and returns its failure code
 * unchanged. On save, the magic code and the flag are written, and then the area-1 checksum over
 * bytes 0 up to its own offset is recomputed last. That replaces the checksum the 4.2x save wrote
 * earlier in the chain. Validation accepts exactly the 5.6x version and a length of
 * NX20_V56X_FILE_SIZE_CSV, and passes other values to the 5.0x checks.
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
    /// NX20-56x Setup data file processing class
    /// </summary>
    public class DataFileNx20Rev56 : DataFileNx20Rev50
    {
        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public DataFileNx20Rev56() : base()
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
            // The whole chain down to the 4.2x loader runs first, including both area-2 checks.
            // Any failure there means this field is never read.
            int nRet = base.LoadBinNx(pDat, nFileSize, propRec);
            if (ConstantData.ReadFileSuccess != nRet)
            {
                return nRet;
            }

            //sMaintenance.bSetupErrDetect

            //Set up sMaintenance.bSetupErrDetect
            int bSetupErrDetect = *(((byte*)pDat) + ConstantDataNx20V4x.OFFSET_CPSMEMORY_NX_BSETUPERRDETECT);
            // The byte is read unsigned, so the stored property lies in 0 to 255.
            propRec.SetValue(ConstantDataNx20V4x.RECPROP_KEY_CPS_MAINT_SETUPERRDETECT, bSetupErrDetect);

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
            // When this returns success, the chain has written all older fields, the area-2 sum
            // and the first area-1 checksum.
            int nRet = base.SaveBinNx(pDat, nFileSize, propRec);
            if (ConstantData.ReadFileSuccess != nRet)
            {
                return nRet;
            }

            //Magic Code
            *(int*)pDat = ConstantData.NX_MAGIC_CODE;
            //Set up sMaintenance.bSetupErrDetect
            int nValue;
            // The magic code just above is rewritten at offset 0. The property is then narrowed to
            // its low 8 bits, so 2 stays 0x02 and 258 also becomes 0x02.
            propRec.GetValue(ConstantDataNx20V4x.RECPROP_KEY_CPS_MAINT_SETUPERRDETECT, out nValue);
            *(((sbyte*)pDat) + ConstantDataNx20V4x.OFFSET_CPSMEMORY_NX_BSETUPERRDETECT) = (sbyte)nValue;
            //Set up SETUP_CPSMEMORY_NX.uCksumBad
            *((ushort*)(((sbyte*)pDat) + ConstantDataNx20V4x.OFFSET_CPSMEMORY_NX_CKSUM_BAD)) = SETUP_SumValue((byte*)pDat, ConstantDataNx20V4x.OFFSET_CPSMEMORY_NX_CKSUM_BAD);

            // The area-1 sum just above starts at offset 0 and stops before the checksum field. It
            // is taken after every write in this method, so it includes those writes when they
            // fall in that range. Computing it before the flag write would leave the sum out of
            // date for that byte.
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
            // Older entries, including those added by the 4.3x and 5.0x overrides, are appended
            // first.
            int nRet = base.LoadBinCsvNx(pDat, nFileSize, ref recProp, model);
            if (ConstantData.ReadFileSuccess != nRet)
            {
                return nRet;
            }

            //sMaintenance.bSetupErrDetect
            //Detect the version I.
            if (ConstantDataNx20V4x.VERSION_NX4_V56X_CSV >= *((ushort*)(((sbyte*)pDat) + ConstantDataNx20V4x.OFFSET_CPSMEMORY_NX_VER)))
            {
                // This block runs when the stored version word is not greater than
                // VERSION_NX4_V56X_CSV. Unlike the 4.3x and 5.0x blocks, it compares no checksum
                // before reading the byte.
                RecPropertiesNx2V56x nx2V56x = new RecPropertiesNx2V56x();
                nx2V56x.InitFuncs(true);
                strValue = null;
                // RecPropertiesNx2V56x, set up with InitFuncs(true), converts the flag byte to
                // text.
                if (0 != nx2V56x.GetString(
                    ConstantDataNx20V4x.RECPROP_KEY_CPS_MAINT_SETUPERRDETECT,
                    (int)*(((byte*)pDat) + ConstantDataNx20V4x.OFFSET_CPSMEMORY_NX_BSETUPERRDETECT),
                    out strValue))
                {
                    // A non-zero GetString result still appends an entry, with an empty value.
                    strValue = string.Empty;
                }
                // In the argument positions where Rev42 passes tab, group and item constants, this
                // entry takes fixed numbers. The last three arguments are -1.
                using (RecStructData tRec = new RecStructData(ConstantDataNx20V4x.GUI_NAME_CPS_MAINT_SETUPERRDETECT, strValue, 6010017, 6080026, 6080277, -1, -1, -1))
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
            // The version is checked first, then the size. CheckSizeBin compares the length with
            // GetFileSizeNx4, here NX20_V56X_FILE_SIZE_CSV, so this path refuses a file of any
            // other length.
            int ret;
            //Check the version.
            ret = CheckVerBin(*((ushort*)(((sbyte*)pFileBuf) + ConstantDataNx20V4x.OFFSET_CPSMEMORY_NX_VER)));
            if (ConstantData.ReadFileSuccess != ret)
            {
                AppLog.WriteOld(string.Format(
                                    null,
                                    "File Version Error!::{0:D} 0x{1:X2}",
                                    211,//DataFileCtrlNx.cs.
                                    *((ushort*)(((sbyte*)pFileBuf) + ConstantDataNx20V4x.OFFSET_CPSMEMORY_NX_VER))
                                    ));
                return (ret);
            }

            //Check the size.
            ret = CheckSizeBin(dwFileLen);
            if (ConstantData.ReadFileSuccess != ret)
            {
                AppLog.WriteOld("Size Error!:" + 219);//DataFileCtrlNx.cs.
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
            // SetupVerBin stamps this value on save, and ValidSetupFileBinCsv treats anything
            // below it as an older file that passes without checks.
            return (ConstantDataNx20V4x.VERSION_NX4_V56X_CSV);
        }
        #endregion GetSoftwareVersion

        #region GetFileSizeNx4
        /// <summary>
        /// Get the file size of NX format.
        /// </summary>
        /// <returns></returns>
        protected override int GetFileSizeNx4()
        {
            // This is the exact byte count a 5.6x file must have to pass CheckSizeBin.
            return (ConstantDataNx20V4x.NX20_V56X_FILE_SIZE_CSV);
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
            // The 5.6x version is written, and the second field gets its low byte plus its high
            // byte; 0x0506 would give 6 + 5 = 11.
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
            // The product byte is checked first: anything but FLAG_NX_CPS returns
            // E_SETUP_FILE_TYPE.
            int nRet;
            //NX
            if (ConstantDataNx20V4x.FLAG_NX_CPS != *(((sbyte*)pFileBuf) + ConstantDataNx20V4x.OFFSET_CPSMEMORY_NX_PRODUCT))
            {
                return (DataFileCtrl.E_SETUP_FILE_TYPE);
            }

            //Version
            ushort uiVer = *((ushort*)(((sbyte*)pFileBuf) + ConstantDataNx20V4x.OFFSET_CPSMEMORY_NX_VER));
            // Versions below 5.6x return success here. Only 5.6x or higher run the version and
            // size chains below.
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
                                    292,//DataFileCtrlNx.cs
                                    *((ushort*)(((sbyte*)pFileBuf) + ConstantDataNx20V4x.OFFSET_CPSMEMORY_NX_VER))
                                    ));
                return (nRet);
            }

            //Check the size.
            nRet = CheckSizeBinAll(dwFileLen);
            if (ConstantData.ReadFileSuccess != nRet)
            {
                AppLog.WriteOld("Size Error!:" + 300);//DataFileCtrlNx.cs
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
            // Exactly 5.6x succeeds here. Any other value descends through the 5.0x, 4.3x and 4.2x
            // overrides in that order before reaching their base class.
            if (ConstantDataNx20V4x.VERSION_NX4_V56X_CSV != fileVersion)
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
            // An exact 5.6x length succeeds here. Otherwise the 5.0x, 4.3x and 4.2x lengths are
            // tried in turn.
            if (ConstantDataNx20V4x.NX20_V56X_FILE_SIZE_CSV != len)
            {
                return base.CheckSizeBinAll(len);
            }

            return (ConstantData.ReadFileSuccess);
        }
        #endregion CheckSizeBinAll

        #endregion Method
    }
}
