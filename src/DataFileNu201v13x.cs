/*
 * NU201 Ver.13x reader type with no members of its own; DataFileNuEHLv13x supplies all behavior.
 */
using Lorvolin.Bus.AdminConsole.AcDocument;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// NU201用の読み込みクラス(Ver.13x)
    /// </summary>
    public class DataFileNu201v13x : DataFileNuEHLv13x
    {
        public DataFileNu201v13x()
            : base()
        {
        }
    }


}
