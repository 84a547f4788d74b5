/*
 * Defines a response type with two boolean error flags, both defaulting to false.
 */
namespace GalreRo.Models.FEResponse
{
    public class Response
    {
        public bool ShowError { get; set; } = false;
        public bool IsError { get; set; } = false;
    }
}
