/*
 * NU301 reader type that adds no members and takes all behavior from SetupFileLoader.
 */
using Lorvolin.Bus.AdminConsole.AcDocument;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// NU301用の読み込みクラス
    /// </summary>
    public class DataFileNu301v10x : SetupFileLoader
    {
        public DataFileNu301v10x()
            : base()
        {
        }
    }
}
