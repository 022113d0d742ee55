/*
 * NU300 Ver.15x reader type; all Ver.15x reading, writing and validation is inherited from
 * DataFileNuEHLv15x.
 */
using Lorvolin.Bus.AdminConsole.AcDocument;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// NU300v15用の読み込みクラス
    /// </summary>
    public class DataFileNu300v15x : DataFileNuEHLv15x
    {
        public DataFileNu300v15x()
            : base()
        {
        }
    }
}
