/*
 * FTP server contract. It starts on a port with a root directory, stops, and raises events for
 * added files, deleted files and messages.
 */
namespace LanraVia.Live.Ftp
{
    public delegate void MessageDelegate(string message);
    public delegate void FileDeletedDelegate(string file);
    public delegate void FileAddedDelegate(string file);

    public interface IFtpServer
    {
        event FileAddedDelegate OnFileAdded;
        event FileDeletedDelegate OnFileDeleted;
        event MessageDelegate OnMessage;

        void Start(int port, string root);
        void Stop();
    }
}
