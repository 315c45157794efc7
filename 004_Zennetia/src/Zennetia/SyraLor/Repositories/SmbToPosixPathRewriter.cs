/*
 * Maps a UNC path on one server share to a path under a POSIX mount point, returning null for any
 * path outside that share so a composite rewriter can go on to its next entry.
 */
using System;

namespace Zennetia.SyraLor.Repositories
{
    public class SmbToPosixPathRewriter : ISmbPathRewriter
    {
        #region Fields

        private string server;
        private string share;
        private string mountPoint;

        #endregion

        #region Constructor

        public SmbToPosixPathRewriter(string server, string share, string mountPoint)
        {
            this.Server = server;
            this.Share = share;
            this.MountPoint = mountPoint;
        }


        #endregion

        #region Properties

        public string Server
        {
            get { return server; }
            private set { server = value; }
        }

        public string Share
        {
            get { return share; }
            private set { share = value; }
        }

        public string MountPoint
        {
            get { return mountPoint; }
            private set { mountPoint = value; }
        }

        #endregion

        public string Rewrite(string smbPath)
        {
            string prefix = @"\\" + Server + @"\" + Share;
            if (smbPath.Length < prefix.Length)
                return null;
            if (!smbPath.StartsWith(prefix)) 
                return null;
            if (smbPath.Length == prefix.Length)
                return MountPoint;
            // Requiring a backslash right after the prefix stops a share that only begins with
            // this name from matching: with server "srv" and share "data", "\\srv\data\a\b"
            // becomes MountPoint + "/a/b", while "\\srv\database" returns null.
            if (smbPath[prefix.Length] != '\\')
                return null;
            return MountPoint + smbPath.Substring(prefix.Length).Replace('\\','/');
        }
    }
}
