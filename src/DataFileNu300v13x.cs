/*
 * NU300 Ver.13x reader type; it adds nothing and uses DataFileNuEHLv13x as is.
 */
using Lorvolin.Bus.AdminConsole.AcDocument;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// NU300v13用の読み込みクラス
    /// </summary>
    public class DataFileNu300v13x : DataFileNuEHLv13x
    {
        public DataFileNu300v13x()
            : base()
        {
        }
    }
}
