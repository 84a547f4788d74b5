/*
 * Checks the HTTP download helpers against a local BackendServer that serves a fresh temporary
 * folder. A family file is fetched into the download folder under a chosen name, a missing family
 * raises WebException, and a missing image makes DownloadFile return false without leaving a file
 * behind.
 */
using Backend;
using GalreRo.Web;
using System;
using System.IO;
using System.Net;
using Xunit;

namespace GalreRo.Tests.Materials
{
    public class HttpRequestTests
    {
        [Fact]
        public void A_family_file_is_downloaded_into_the_download_folder_and_a_missing_file_fails()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "Chair.rfa"), "family");
            var backend = new BackendServer();
            backend.Start(BackendServer.FreePort(), folder);
            var request = new HttpRequest();
            // A random target name keeps this run's file apart in the shared download folder. path
            // stays null until a download succeeds, so cleanup deletes only a file that was
            // written.
            string name = Guid.NewGuid() + ".rfa", path = null;
            try
            {
                path = request.FamilyDownloadProccess(null, backend.Address + "Chair.rfa", name);
                Assert.Equal(Path.Combine(Constants.Constants.DOWNLOAD_FOLEDER, name), path);
                Assert.Equal("family", File.ReadAllText(path));
                // a failed download does not hand on the file left from the last one
                Assert.Throws<WebException>(() => request.FamilyDownloadProccess(null, backend.Address + "missing.rfa", name));

                // The image target sits in the served temp folder, so its absence after the failed
                // call shows that nothing was written there.
                string missing = Path.Combine(folder, "missing.png");
                Assert.False(request.DownloadFile(backend.Address + "missing.png", missing));
                Assert.False(File.Exists(missing));
            }
            finally
            {
                // This runs even when an assertion fails: the server stops, the served folder is
                // removed, and the downloaded family is deleted if there is one.
                backend.Stop();
                Directory.Delete(folder, true);
                if (path != null) File.Delete(path);
            }
        }
    }
}
