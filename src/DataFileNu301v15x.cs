/*
 * NU301 Ver.15x reader type; it inherits all Ver.15x handling from DataFileNuEHLv15x unchanged.
 */
using Lorvolin.Bus.AdminConsole.AcDocument;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// NU301用の読み込みクラス
    /// </summary>
    public class DataFileNu301v15x : DataFileNuEHLv15x
    {
        public DataFileNu301v15x()
            : base()
        {
        }
    }
}
