/*
 * Subclasses DataFileNx40v10x without adding any members, so it loads and saves exactly as its
 * base does.
 */
using System.Windows.Forms;
using Lorvolin.Bus.AdminConsole.AcDocument;

namespace Lorvolin.Bus.AdminConsole.AcFileIO {
    public class DataFileNx40v11x : DataFileNx40v10x {
        #region ### Constructor ###
        public DataFileNx40v11x() {
        }
        #endregion
    }
}
