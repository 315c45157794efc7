/*
 * Cloud providers, login page outcomes, and the async login callback taking a URL and its redirect
 * URL.
 */
using System.Threading.Tasks;

namespace LanraVia.Live.Cloud
{
    public enum Providers { None, DropBox, OneDrive, GoogleDrive, Box, Ftp, Amazon }

    public enum LoginStatus { KeepOpen, OkClose, ErrorClose }

    public delegate Task LoginDelegate(string url, string redirecturl);
}
