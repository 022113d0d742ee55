/*
 * Gives NU101 Ver.15x files their own reader type, with all behavior inherited unchanged from
 * DataFileNuEHLv15x.
 */
using Lorvolin.Bus.AdminConsole.AcDocument;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    ///  設定ファイル入出力クラスの定義(for NU101 Ver.15x))
    /// </summary>
    public class DataFileNu101v15x : DataFileNuEHLv15x
    {
        public DataFileNu101v15x()
            : base()
        {
        }
    }
}
