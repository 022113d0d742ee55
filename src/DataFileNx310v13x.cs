using Lorvolin.Bus.AdminConsole.AcDocument;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// クライアントソフト NX310 V1.3.0 ファイル処理クラス
    /// </summary>
    public class DataFileNx310v13x : DataFileNxAdlRev13
    {
    }
}
