/*
 * NU301 Ver.13x reader type with no members of its own; DataFileNuEHLv13x does all the work.
 */
using Lorvolin.Bus.AdminConsole.AcDocument;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// NU301v13x用の読み込みクラス
    /// </summary>
    public class DataFileNu301v13x : DataFileNuEHLv13x
    {
        public DataFileNu301v13x()
            : base()
        {
        }
    }
}
