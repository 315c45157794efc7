/*
 * Builds full paths to authentication data files from app settings, each resolved against the web
 * application's root directory. The constructor is the only code that sets the paths, and any
 * setting that is not read or not present leaves its property null.
 */
using System.Web;
using System.IO;
using Zennetia.SyraLor.GeoStream.Authentication;
using System.Configuration;

namespace Support
{
    internal class FileAuthenticationSource : IAuthenticationSource
    {
        public FileAuthenticationSource() 
        {
            // FriendsFile and UserInfoFile are read only when AuthFile is configured. Without
            // AuthFile, all three paths stay null even if the other settings exist.
            if (ConfigurationManager.AppSettings["AuthFile"] != null)
            {
                // Path.Combine returns the setting unchanged when it is already an absolute path,
                // so settings may be relative to the application root or rooted.
                AuthFile = Path.Combine(HttpRuntime.AppDomainAppPath, ConfigurationManager.AppSettings["AuthFile"]);

                if (ConfigurationManager.AppSettings["FriendsFile"] != null) {
                    FriendsFile = Path.Combine(HttpRuntime.AppDomainAppPath, ConfigurationManager.AppSettings["FriendsFile"]);
                }

                if (ConfigurationManager.AppSettings["UserInfoFile"] != null)
                {
                    UserInfoFile = Path.Combine(HttpRuntime.AppDomainAppPath, ConfigurationManager.AppSettings["UserInfoFile"]);
                }
            }
        }


        public string AuthFile { get; private set; }
        public string UserInfoFile { get; private set; }
        public string FriendsFile { get; private set; }

        public string BackupAuthFile { get; private set; }
        public string BackupUserInfoFile { get; private set; }
        public string BackupFriendsFile { get; private set; }

        public void ReloadedPrimary()
        {
        }
        public void ReloadedBackup()
        {
        }
    }
}
