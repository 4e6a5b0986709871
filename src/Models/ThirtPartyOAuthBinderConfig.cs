using System;

namespace Lanravia.Models
{
    /// <summary>
    /// 绑定方法
    /// </summary>
    [Serializable]
    public class ThirtPartyOAuthBinderConfig : IModels
    {
        /// <summary>
        /// 自动编号
        /// </summary>
        public long ID { get; set; }
        /// <summary>
        /// 绑定方法
        /// </summary>
        public string BinderType { get; set; } = string.Empty;
        /// <summary>
        /// 允许绑定的第三方平台，多个之间用逗号隔开，留空表示全部
        /// </summary>
        public string OAuthBindTypes { get; set; } = string.Empty;
        /// <summary>
        /// 允许登录的第三方平台，多个之间用逗号隔开
        /// </summary>
        public string OAuthLoginTypes { get; set; } = string.Empty;
        /// <summary>
        /// 登录成功跳转记录
        /// </summary>
        public string LoginRedirectUrl { get; set; } = string.Empty;
        /// <summary>
        /// 绑定授权成功跳转记录
        /// </summary>
        public string BindRedirectUrl { get; set; } = string.Empty;
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime AddTime { get; set; } = DateTime.Now;
        /// <summary>
        /// 添加IP
        /// </summary>
        public string AddIp { get; set; } = string.Empty;
        /// <summary>
        /// 最后更新时间
        /// </summary>
        public DateTime LastTime { get; set; } = DateTime.Now;
        /// <summary>
        /// 最后更新IP
        /// </summary>
        public string LastIp { get; set; } = string.Empty;
    }
}
