/*
 * Packages form parameters and local files into a multipart HTTP body through an implicit
 * conversion, and can also hand its parameters over as a plain string dictionary. DownloadInfo is
 * a separate property bag with no behavior of its own.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;

namespace GalreRo.Export
{
    public class DownloadInfo
    {
        public string url { get; set; }

        public string storage_location { get; set; }

        public string hash { get; set; }

        public string id { get; set; }

        public DateTime created_at { get; set; }

        public DateTime updated_at { get; set; }

    }

    public class UploadInfo
    {
        public Dictionary<string, string> Parameters { get; set; }
        public Dictionary<string, FileInfo> Files { get; set; }

        /// <summary>
        /// Keeps the caller's dictionary itself rather than a copy, so later changes to it show up
        /// in the upload.
        /// </summary>
        public UploadInfo(Dictionary<string, string> parameters)
        {
            this.Parameters = parameters;
            this.Files = new Dictionary<string, FileInfo>();
        }

        public UploadInfo()
        {
            this.Parameters = new Dictionary<string, string>();
            this.Files = new Dictionary<string, FileInfo>();
        }

        public static implicit operator MultipartFormDataContent(UploadInfo uploadInfo)
        {
            // The conversion needs at least one file: a null Files and an empty Files both throw
            // ArgumentNullException.
            if (uploadInfo.Files == null || uploadInfo.Files.Count == 0)
            {
                throw new ArgumentNullException(nameof(uploadInfo.Files));
            }

            MultipartFormDataContent result = new MultipartFormDataContent();

            foreach (var parameter in uploadInfo.Parameters)
            {
                result.Add(new StringContent(parameter.Value), parameter.Key);
            }

            foreach (var file in uploadInfo.Files)
            {
                // Each upload part gets a fresh random name with an .ifc extension, while the
                // file's real name goes out separately as a "file_name" part. With two files, two
                // "file_name" parts follow their files in dictionary order.
                string fileName = $"{Guid.NewGuid()}.ifc";
                byte[] fileBytes = System.IO.File.ReadAllBytes(file.Value.FullName);
                result.Add(new StreamContent(new MemoryStream(fileBytes)), file.Key, fileName);
                result.Add(new StringContent(file.Value.Name), "file_name");
            }

            return result;
        }

        public static implicit operator Dictionary<string, string>(UploadInfo uploadInfo)
        {
            // Returns the same Parameters instance, so edits through the converted dictionary
            // change this object too.
            return uploadInfo.Parameters;
        }
    }
}
