// 替身(stand-in)：外部库 Come.CollectiveOAuth 没有包源提供，这里只按调用方写出用到的成员。
// 第三方平台是登录服务，这里并不重建它们：平台回调带回的 code 即代表平台上的账号，
// openId 由 code 算出（见 DefaultAuthRequest），不访问网络。
namespace Come.CollectiveOAuth.Models
{
    /// <summary>
    /// 平台回调到本站时带的参数（属性形式，供 ASP.NET MVC 从查询字符串绑定）。
    /// </summary>
    public class AuthCallback
    {
        public string code { get; set; }
        /// <summary>部分平台（如 Eleme）使用的 code 名称</summary>
        public string authorization_code { get; set; }
        /// <summary>支付宝使用的 code 名称</summary>
        public string auth_code { get; set; }
        public string state { get; set; }
        /// <summary>OAuth 1.0 平台使用（此处的平台都不用）</summary>
        public string oauthToken { get; set; }
        /// <summary>OAuth 1.0 平台使用（此处的平台都不用）</summary>
        public string oauthVerifier { get; set; }
    }

    /// <summary>
    /// 授权结果：code 为 SUCCESS 时 data 是 <see cref="AuthUser"/>。
    /// </summary>
    public class AuthResponse
    {
        public const int SUCCESS = 2000;
        public const int FAILURE = 5000;

        public int code { get; set; }
        public string msg { get; set; }
        public object data { get; set; }

        public bool ok() => code == SUCCESS;

        public static AuthResponse Success(object data) => new AuthResponse { code = SUCCESS, msg = "Success", data = data };
        public static AuthResponse Failure(string msg) => new AuthResponse { code = FAILURE, msg = msg };
    }

    /// <summary>
    /// 平台上的用户。
    /// </summary>
    public class AuthUser
    {
        public AuthToken token { get; set; }
    }

    /// <summary>
    /// 平台账号的标识。
    /// </summary>
    public class AuthToken
    {
        public string openId { get; set; }
        public string unionId { get; set; }
    }
}
