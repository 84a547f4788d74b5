using Autodesk.Revit.DB;
using System;
using System.IO;
using System.Net;

namespace GalreRo.Web
{
    /// <summary>
    /// Downloads files (family files, textures, installers) from the product platform over HTTP.
    /// </summary>
    public class HttpRequest : IHttpRequest
    {
        /// <summary>
        /// Downloads a file from a given address and saves it to the specified file path, making its folder when missing.
        /// </summary>
        public bool DownloadFile(string address, string filePath)
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    byte[] data = client.DownloadData(address);
                    string fullPath = Path.GetFullPath(filePath);
                    Directory.CreateDirectory(Path.GetDirectoryName(fullPath));
                    File.WriteAllBytes(fullPath, data);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Downloads the family file into the download folder and returns its full path.
        /// </summary>
        public string FamilyDownloadProccess(Document altatiaDoc, string address, string name)
        {
            Directory.CreateDirectory(Constants.Constants.DOWNLOAD_FOLEDER);
            string filePath = Path.Combine(Constants.Constants.DOWNLOAD_FOLEDER, name);
            if (!DownloadFile(address, filePath))
            {
                throw new WebException("The family file could not be downloaded from " + address);
            }
            return filePath;
        }
    }
}
