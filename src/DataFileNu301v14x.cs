/*
 * NU301 Ver.14x reader type that adds nothing beyond what DataFileNuEHLv14x provides.
 */
using Lorvolin.Bus.AdminConsole.AcDocument;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// NU301用の読み込みクラス
    /// </summary>
    public class DataFileNu301v14x : DataFileNuEHLv14x
    {
        public DataFileNu301v14x()
            : base()
        {
        }
    }
}
