// 替身(stand-in)：外部库 Come.CollectiveOAuth 没有包源提供，这里只按调用方写出用到的成员。
// 第三方平台是登录服务，这里并不重建它们，替身很朴素：
//  - authorize(state)：把 state 连同回调地址存入缓存，返回该平台真实的授权页地址；
//  - login(callback)：state 必须是本平台 authorize 发出且未用过、未过期的，回调地址要与 authorize 时相同
//    （平台用 code 换 token 时也这样核对），并且要带回 code；
//    平台带回的 code 即代表平台上的账号，openId = code 的 SHA-256（小写十六进制，同一 code 得同一 openId），
//    unionId 为空；不访问网络（不用 code 换 access token，也不取用户资料）。
using System;
using System.Security.Cryptography;
using System.Text;
using Come.CollectiveOAuth.Cache;
using Come.CollectiveOAuth.Config;
using Come.CollectiveOAuth.Models;

namespace Come.CollectiveOAuth.Request
{
    /// <summary>
    /// 一个第三方平台的授权请求。
    /// </summary>
    public interface IAuthRequest
    {
        /// <summary>返回平台授权页地址（带 state）</summary>
        string authorize(string state);

        /// <summary>处理平台回调，成功时 data 为 <see cref="AuthUser"/></summary>
        AuthResponse login(AuthCallback callback);
    }

    /// <summary>
    /// 所有平台共用的实现：子类只给出授权页地址（以及平台文档规定的 client id 参数名）。
    /// </summary>
    public abstract class DefaultAuthRequest : IAuthRequest
    {
        protected readonly ClientConfig config;
        protected readonly IAuthStateCache authStateCache;
        private readonly string authorizeUrl;
        private readonly string clientIdName;

        protected DefaultAuthRequest(ClientConfig config, IAuthStateCache authStateCache, string authorizeUrl, string clientIdName = "client_id")
        {
            this.config = config ?? new ClientConfig();
            this.authStateCache = authStateCache ?? new DefaultAuthStateCache();
            this.authorizeUrl = authorizeUrl;
            this.clientIdName = clientIdName;
        }

        /// <summary>平台名（即类型名），state 缓存里记下它和回调地址，回调时核对</summary>
        protected virtual string source => GetType().Name;

        /// <summary>个别平台额外需要的查询参数（以 &amp; 开头），默认无</summary>
        protected virtual string extraQuery => "";

        public virtual string authorize(string state)
        {
            authStateCache.cache(state, source + " " + config.redirectUri);
            var url = new StringBuilder(authorizeUrl)
                .Append(authorizeUrl.Contains("?") ? "&" : "?")
                .Append("response_type=code")
                .Append('&').Append(clientIdName).Append('=').Append(Escape(config.clientId))
                .Append("&redirect_uri=").Append(Escape(config.redirectUri));
            if (!string.IsNullOrWhiteSpace(config.scope))
            {
                url.Append("&scope=").Append(Escape(config.scope));
            }
            url.Append("&state=").Append(Escape(state)).Append(extraQuery);
            return url.ToString();
        }

        public virtual AuthResponse login(AuthCallback callback)
        {
            if (callback == null || authStateCache.take(callback.state) != source + " " + config.redirectUri)
            {
                return AuthResponse.Failure("Illegal state");
            }
            var code = FirstNonEmpty(callback.code, callback.authorization_code, callback.auth_code);
            if (code == null)
            {
                return AuthResponse.Failure("Illegal code");
            }
            return AuthResponse.Success(new AuthUser
            {
                token = new AuthToken { openId = Sha256Hex(code), unionId = "" }
            });
        }

        protected static string Escape(string value) => Uri.EscapeDataString(value ?? "");

        private static string FirstNonEmpty(params string[] values)
        {
            foreach (var value in values)
            {
                if (!string.IsNullOrEmpty(value)) return value;
            }
            return null;
        }

        private static string Sha256Hex(string value)
        {
            using (var sha = SHA256.Create())
            {
                var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(value));
                var sb = new StringBuilder(hash.Length * 2);
                foreach (var b in hash) sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }
    }
}
