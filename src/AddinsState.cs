using System.Windows.Forms;
using EnvDTE;

namespace MyAddins
{
    #region 枚举

    /// <summary>
    /// 插件的状态
    /// </summary>
    public enum AddinsState
    {
        /// <summary>插件正在运行</summary>
        runing = 1,
        /// <summary>插件关闭</summary>
        close = 2,
    }

    #endregion
}
