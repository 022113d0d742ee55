using Lorvolin.Bus.AdminConsole.AcDocument;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// クライアントソフト NX310 V1.0.x ファイル処理クラス
    /// </summary>
    public class DataFileNx310v10x : DataFileNxAdlRev10
    {
    }
}
