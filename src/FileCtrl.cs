using System;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// ファイル制御基底クラス
    /// 戻りコードはクラス部と詳細部を一つの値にまとめたもの（クラス部 * 10000 + 詳細部）。
    /// クラス部・詳細部とも 3000 の場合が成功。
    /// </summary>
    public class FileCtrl
    {
        /// <summary>
        /// クラス部の桁
        /// </summary>
        private const int DLL_RET_CLASS_BASE = 10000;

        /// <summary>
        /// 成功コード（クラス部・詳細部）
        /// </summary>
        private const int DLL_RET_SUCCESS = 3000;

        /// <summary>
        /// 戻りコードを作成する。
        /// </summary>
        /// <param name="nClass">クラス部</param>
        /// <param name="nDetail">詳細部</param>
        /// <returns>戻りコード</returns>
        public static int MakeDllRetCode(int nClass, int nDetail)
        {
            return (nClass * DLL_RET_CLASS_BASE) + nDetail;
        }

        /// <summary>
        /// 成功か
        /// </summary>
        /// <param name="ret">関数の戻り値</param>
        /// <returns>成功：true  失敗：false</returns>
        public static bool IsSuccess(int ret)
        {
            return (DLL_RET_SUCCESS == GetDllErrClass(ret)) && (DLL_RET_SUCCESS == GetDllErrDetail(ret));
        }

        /// <summary>
        /// 戻りコードよりクラス部を取り出す。
        /// </summary>
        /// <param name="nRetCode">戻りコード</param>
        /// <returns>クラス部</returns>
        public static int GetDllErrClass(int nRetCode)
        {
            return nRetCode / DLL_RET_CLASS_BASE;
        }

        /// <summary>
        /// 戻りコードより詳細部を取り出す。
        /// </summary>
        /// <param name="nRetCode">戻りコード</param>
        /// <returns>詳細部</returns>
        public static int GetDllErrDetail(int nRetCode)
        {
            return nRetCode % DLL_RET_CLASS_BASE;
        }

        /// <summary>
        /// 特殊バージョンか（派生クラスで判定する）
        /// </summary>
        /// <param name="strVersion">バージョン</param>
        /// <returns>特殊バージョン：true</returns>
        protected virtual bool IsSpecialVersion(string strVersion)
        {
            return false;
        }
    }
}
