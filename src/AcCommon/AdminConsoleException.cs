using System;

namespace Lorvolin.Bus.AdminConsole.AcCommon
{
    /// <summary>
    /// 管理コンソール例外（戻りコードを保持する）
    /// </summary>
    public class AdminConsoleException : Exception
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="errorCode">戻りコード</param>
        public AdminConsoleException(int errorCode)
            : base(string.Format("AdminConsole error 0x{0:X8} ({0:D})", errorCode))
        {
            ErrorCode = errorCode;
        }

        /// <summary>
        /// 戻りコード
        /// </summary>
        public int ErrorCode { get; }
    }
}
