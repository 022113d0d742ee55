/*
 * NU201 Ver.15x reader type; the Ver.15x field handling and checks all come from DataFileNuEHLv15x
 * unchanged.
 */
using System.Windows.Forms;

using Lorvolin.Bus.AdminConsole.AcDocument;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// NU201用の読み込みクラス(Ver.15x)
    /// </summary>
    public class DataFileNu201v15x : DataFileNuEHLv15x
    {
        public DataFileNu201v15x()
            : base()
        {
        }
    }
}
