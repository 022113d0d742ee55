/*
 * Recognizes one data layout by its exact length, returning a fixed value and setting the model
 * tag on a match.
 */
using System.Collections.Generic;

namespace Lorvolin.Bus.AdminConsole.AcFileIO {
    public abstract class DataFileCtrlEuEHL : DataFileCtrlNuEHL {
        protected List<RecStructData> m_fRecPropNx4 = null;

        public DataFileCtrlEuEHL() {
        }

        protected override ushort CheckSizeBinNx4(int len, ref string model) {
            // For any length other than 122900, the method returns ushort.MaxValue and leaves
            // model unchanged.
            ushort ret = ushort.MaxValue;
            if(122900 == len) {
                ret = 63743;
                model = "EUEHL";
            }
            return ret;
        }
    }
}
