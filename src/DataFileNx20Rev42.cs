/*
 * Extends the NX20 setup-file handler with the 4.2x layout, which adds one byte: the SNMP
 * subnet-only flag. Every load and save override calls its base first and returns any non-success
 * code unchanged, so each revision class adds only its own field on top of the inherited ones.
 * Saving writes the magic code and the flag byte, then writes the area-1 checksum last so that the
 * checksum covers the final bytes. Validation accepts a file whose version and size equal this
 * revision's constants and hands any other value to the inherited check. GetSoftwareVersion and
 * GetFileSizeNx4 supply those constants to the shared checks.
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
    /// NX20-42x Setup data file processing class
    /// </summary>
    public class DataFileNx20Rev42 : DataFileNx20v41x
    {
        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public DataFileNx20Rev42() : base()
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
            // The inherited loader fills every older field first. On failure its result code is
            // passed straight back, so no byte of this revision is read from a buffer the base did
            // not accept.
            int nRet = base.LoadBinNx(pDat, nFileSize, propRec);
            if (ConstantData.ReadFileSuccess != nRet)
            {
                return nRet;
            }

            //sNWSetup.sNwSnmp.bSubNetOnly

            //Set up sNWSetup.sNwSnmp.bSubNetOnly
            int bSubNetOnly = *(((byte*)pDat) + ConstantDataNx20V4x.OFFSET_CPS_NW_NW_SNMP_SUBNETONLY);
            // The byte is read through a byte pointer, so it is unsigned and the stored property
            // lies in 0 to 255. A stored 0x01 becomes 1.
            propRec.SetValue(ConstantDataNx20V4x.RECPROP_KEY_CPS_NW_NW_SNMP_SUBNETONLY, bSubNetOnly);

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
            // The base save writes all older fields before this override adds its own. A failure
            // code from the base is returned unchanged, and nothing below runs.
            int nRet = base.SaveBinNx(pDat, nFileSize, propRec);
            if (ConstantData.ReadFileSuccess != nRet)
            {
                return nRet;
            }

            //sNWSetup.sNwSnmp.bSubNetOnly

            //Magic Code
            *(int*)pDat = ConstantData.NX_MAGIC_CODE;
            //Set up sNWSetup.sNwSnmp.bSubNetOnly
            int nValue;
            // The magic code just above goes into the first four bytes before any checksum is
            // taken, because the sum below starts at offset 0 and must include it. The property is
            // narrowed to one byte on write and keeps only its low 8 bits: 1 stays 0x01 and 256
            // becomes 0x00.
            propRec.GetValue(ConstantDataNx20V4x.RECPROP_KEY_CPS_NW_NW_SNMP_SUBNETONLY, out nValue);
            *(((sbyte*)pDat) + ConstantDataNx20V4x.OFFSET_CPS_NW_NW_SNMP_SUBNETONLY) = (sbyte)nValue;
            //Set up SETUP_CPSMEMORY_NX.uCksumBad
            *((ushort*)(((sbyte*)pDat) + ConstantDataNx20V4x.OFFSET_CPSMEMORY_NX_CKSUM_BAD)) = SETUP_SumValue((byte*)pDat, ConstantDataNx20V4x.OFFSET_CPSMEMORY_NX_CKSUM_BAD);

            // The area-1 checksum just above is computed last, over bytes 0 up to its own offset.
            // It covers the magic code and every byte before the checksum field, and excludes the
            // field itself. SETUP_SumValue, as shown in DataFileNx300, sums the data in chunks of
            // at most 32768 bytes, folds the carries into 16 bits and returns the one's
            // complement. Any later write into that range would leave the stored sum out of date.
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
            // The inherited CSV loader appends the older fields to recProp first, so this field is
            // added after them.
            int nRet = base.LoadBinCsvNx(pDat, nFileSize, ref recProp, model);
            if (ConstantData.ReadFileSuccess != nRet)
            {
                return nRet;
            }

            //sNWSetup.sNwSnmp.bSubNetOnly
            //Detect the version I.
            if (ConstantDataNx20V4x.VERSION_NX4_V42X_CSV >= *((ushort*)(((sbyte*)pDat) + ConstantDataNx20V4x.OFFSET_CPSMEMORY_NX_VER)))
            {
                // This block runs only when the version word stored in the file is not greater
                // than VERSION_NX4_V42X_CSV. Suppose the constant were 0x0420: a file holding
                // 0x0410 or 0x0420 would get the entry, and one holding 0x0430 would not. A new
                // RecPropertiesNx2V42x is initialised with InitFuncs(true) before it is asked to
                // turn the raw byte into text.
                RecPropertiesNx2V42x nx2V42x = new RecPropertiesNx2V42x();
                nx2V42x.InitFuncs(true);
                strValue = null;
                if (0 != nx2V42x.GetString(
                    ConstantDataNx20V4x.RECPROP_KEY_CPS_NW_NW_SNMP_SUBNETONLY,
                    (int)*(((byte*)pDat) + ConstantDataNx20V4x.OFFSET_CPS_NW_NW_SNMP_SUBNETONLY),
                    out strValue))
                {
                    // A non-zero return from GetString counts as failure, but the entry is still
                    // added, with an empty value, rather than skipped.
                    strValue = string.Empty;
                }
                using (RecStructData tRec = new RecStructData(ConstantDataNx20V4x.GUI_NAME_CPS_NW_NW_SNMP_SUBNETONLY, strValue, ConstantData.AcGuiTab6, ConstantData.AcGuiTab6NetworkSnmpGrp, ConstantData.AcGuiTab6NetworkSnmpItemSubnetOnly, -1, -1, -1))
                {
                    // When the version block runs, each call appends exactly one entry for the
                    // flag.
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
            // The version check runs before the size check, so a file that fails both is logged
            // and rejected as a version error. CheckSizeBin, as shown in DataFileNx300, succeeds
            // only when the length equals GetFileSizeNx4, which this class sets to
            // NX20_V42X_FILE_SIZE.
            int ret;
            //Check the version.
            ret = CheckVerBin(*((ushort*)(((sbyte*)pFileBuf) + ConstantDataNx20V4x.OFFSET_CPSMEMORY_NX_VER)));
            if (ConstantData.ReadFileSuccess != ret)
            {
                // The version word is logged in hex with at least two digits. The integer before
                // it is a fixed number written into the message, not a value read from the file.
                AppLog.WriteOld(string.Format(
                                    null,
                                    "File Version Error!::{0:D} 0x{1:X2}",
                                    158,//DataFileCtrlNx.cs.
                                    *((ushort*)(((sbyte*)pFileBuf) + ConstantDataNx20V4x.OFFSET_CPSMEMORY_NX_VER))
                                    ));
                return (ret);
            }

            //Check the size.
            ret = CheckSizeBin(dwFileLen);
            if (ConstantData.ReadFileSuccess != ret)
            {
                AppLog.WriteOld("Size Error!:" + 166);//DataFileCtrlNx.cs.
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
            // SetupVerBin stamps this value when saving, and ValidSetupFileBinCsv uses it as the
            // cut-off for older files, so overriding it changes both.
            return (ConstantDataNx20V4x.VERSION_NX4_V42X_CSV);
        }
        #endregion GetSoftwareVersion

        #region GetFileSizeNx4
        /// <summary>
        /// Get the file size of NX format.
        /// </summary>
        /// <returns></returns>
        protected override int GetFileSizeNx4()
        {
            // CheckSizeBin compares the whole file length with this value, so a 4.2x file must be
            // exactly this many bytes long.
            return (ConstantDataNx20V4x.NX20_V42X_FILE_SIZE);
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
            // The version word is written at its header offset, and a second 16-bit field receives
            // the sum of the version's two bytes. A version of 0x0203 stores 0x02 + 0x03 = 5.
            // Because the version comes from the virtual GetSoftwareVersion, each subclass
            // inherits this stamping with its own number.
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
            // This path reads files of any supported revision. The product byte must equal
            // FLAG_NX_CPS, otherwise the call returns E_SETUP_FILE_TYPE before the version is
            // read.
            int nRet;
            //NX
            if (ConstantDataNx20V4x.FLAG_NX_CPS != *(((sbyte*)pFileBuf) + ConstantDataNx20V4x.OFFSET_CPSMEMORY_NX_PRODUCT))
            {
                return (DataFileCtrl.E_SETUP_FILE_TYPE);
            }

            //Version
            ushort uiVer = *((ushort*)(((sbyte*)pFileBuf) + ConstantDataNx20V4x.OFFSET_CPSMEMORY_NX_VER));
            // A file older than this class's version returns success at once, so its version and
            // size are not checked here. Only files of this version or newer reach the checks
            // below.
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
                                    199,//DataFileCtrlNx.cs
                                    *((ushort*)(((sbyte*)pFileBuf) + ConstantDataNx20V4x.OFFSET_CPSMEMORY_NX_VER))
                                    ));
                return (nRet);
            }

            //Check the size.
            nRet = CheckSizeBinAll(dwFileLen);
            // The size is checked only after the version has passed, through the revision chain in
            // CheckSizeBinAll.
            if (ConstantData.ReadFileSuccess != nRet)
            {
                AppLog.WriteOld("Size Error!:" + 207);//DataFileCtrlNx.cs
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
            // Each revision class accepts only its own version and passes any other value to its
            // base, so the chain is tried from the newest revision to the oldest. On a Rev42
            // instance, 4.2x succeeds here and every other value is judged by the base class.
            if (ConstantDataNx20V4x.VERSION_NX4_V42X_CSV != fileVersion)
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
            // This follows the same pattern as the version chain: an exact 4.2x length succeeds
            // here, and any other length goes to the base check. Version and size are matched
            // through separate chains, so a file can pass with one revision's version and another
            // revision's length.
            if (ConstantDataNx20V4x.NX20_V42X_FILE_SIZE != len)
            {
                return base.CheckSizeBinAll(len);
            }

            return (ConstantData.ReadFileSuccess);
        }
        #endregion CheckSizeBinAll

        #endregion Method
    }
}
