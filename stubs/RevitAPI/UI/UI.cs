// Stand-in for the Revit 2025 API (Autodesk.Revit.UI, .UI.Events, .ApplicationServices, .DB.Events):
// the application, external applications and external events.
// Written from the add-in's callers and the public API reference; not Autodesk's code.
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Autodesk.Revit.ApplicationServices
{
    public enum LanguageType { Unknown = -1, English_USA = 0, German = 1 }

    public class ControlledApplication
    {
        internal ControlledApplication(Application application) { this.application = application; }
        readonly Application application;
        public string VersionNumber => application.VersionNumber;
        public string VersionName => application.VersionName;
        public LanguageType Language => application.Language;
    }

    public partial class Application
    {
        internal readonly List<Document> documents = new List<Document>();

        internal Application(LanguageType language) { Language = language; }

        /// <summary>
        /// Fixed at "2025" in this stub, as VersionName is fixed too; in Revit both come from the
        /// release that is running.
        /// </summary>
        public string VersionNumber => "2025";
        public string VersionName => "Autodesk Revit 2025";
        public LanguageType Language { get; }

        public Document NewProjectDocument(UnitSystem unitSystem)
        {
            var document = Document.NewProject(this, unitSystem);
            documents.Add(document);
            return document;
        }

        /// <summary>Opens a family file of the stand-in's own text format (see stubs/README.md).</summary>
        public Document OpenDocumentFile(string fileName)
        {
            if (!File.Exists(fileName))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The file \"" + fileName + "\" does not exist.");
            var document = Document.OpenFamilyFile(this, fileName);
            documents.Add(document);
            return document;
        }
    }
}

namespace Autodesk.Revit.UI
{
    using Autodesk.Revit.ApplicationServices;

    public enum Result { Failed = -1, Succeeded = 0, Cancelled = 1 }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public interface IExternalEventHandler
    {
        void Execute(UIApplication app);
        string GetName();
    }

    public enum ExternalEventRequest { Accepted, Pending, Denied, TimedOut }

    /// <summary>
    /// Revit runs a raised event's handler when it is idle; the stand-in runs it at once,
    /// with the session's UIApplication.
    /// </summary>
    public class ExternalEvent : IDisposable
    {
        internal static UIApplication Host { get; set; }
        readonly IExternalEventHandler handler;

        ExternalEvent(IExternalEventHandler handler) { this.handler = handler; }

        public static ExternalEvent Create(IExternalEventHandler handler)
            => new ExternalEvent(handler ?? throw new ArgumentNullException(nameof(handler)));


        public ExternalEventRequest Raise()
        {
            if (Host == null) return ExternalEventRequest.Denied;
            handler.Execute(Host);
            return ExternalEventRequest.Accepted;
        }

        public void Dispose() { }
    }

    public class UIDocument
    {
        public UIDocument(Document document) { Document = document; }
        public Document Document { get; }
        public UIApplication Application { get; internal set; }
    }

    public class UIApplication
    {
        public UIApplication(Application application) { Application = application; }
        public Application Application { get; }
        public UIDocument ActiveUIDocument { get; internal set; }
    }

    public class UIControlledApplication
    {
        internal UIControlledApplication(Application application) { ControlledApplication = new ControlledApplication(application); }
        public ControlledApplication ControlledApplication { get; }
    }

    public enum TaskDialogResult { None = 0, Ok = 1, Cancel = 2, Yes = 6, No = 7, Close = 8 }

    /// <summary>The stand-in writes a dialog's title and text to standard output.</summary>
    public static class TaskDialog
    {
        public static TaskDialogResult Show(string title, string mainInstruction)
        {
            Console.WriteLine("[TaskDialog] " + title + ": " + mainInstruction);
            return TaskDialogResult.Close;
        }
    }
}


