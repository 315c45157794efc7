/*
 * Abstracts the platform services the shared code needs: folder and file picking, cloud service
 * creation, connectivity checks, HTTP clients, screen and status bar control, device and storage
 * info, e-mail, SMS and speech.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LanraVia
{
    public interface IHelperOS
    {
        Task<string> AskQvmFolder();
        /// <summary>
        /// Builds the cloud service for the chosen provider from a refresh token.
        /// </summary>
        Live.Cloud.ICloudServices CreateCloudServices(Live.Cloud.Providers whichone, string refreshtoken);
        Task<bool> AskExit();
        bool IsConnectedInternet(bool need_wifi);
        System.Net.Http.HttpClient CreateHttpClient(bool autodecompress);        
        /// <summary>
        /// KeepScreenOn and StatusBarHidden are set-only, so their current state cannot be read
        /// back through this interface.
        /// </summary>
        bool KeepScreenOn { set; }
        bool StatusBarHidden { set; }
        bool IphoneHasNotch { get; }
        string StorageInfo { get; set; }
        string AlternateStorageRoot { get; set; }
        string GetUniqueDeviceId();
        string AssemblyVersions { get; }
        string GetInstalledFontNames();
        string GetMyIPAddress();
        /// <summary>
        /// Progress is reported through the supplied delegate rather than a return value.
        /// </summary>
        void CreateEmail(string to, string subject, string body, string file_attachment, ReportProgressDelegate reportprogress);
        void CreateSMS(string to, string body);

        Task Speak(string text, bool sayitnow);
        float DisplayDensity { get; }

        // use this for file selection
        Task<List<string>> GetFileList(string from_directory, bool folders, List<string> extensions);
        /// <summary>
        /// The free space comes back as a float count of megabytes.
        /// </summary>
        float GetFreeStorageSpaceMB(string path);

        // files are copied to temp
        Task<string> PickAFileAndCopyToAppTemp(List<string> extensions, ReportProgressDelegate reportprogress);


    }
}
