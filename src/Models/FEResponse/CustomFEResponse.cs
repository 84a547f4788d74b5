/*
 * Two error flags, ShowError and IsError, both false until set.
 */
namespace GalreRo.Models.FEResponse
{
    public class CustomFEResponse
    {
        public bool ShowError { get; set; } = false;
        public bool IsError { get; set; } = false;
    }
}
