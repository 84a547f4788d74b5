using GalreRo.Export;

namespace GalreRo.UpdatingApp
{
    /// <summary>
    /// The answer of the platform's backend to a request.
    /// </summary>
    public class CustomResponse
    {
        public static CustomResponse Null => new CustomResponse();

        public bool IsSuccess { get; set; }

        public string Message { get; set; }

        public DownloadInfo DownloadInfo { get; set; }
    }
}
