using Lorvolin.Bus.AdminConsole.AcDocument;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// クライアントソフト NX310 V1.2.0 ファイル処理クラス
    /// </summary>
    public class DataFileNx310v12x : DataFileNxAdlRev12
    {
    }
}
