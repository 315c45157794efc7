/*
 * An HTTP handler that stores uploads in the CDOLT custom data folder after a licence check. A
 * "camfile" query saves the first posted file whole under that name. Otherwise the "id" and
 * "offset" queries mark a chunk of a larger file. The chunk's bytes are written at that offset
 * into the file named by CDOLT.ReadUploadFileName, and the offset is appended as a line to
 * "{id}.UPLOAD".
 */
using System;
using System.IO;
using System.Web;
using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor.GeoStream.CDOLT
{
    public class GBFSUpload : IHttpHandler
    {
        public bool IsReusable { get { return true; } }

        public void ProcessRequest(HttpContext context)
        {
            SyraLorLicense.CheckCanUseGeoStreamServer();

            if (context.Request.QueryString["camfile"] != null)
            {   // handle .cam file upload
                string camFileName = context.Request.QueryString["camfile"];
                HttpPostedFile dataFile = context.Request.Files[0];
                dataFile.SaveAs(GetDataFolderPath(camFileName));
                return;
            }

            if (context.Request.QueryString["offset"] == null || context.Request.QueryString["id"] == null)
            {
                return;
            }

            var uploadId = context.Request.QueryString["id"];
            var offset = Int32.Parse(context.Request.QueryString["offset"]);

            var fileName = CDOLT.ReadUploadFileName(uploadId);
            var filePath = GetDataFolderPath(fileName);
            var uploadFilePath = GetDataFolderPath(string.Format("{0}.UPLOAD", uploadId));

            // Offset 0 creates or empties the target file. Later chunks open it with
            // FileMode.Open, which throws if it does not exist.
            if (offset == 0)
            {
                // Create file
                File.Create(filePath).Close();
            }

            var inpStream = new BinaryReader(context.Request.InputStream);
            // The whole request body is treated as one chunk.
            var data = inpStream.ReadBytes((int) context.Request.InputStream.Length);

            using (var sw = File.AppendText(uploadFilePath))
            {
                using (var fs = new FileStream(filePath, FileMode.Open, FileAccess.ReadWrite, FileShare.Read))
                {
                    // Seek to appropriate place in file
                    fs.Seek(offset, SeekOrigin.Begin);

                    // Write
                    fs.Write(data, 0, data.Length);
                    // One line per chunk written; chunks at 0 and 1048576 leave two lines in the
                    // .UPLOAD file.
                    sw.WriteLine(offset);
                }
            }
        }

        /// <summary>
        /// Resolves the name against the data folder, or the current directory if none is set. Any
        /// result outside it is rejected with 400, for example "..\x".
        /// </summary>
        private static string GetDataFolderPath(string fileName)
        {
            var dataFolder = CDOLT.CustomDataFolder;
            var baseFolder = Path.GetFullPath(string.IsNullOrEmpty(dataFolder) ? "." : dataFolder);
            var fullPath = Path.GetFullPath(Path.Combine(baseFolder, fileName));
            // A trailing separator is added so a sibling such as "data2" cannot pass the prefix
            // test for "data".
            var basePrefix = baseFolder.EndsWith(Path.DirectorySeparatorChar.ToString())
                ? baseFolder
                : baseFolder + Path.DirectorySeparatorChar;
            if (!fullPath.StartsWith(basePrefix, StringComparison.OrdinalIgnoreCase))
            {
                throw new HttpException(400, "Invalid file name.");
            }
            return fullPath;
        }
    }
}
