using System;

namespace Lanravia.Models
{
    /// <summary>
    /// 第三方认证
    /// </summary>
    [Serializable]
    public class ThirtPartyOAuth
    {
        /// <summary>
        ///标识
        /// </summary>
        public string ThirdPartyType { get; set; } = string.Empty;
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; } = string.Empty;
        /// <summary>
        /// 图标
        /// </summary>
        public string Icon { get; set; } = string.Empty;
        /// <summary>
        /// 授权地址
        /// </summary>
        public string AuthorizationUrl { get; set; } = string.Empty;
    }
}
