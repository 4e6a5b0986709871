using Lanravia.Models;
using Come.CollectiveOAuth.Models;
using System.Web.Mvc;

namespace Lanravia
{
    /// <summary>
    /// Contract for one third-party sign-in provider. Key identifies the provider, and its form
    /// fields plus redirect and callback handling are implemented here.
    /// </summary>
    public interface IOAuthFactory
    {
        /// <summary>
        /// 对应的KEY
        /// </summary>
        string Key { get; }
        /// <summary>
        /// 获取名称
        /// </summary>
        string Name { get; }
        /// <summary>
        /// 更新添加编辑
        /// </summary>
        /// <param name="formValidator"></param>
        void UpdateFormValidator(UIContextBase.FormValidator formValidator);
        /// <summary>
        /// 授权跳转
        /// </summary>
        /// <param name="oAuthConfig">配置</param>
        /// <param name="callbackUrl">授权后回调地址</param>
        /// <returns></returns>
        ActionResult Authorization(ThirtPartyOAuthConfig oAuthConfig, string callbackUrl);
        /// <summary>
        /// 回调处理
        /// </summary>
        /// <param name="oAuthConfig">配置</param>
        /// <param name="authCallback">回调获取参数</param>
        /// <returns></returns>
        AuthResponse Callback(ThirtPartyOAuthConfig oAuthConfig, AuthCallback authCallback);
    }
}
