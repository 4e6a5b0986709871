using System;

namespace Lanravia.Models
{
    /// <summary>
    /// 第三方登录配置
    /// </summary>
    [Serializable]
    public class ThirtPartyOAuthConfig : IModels
    {
        /// <summary>
        /// 自动编号
        /// </summary>
        public long ID { get; set; }
        /// <summary>
        /// 平台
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
        /// AppId/ClientId/AppKey
        ///<para>微信小程序需用到AppId和AppSecret</para>
        /// </summary> 
        public string ClientId { get; set; } = string.Empty;
        /// <summary>
        /// 微信/微博/码云/银行/Slack/StackOverflow/领英/MicroSoft的 AppSecret
        ///<para>微信小程序需用到AppId和AppSecret</para>
        /// </summary>
        public string ClientSecret { get; set; } = string.Empty;
        /// <summary>
        /// 支付宝公钥
        /// </summary>
        public string AlipayPublicKey { get; set; } = string.Empty;
        /// <summary>
        /// 微信 UnionId
        /// </summary>
        public string UnionId { get; set; } = string.Empty;
        /// <summary>
        /// StackOverflow Key
        /// </summary>
        public string StackOverflowKey { get; set; } = string.Empty;
        /// <summary>
        /// 钉钉的 AgentId
        /// </summary>
        public string AgentId { get; set; } = string.Empty;
        /// <summary>
        /// google的 scope 列表，scope之间用空格隔开
        ///<para>Facebook的 scope 用逗号隔开</para>
        /// </summary>
        public string Scope { get; set; } = string.Empty;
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
