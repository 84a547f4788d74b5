/*
 * Opens a web address with the system's default handler when the external event runs, and reports
 * success through the static OpenExternalLinkEventResult.status. The caller sets url before
 * raising the event. Execute accepts only absolute http or https addresses and starts them through
 * shell execution.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using GalreRo.Collector.Interfaces;
using GalreRo.ExternalEvents.Result;
using System;
using System.Diagnostics;

namespace GalreRo.ExternalEvents
{
    public class OpenExternalLinkEventHandler : IExternalEventHandler
    {
        IElementCollector _elementCollector;
        public string url;

        public OpenExternalLinkEventHandler(IElementCollector elementCollector)
        {
            _elementCollector = elementCollector;
        }

        public void Execute(UIApplication app)
        {
            var doc = app.ActiveUIDocument.Document;
            EventResult status = new EventResult();
            // The result starts as a failure with the front end message enabled, so the
            // rejected-address and exception paths need no further changes.
            status.Status = false;
            status.FE_Show_Erorr_Message = true;
            try
            {
                // For example, a relative path or a file: address fails this check, and no process
                // is started.
                if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri) ||
                    (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
                {
                    OpenExternalLinkEventResult.status = status;
                    return;
                }

                ProcessStartInfo info = new ProcessStartInfo(url);
                // Shell execution lets the operating system choose the registered handler for the
                // address, rather than treating it as an executable path.
                info.UseShellExecute = true;
                Process.Start(info);
                status.Status = true;

                OpenExternalLinkEventResult.status = status;
            }
            catch (Exception ex)
            {
                Error.ErrorLogs.WriteErrorLogFile(status.Operation_Type, status.Product_Type, status.Product_Name, status.Product_ID, ex.Message, ex.StackTrace);
                OpenExternalLinkEventResult.status = status;
                return;
            }
        }

        public string GetName()
        {
            return "Open External Link";
        }
    }

    public class OpenExternalLinkEventResult
    {
        public static EventResult status;
    }
}
