/*
 * NU201 Ver.14x reader type that adds nothing and relies entirely on DataFileNuEHLv14x.
 */
using Lorvolin.Bus.AdminConsole.AcDocument;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// NU201用の読み込みクラス(Ver.14x)
    /// </summary>
    public class DataFileNu201v14x : DataFileNuEHLv14x
    {
        public DataFileNu201v14x()
            : base()
        {
        }
    }
}
