// Stand-in for DevExpress XAF security, written from the callers in this project: users, roles
// (their permissions recorded, not enforced: the security system is the host's) and logon.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Persistent.BaseImpl.PermissionPolicy;
using DevExpress.Xpo;

namespace DevExpress.ExpressApp
{
    public static class SecuritySystem
    {
        /// <summary>
        /// Settable here, and the logon loop sets and clears it; in XAF this property is read-only
        /// and follows the logged-on user.
        /// </summary>
        public static object CurrentUser { get; set; }
    }
}

namespace DevExpress.ExpressApp.Security
{
    public interface ISecurityUserWithRoles
    {
        bool IsUserInRole(string roleName);
    }

    public static class SecurityOperations
    {
        public const string Read = "Read";
        public const string Write = "Write";
        public const string ReadWriteAccess = Read + ";" + Write;
    }

    public class AuthenticationStandardLogonParameters
    {
        public string UserName { get; set; }
        public string Password { get; set; }
    }

    public class AuthenticationStandard
    {
    }

    public class SecurityStrategyComplex
    {
        /// <summary>
        /// The authentication argument is not kept; XAF's strategy uses it to log users on, and
        /// AuthenticationStandard here has no members.
        /// </summary>
        public SecurityStrategyComplex(Type userType, Type roleType, AuthenticationStandard authentication)
        {
            UserType = userType;
            RoleType = roleType;
        }

        public Type UserType { get; }
        public Type RoleType { get; }
    }
}

namespace DevExpress.Persistent.BaseImpl.PermissionPolicy
{
    [DefaultClassOptions, NavigationItem("Default"), DefaultProperty(nameof(UserName))]
    public class PermissionPolicyUser : BaseObject, ExpressApp.Security.ISecurityUserWithRoles
    {
        string userName;
        string storedPassword;
        bool changePasswordOnFirstLogon;

        public PermissionPolicyUser(Session session)
            : base(session)
        {
        }

        public string UserName
        {
            get { return userName; }
            set { SetPropertyValue(nameof(UserName), ref userName, value); }
        }

        [Browsable(false)]
        public string StoredPassword
        {
            get { return storedPassword; }
            set { SetPropertyValue(nameof(StoredPassword), ref storedPassword, value); }
        }

        public bool ChangePasswordOnFirstLogon
        {
            get { return changePasswordOnFirstLogon; }
            set { SetPropertyValue(nameof(ChangePasswordOnFirstLogon), ref changePasswordOnFirstLogon, value); }
        }

        [Association("PermissionPolicyUser-PermissionPolicyRole")]
        public XPCollection<PermissionPolicyRole> Roles
        {
            get { return GetCollection<PermissionPolicyRole>(nameof(Roles)); }
        }

        public void SetPassword(string password)
        {
            StoredPassword = Hash(password);
        }

        /// <summary>A user whose password was never set has the empty one.</summary>
        public bool ComparePassword(string password)
        {
            return (StoredPassword ?? Hash("")) == Hash(password ?? "");
        }

        public bool IsUserInRole(string roleName)
        {
            return Roles.Any(r => r.Name == roleName);
        }

        static string Hash(string password)
        {
            using (SHA256 sha = SHA256.Create())
            {
                return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(password)));
            }
        }
    }

    [DefaultClassOptions, NavigationItem("Default"), DefaultProperty(nameof(Name))]
    public class PermissionPolicyRole : BaseObject
    {
        string name;
        bool isAdministrative;

        public PermissionPolicyRole(Session session)
            : base(session)
        {
        }

        public string Name
        {
            get { return name; }
            set { SetPropertyValue(nameof(Name), ref name, value); }
        }

        public bool IsAdministrative
        {
            get { return isAdministrative; }
            set { SetPropertyValue(nameof(IsAdministrative), ref isAdministrative, value); }
        }

        /// <summary>Each granted permission as "kind target operations [criteria] state".</summary>
        [Browsable(false)]
        public List<string> Permissions { get; } = new List<string>();

        public void AddObjectPermission<T>(string operations, string criteria, SecurityPermissionState state)
        {
            Permissions.Add($"Object {typeof(T).Name} {operations} {criteria} {state}");
        }

        public void AddNavigationPermission(string itemPath, SecurityPermissionState state)
        {
            Permissions.Add($"Navigation {itemPath} {state}");
        }

        public void AddMemberPermission<T>(string operations, string members, string criteria, SecurityPermissionState state)
        {
            Permissions.Add($"Member {typeof(T).Name}.{members} {operations} {criteria} {state}");
        }

        public void AddTypePermissionsRecursively<T>(string operations, SecurityPermissionState state)
        {
            Permissions.Add($"Type {typeof(T).Name} {operations} {state}");
        }
    }
}
