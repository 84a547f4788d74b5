/*
 * Downloads an installer from the URL held in ImportData into the installers folder. On success it
 * records the saved path and sets the pending-install flag on App. The outcome is published in the
 * static SelfUpdateEventResult.status, which the caller reads after Revit has run the event.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using GalreRo.Constants;
using GalreRo.Error;
using GalreRo.ExternalEvents.Result;
using GalreRo.Models;
using GalreRo.RevitDBManager.Interfaces;
using GalreRo.SharedParameterManager.Interfaces;
using GalreRo.UpdatingApp;
using GalreRo.Updaters;
using GalreRo.Web;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;

namespace GalreRo.ExternalEvents
{
    public class SelfUpdateEventHandler : IExternalEventHandler
    {
        public String ImportData { get; set; }
        public IHttpRequest _HttpRequest { get; set; }

        public SelfUpdateEventHandler()
        {
            _HttpRequest = new HttpRequest();
        }

        public void Execute(UIApplication app)
        {
            EventResult status = new EventResult();
            CustomResponse customResponse = CustomResponse.Null;

            Document doc = app.ActiveUIDocument.Document;

            // The folder is created first so the download has somewhere to write; creation is
            // skipped when the folder already exists.
            if (!System.IO.Directory.Exists(Constants.Constants.INSTALLERS_FOLDER))
                System.IO.Directory.CreateDirectory(Constants.Constants.INSTALLERS_FOLDER);

            string downloadUrl = ImportData;
            // The file name is everything after the last '/': "downloads/v2/setup.msi" gives
            // "setup.msi". That name is then joined to the installers folder with a backslash.
            string fileName = ImportData.Split('/').ToList().LastOrDefault();
            string savePath = Constants.Constants.INSTALLERS_FOLDER + "\\" + fileName;

            try
            {
                // A false return and a thrown exception end the same way. Each sets Status false
                // and FE_Show_Erorr_Message true, writes an error log entry, and publishes the
                // result before returning, so App is left untouched.
                status.Status = _HttpRequest.DownloadFile(downloadUrl, savePath);
                if (!status.Status)
                {
                    status.FE_Show_Erorr_Message = true;
                    string message = "Can't be downloaded, from: " + downloadUrl;
                    ErrorLogs.WriteErrorLogFile(status.Operation_Type, status.Product_Type, status.Product_Name, status.Product_ID, message, message);
                    SelfUpdateEventResult.status = status;
                    return;
                }
            }
            catch (Exception e)
            {
                status.Status = false;
                status.FE_Show_Erorr_Message = true;
                ErrorLogs.WriteErrorLogFile(status.Operation_Type, status.Product_Type, status.Product_Name, status.Product_ID, e.Message, e.StackTrace);
                SelfUpdateEventResult.status = status;
                return;
            }

            // store file path info for later use
            App.updateInstaller = true;
            App.filePath = savePath;

            status.Status = true;
            SelfUpdateEventResult.status = status;
        }

        public string GetName()
        {
            return $"Self Update";
        }
    }

    public class SelfUpdateEventResult
    {
        /// <summary>
        /// Shared by all instances and overwritten on every run, so readers see only the latest
        /// outcome.
        /// </summary>
        public static EventResult status;
    }
}
