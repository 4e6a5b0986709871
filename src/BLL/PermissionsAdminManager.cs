/*
 * Loads an admin and then, in a second query by PermissionsRoleID, its role, since the role is not
 * mapped to a column.
 */
using Lanravia.DAL;
using Lanravia.Models;

namespace Lanravia.BLL
{
    /// <summary>
    /// 管理员
    /// </summary>
    public static class PermissionsAdminManager
    {
        public const string Command = "PermissionsAdmin";

        /// <summary>
        /// 通过ID查找管理员(含角色),没有时返回null
        /// </summary>
        public static PermissionsAdmin GetModelbyId(long id)
        {
            PermissionsAdmin model = PermissionsAdminServices.GetModelbyId(id);
            if (model != null)
            {
                // If no role row matches, PermissionsRole is set to null, which AdminHelper
                // rejects as a disabled role with code 1004.
                model.PermissionsRole = PermissionsRoleServices.GetModelbyId(model.PermissionsRoleID);
            }
            return model;
        }
    }
}
