using Lorvolin.Bus.AdminConsole.AcDocument;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// クライアントソフト NX310 V1.1.0 ファイル処理クラス
    /// </summary>
    public class DataFileNx310v11x : DataFileNxAdlRev11
    {
    }
}
