/*
 * NU300 reader type with no members of its own, taking all behavior from SetupFileLoader.
 */
using Lorvolin.Bus.AdminConsole.AcDocument;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// NU300用の読み込みクラス
    /// </summary>
    public class DataFileNu300v10x : SetupFileLoader
    {
        public DataFileNu300v10x()
            : base()
        {
        }
    }
}
