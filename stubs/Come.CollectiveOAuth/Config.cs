// 替身(stand-in)：外部库 Come.CollectiveOAuth 没有包源提供，这里只按调用方(28 个工厂)写出用到的成员。
namespace Come.CollectiveOAuth.Config
{
    /// <summary>
    /// 第三方平台的接入配置：工厂从后台保存的配置逐项复制过来。
    /// </summary>
    public class ClientConfig
    {
        /// <summary>ClientId / ApiKey / AppID</summary>
        public string clientId { get; set; }
        /// <summary>ClientSecret / Secret Key / App Secret</summary>
        public string clientSecret { get; set; }
        /// <summary>支付宝公钥（仅支付宝）</summary>
        public string alipayPublicKey { get; set; }
        /// <summary>授权范围</summary>
        public string scope { get; set; }
        /// <summary>Stack Overflow 的 key</summary>
        public string stackOverflowKey { get; set; }
        /// <summary>UnionId 相关设置</summary>
        public string unionId { get; set; }
        /// <summary>企业微信的 AgentId</summary>
        public string agentId { get; set; }
        /// <summary>授权回调地址</summary>
        public string redirectUri { get; set; }
    }
}
