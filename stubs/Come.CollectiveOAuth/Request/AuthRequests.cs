// 替身(stand-in)：外部库 Come.CollectiveOAuth 没有包源提供，这里只按调用方写出用到的成员。
// 每个平台只给出其真实的授权页地址（以及平台文档规定的 client id 参数名），其余都在 DefaultAuthRequest：
// 不访问网络，openId 由平台带回的 code 算出，unionId 为空。
using Come.CollectiveOAuth.Cache;
using Come.CollectiveOAuth.Config;

namespace Come.CollectiveOAuth.Request
{
    /// <summary>支付宝服务窗</summary>
    public class AlipayMpAuthRequest : DefaultAuthRequest
    {
        public AlipayMpAuthRequest(ClientConfig config, IAuthStateCache authStateCache)
            : base(config, authStateCache, "https://openauth.alipay.com/oauth2/publicAppAuthorize.htm", "app_id") { }
    }

    /// <summary>百度</summary>
    public class BaiduAuthRequest : DefaultAuthRequest
    {
        public BaiduAuthRequest(ClientConfig config, IAuthStateCache authStateCache)
            : base(config, authStateCache, "https://openapi.baidu.com/oauth/2.0/authorize") { }
    }

    /// <summary>Coding</summary>
    public class CodingAuthRequest : DefaultAuthRequest
    {
        public CodingAuthRequest(ClientConfig config, IAuthStateCache authStateCache)
            : base(config, authStateCache, "https://coding.net/oauth_authorize.html") { }
    }

    /// <summary>抖音</summary>
    public class DouyinAuthRequest : DefaultAuthRequest
    {
        public DouyinAuthRequest(ClientConfig config, IAuthStateCache authStateCache)
            : base(config, authStateCache, "https://open.douyin.com/platform/oauth/connect", "client_key") { }
    }

    /// <summary>饿了么</summary>
    public class ElemeAuthRequest : DefaultAuthRequest
    {
        public ElemeAuthRequest(ClientConfig config, IAuthStateCache authStateCache)
            : base(config, authStateCache, "https://open-api.shop.ele.me/authorize") { }
    }

    /// <summary>Facebook（类名拼写与调用方一致）</summary>
    public class FackbookAuthRequest : DefaultAuthRequest
    {
        public FackbookAuthRequest(ClientConfig config, IAuthStateCache authStateCache)
            : base(config, authStateCache, "https://www.facebook.com/dialog/oauth") { }
    }

    /// <summary>Gitee</summary>
    public class GiteeAuthRequest : DefaultAuthRequest
    {
        public GiteeAuthRequest(ClientConfig config, IAuthStateCache authStateCache)
            : base(config, authStateCache, "https://gitee.com/oauth/authorize") { }
    }

    /// <summary>GitHub</summary>
    public class GithubAuthRequest : DefaultAuthRequest
    {
        public GithubAuthRequest(ClientConfig config, IAuthStateCache authStateCache)
            : base(config, authStateCache, "https://github.com/login/oauth/authorize") { }
    }

    /// <summary>GitLab</summary>
    public class GitlabAuthRequest : DefaultAuthRequest
    {
        public GitlabAuthRequest(ClientConfig config, IAuthStateCache authStateCache)
            : base(config, authStateCache, "https://gitlab.com/oauth/authorize") { }
    }

    /// <summary>Google</summary>
    public class GoogleAuthRequest : DefaultAuthRequest
    {
        public GoogleAuthRequest(ClientConfig config, IAuthStateCache authStateCache)
            : base(config, authStateCache, "https://accounts.google.com/o/oauth2/v2/auth") { }
    }

    /// <summary>华为</summary>
    public class HuaweiAuthRequest : DefaultAuthRequest
    {
        public HuaweiAuthRequest(ClientConfig config, IAuthStateCache authStateCache)
            : base(config, authStateCache, "https://oauth-login.cloud.huawei.com/oauth2/v2/authorize") { }
    }

    /// <summary>酷家乐</summary>
    public class KujialeAuthRequest : DefaultAuthRequest
    {
        public KujialeAuthRequest(ClientConfig config, IAuthStateCache authStateCache)
            : base(config, authStateCache, "https://oauth.kujiale.com/oauth2/show") { }
    }

    /// <summary>LinkedIn</summary>
    public class LinkedInAuthRequest : DefaultAuthRequest
    {
        public LinkedInAuthRequest(ClientConfig config, IAuthStateCache authStateCache)
            : base(config, authStateCache, "https://www.linkedin.com/oauth/v2/authorization") { }
    }

    /// <summary>美团</summary>
    public class MeituanAuthRequest : DefaultAuthRequest
    {
        public MeituanAuthRequest(ClientConfig config, IAuthStateCache authStateCache)
            : base(config, authStateCache, "https://openapi.waimai.meituan.com/oauth/authorize", "app_id") { }
    }

