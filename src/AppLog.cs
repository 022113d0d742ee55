using System.Diagnostics;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// ログ出力
    /// </summary>
    public static class AppLog
    {
        /// <summary>
        /// 1 行を System.Diagnostics.Trace に書き込む
        /// </summary>
        /// <param name="message">メッセージ</param>
        public static void WriteOld(string message)
        {
            Trace.WriteLine(message);
        }
    }
}
