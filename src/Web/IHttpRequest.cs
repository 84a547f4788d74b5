using Autodesk.Revit.DB;

namespace GalreRo.Web
{
    /// <summary>
    /// Interface for making HTTP requests.
    /// </summary>
    public interface IHttpRequest
    {
        /// <summary>
        /// Downloads a file from a given address and saves it to the specified file path.
        /// </summary>
        /// <param name="address">The address of the file to download.</param>
        /// <param name="filePath">The path where the file will be saved.</param>
        /// <returns>True if the file is successfully downloaded and saved, false otherwise.</returns>
        bool DownloadFile(string address, string filePath);

        /// <summary>
        /// Downloads the fam file from altatia and saves it to a temporary path.
        /// </summary>
        /// <param name="altatiaDoc">The Altatia document used to save the downloaded fam file temporarily.</param>
        /// <param name="address">The address of the fam file on the Altatia server.</param>
        /// <param name="name">The name of the fam file.</param>
        /// <returns>The full path of the downloaded and temporarily saved fam file.</returns>
        string FamilyDownloadProccess(Document altatiaDoc, string address, string name);
    }
}
