/*
 * Registers one permission log type, PermissionsAdminOAuthList, keyed by its enum name, with its
 * display label for third-party account binding management.
 */
using System;

namespace Lanravia.PermissionsAdminOAuthType
{
    [Serializable]
    public class PermissionsAdminOAuthLog : IPermissionsLogType
    {
        public MyDictionary<string, string> RegistTo()
        {
            MyDictionary<string, string> log = new MyDictionary<string, string>();

            log.Add(PermissionsAdminOAuthLogType.PermissionsAdminOAuthList.ToString(), "第三方账号绑定管理");
            
            return log;
        }
    }
}
