/*
 * NU300 Ver.14x reader type, inheriting every load, save and check from DataFileNuEHLv14x.
 */
using Lorvolin.Bus.AdminConsole.AcDocument;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// NU300v14用の読み込みクラス
    /// </summary>
    public class DataFileNu300v14x : DataFileNuEHLv14x
    {
        public DataFileNu300v14x()
            : base()
        {
        }
    }
}
