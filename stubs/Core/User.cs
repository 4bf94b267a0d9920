// Stand-in for the Welririx framework (not the maker's code): the signed-in user (sign-in and licence stand-ins) and system permission codes.
using System;
using System.Collections.Generic;
using System.Configuration;

namespace Welririx.Core
{
    public interface IUser
    {
        string Name { get; }
        bool HasAccess(int accessId);
        bool HasPurchasedServerLicense(string licenseName);
    }

    /// <summary>
    /// The one user named in web.config (appSetting UserName). Every access code is granted except those
    /// listed in appSetting DeniedAccessCodes (comma list). The licence server stand-in always refuses.
    /// </summary>
    [Serializable]
    public class CurrentUserInfo : IUser
    {
        public string Name
        {
            get
            {
                string n = Setting("UserName");
                return string.IsNullOrEmpty(n) ? Environment.UserName : n;
            }
        }

        public bool HasAccess(int accessId)
        {
            foreach (string part in Setting("DeniedAccessCodes").Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int code;
                if (int.TryParse(part.Trim(), out code) && code == accessId) return false;
            }
            return true;
        }

        /// <summary>Licence stand-in: no server licence is ever purchased, whatever any setting says.</summary>
        public bool HasPurchasedServerLicense(string licenseName) { return false; }

        private static string Setting(string key)
        {
            try { return ConfigurationManager.AppSettings[key] ?? ""; }
            catch (ConfigurationException) { return ""; }
        }
    }
}

namespace Welririx.Core.Websecurity
{
    /// <summary>Access codes of the bill type setup screen, passed to IUser.HasAccess.</summary>
    public static class SystemPermissions
    {
        public const int Base_ViewBillType = 7001;
        public const int Base_ModifyBillType = 7002;
        public const int Base_CreateBillType = 7003;
        public const int Base_DeleteBillType = 7004;
    }
}
