/*
 * Two permission-log types, each registering one category: RegistTo returns a dictionary that maps
 * an enum member's name to its display label.
 */
namespace Lanravia.PermissionsLogType
{
    [System.Serializable]
    public class ThirtPartyOAuthBinderConfigLog : IPermissionsLogType
    {
        public MyDictionary<string, string> RegistTo()
        {
            MyDictionary<string, string> d = new MyDictionary<string, string>();
            // Keys are enum names, so the two classes' keys differ even though both enum members
            // equal 8.
            d.Add(ThirtPartyOAuthBinderConfigLogType.ThirtPartyOAuthBinderConfig.ToString(), "授权绑定管理");
            return d;
        }
    }

    [System.Serializable]
    public class ThirtPartyOAuthConfigLog : IPermissionsLogType
    {
        public MyDictionary<string, string> RegistTo()
        {
            MyDictionary<string, string> d = new MyDictionary<string, string>();
            d.Add(ThirtPartyOAuthConfigLogType.ThirtPartyOAuthConfig.ToString(), "第三方授权管理");
            return d;
        }
    }
}
