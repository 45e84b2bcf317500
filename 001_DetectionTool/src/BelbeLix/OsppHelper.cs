/*
 * OsppVerInfo carries a version string and an edition string, both starting empty. OsppHelper
 * declares no members.
 */
using Microsoft.Win32;

namespace BelbeLix
{
    //osppvbs.js中的ospp函数需要用到的的返回信息结构
    public class OsppVerInfo
    {
        public OsppVerInfo()
        {
            ver = "";
            edition = "";
        }

        public string ver;
        public string edition;
    }

    public class OsppHelper
    {
    }
}
