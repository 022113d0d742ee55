/*
 * Gives NU201 Ver.100 files their own reader type; every load, save and check comes from
 * SetupFileLoader.
 */
using Lorvolin.Bus.AdminConsole.AcDocument;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// NU201用の読み込みクラス(Ver.100)
    /// </summary>
    public class DataFileNu201v10x : SetupFileLoader
    {
        public DataFileNu201v10x()
            : base()
        {
        }
    }
}