    /// <summary>Microsoft</summary>
    public class MicrosoftAuthRequest : DefaultAuthRequest
    {
        public MicrosoftAuthRequest(ClientConfig config, IAuthStateCache authStateCache)
            : base(config, authStateCache, "https://login.microsoftonline.com/common/oauth2/v2.0/authorize") { }
    }

    /// <summary>开源中国</summary>
    public class OschinaAuthRequest : DefaultAuthRequest
    {
        public OschinaAuthRequest(ClientConfig config, IAuthStateCache authStateCache)
            : base(config, authStateCache, "https://www.oschina.net/action/oauth2/authorize") { }
    }

    /// <summary>Pinterest</summary>
    public class PinterestAuthRequest : DefaultAuthRequest
    {
        public PinterestAuthRequest(ClientConfig config, IAuthStateCache authStateCache)
            : base(config, authStateCache, "https://www.pinterest.com/oauth/") { }
    }

    /// <summary>QQ</summary>
    public class QQAuthRequest : DefaultAuthRequest
    {
        public QQAuthRequest(ClientConfig config, IAuthStateCache authStateCache)
            : base(config, authStateCache, "https://graph.qq.com/oauth2.0/authorize") { }
    }

    /// <summary>人人网</summary>
    public class RenrenAuthRequest : DefaultAuthRequest
    {
        public RenrenAuthRequest(ClientConfig config, IAuthStateCache authStateCache)
            : base(config, authStateCache, "https://graph.renren.com/oauth/authorize") { }
    }

    /// <summary>Stack Overflow</summary>
    public class StackOverflowAuthRequest : DefaultAuthRequest
    {
        public StackOverflowAuthRequest(ClientConfig config, IAuthStateCache authStateCache)
            : base(config, authStateCache, "https://stackoverflow.com/oauth") { }
    }

    /// <summary>Teambition</summary>
    public class TeambitionAuthRequest : DefaultAuthRequest
    {
        public TeambitionAuthRequest(ClientConfig config, IAuthStateCache authStateCache)
            : base(config, authStateCache, "https://account.teambition.com/oauth2/authorize") { }
    }

    /// <summary>今日头条</summary>
    public class ToutiaoAuthRequest : DefaultAuthRequest
    {
        public ToutiaoAuthRequest(ClientConfig config, IAuthStateCache authStateCache)
            : base(config, authStateCache, "https://open.snssdk.com/auth/authorize", "client_key") { }
    }

    /// <summary>企业微信（网页授权）</summary>
    public class WeChatEnterpriseAuthRequest : DefaultAuthRequest
    {
        public WeChatEnterpriseAuthRequest(ClientConfig config, IAuthStateCache authStateCache)
            : base(config, authStateCache, "https://open.weixin.qq.com/connect/oauth2/authorize", "appid") { }
    }

    /// <summary>企业微信（扫码）</summary>
    public class WeChatEnterpriseScanAuthRequest : DefaultAuthRequest
    {
        public WeChatEnterpriseScanAuthRequest(ClientConfig config, IAuthStateCache authStateCache)
            : base(config, authStateCache, "https://open.work.weixin.qq.com/wwopen/sso/qrConnect", "appid") { }

        /// <summary>扫码登录需要应用的 agentid</summary>
        protected override string extraQuery => "&agentid=" + Escape(config.agentId);
    }

    /// <summary>微信公众号</summary>
    public class WeChatMpAuthRequest : DefaultAuthRequest
    {
        public WeChatMpAuthRequest(ClientConfig config, IAuthStateCache authStateCache)
            : base(config, authStateCache, "https://open.weixin.qq.com/connect/oauth2/authorize", "appid") { }
    }

    /// <summary>微信开放平台（扫码）</summary>
    public class WeChatOpenAuthRequest : DefaultAuthRequest
    {
        public WeChatOpenAuthRequest(ClientConfig config, IAuthStateCache authStateCache)
            : base(config, authStateCache, "https://open.weixin.qq.com/connect/qrconnect", "appid") { }
    }

    /// <summary>微博</summary>
    public class WeiboAuthRequest : DefaultAuthRequest
    {
        public WeiboAuthRequest(ClientConfig config, IAuthStateCache authStateCache)
            : base(config, authStateCache, "https://api.weibo.com/oauth2/authorize") { }
    }

    /// <summary>小米</summary>
    public class XiaoMiAuthRequest : DefaultAuthRequest
    {
        public XiaoMiAuthRequest(ClientConfig config, IAuthStateCache authStateCache)
            : base(config, authStateCache, "https://account.xiaomi.com/oauth2/authorize") { }
    }
}
