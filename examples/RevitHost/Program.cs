// The one example: does Revit's part and the front end's. It starts a Revit stand-in session with a
// new project, loads the add-in through its manifest GalreRo.addin as Revit does, calls OnStartup,
// runs the command-line steps in order and calls OnShutdown at the end.
using Autodesk.Revit.UI;
using Newtonsoft.Json;
using RevitStandIn;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

/// <summary>
/// Drives the add-in without Revit. Each argument is one step, and some steps consume the arguments
/// that follow them. The exit code is 0 when every step ran and 2 on the first unknown step.
/// </summary>
class Program
{
    // step => handler and event members of App, the handler's data property, the static result it sets
    static readonly (string step, string handler, string data, string result)[] Jobs =
    {
        ("import", "ImportHandler", "ImportData", "ImportEventResult"),
        ("bulk-import", "BulkImportHandler", "ImportData", "BulkImportEventResult"),
        ("update", "UpdateHandler", "ImportData", "UpdateEventResult"),
        ("update-status", "UpdateStatusHandler", "UpdateStatusData", "UpdateStatusEventResult"),
        ("replace-system", "ReplaceSystemHandler", "ReplaceData", "ReplaceSystemEventResult"),
        ("export", "ExportHandler", "EndPoint", "ExportEventResult"),
        ("items-in-use", "ItemsInUseHandler", null, "GetCalculationDataEventResult"),
        ("product-calculation", "ProductCalculationDataHandler", null, "GetProductCalculationDataEventResult"),
        ("open-link", "OpenExternalLinkHandler", "url", "OpenExternalLinkEventResult"),
        ("platform", "PlatformHandler", null, "PlatformEventResult"),
        ("self-update", "SelfUpdateHandler", "ImportData", "SelfUpdateEventResult"),
        ("open-project", "OpenProjectHandler", null, "OpenProjectEventResult"),
        ("create-project", "CreateProjectHandler", null, "CreateProjectEventResult"),
    };

    static int Main(string[] args)
    {
        var session = new Session();
        // The handlers read app.ActiveUIDocument.Document, so a project must be open before any
        // step raises an event.
        session.NewProject();

        // load the add-in as Revit does: the manifest names the assembly and the application class
        string folder = Path.GetDirectoryName(typeof(Program).Assembly.Location);
        // Climbs five folders from this example's output folder, then descends into the add-in's
        // Debug net48 output. The add-in must have been built there first.
        string manifest = Path.Combine(folder, "..", "..", "..", "..", "..", "src", "bin", "Debug", "net48", "GalreRo.addin");
        var addIn = XDocument.Load(manifest).Root.Element("AddIn");
        // Revit resolves the manifest's Assembly entry relative to the manifest's own folder, and
        // this does the same.
        var assembly = Assembly.LoadFrom(Path.Combine(Path.GetDirectoryName(manifest), addIn.Element("Assembly").Value));
        var appType = assembly.GetType(addIn.Element("FullClassName").Value);
        var app = (IExternalApplication)Activator.CreateInstance(appType);
        app.OnStartup(session.UIControlledApplication);

        // --sandbox is recognised only as the first argument, and it is not queued as a step.
        bool sandbox = args.FirstOrDefault() == "--sandbox";
        var queue = new System.Collections.Generic.Queue<string>(args.Skip(sandbox ? 1 : 0));
        while (queue.Count > 0)
        {
            string step = queue.Dequeue();
            if (step == "place") Console.WriteLine($"place: {session.Place(queue.Dequeue()).Id}");
            else if (step == "plan-view") Console.WriteLine($"plan-view: {session.MakePlanViewActive().Name}");
            else if (step == "save") { string file = queue.Dequeue(); session.Save(file); Console.WriteLine($"save: {file}"); }
            else
            {
                // With no match, FirstOrDefault on a value tuple yields the default tuple, whose
                // step is null.
                var job = Jobs.FirstOrDefault(j => j.step == step);
                if (job.step == null)
                {
                    Console.Error.WriteLine("unknown step: " + step);
                    // Steps before this one have already run, and OnShutdown is not called.
                    return 2;
                }
                // App's handler fields are static, hence the null target.
                object handler = appType.GetField(job.handler).GetValue(null);
                if (job.data != null)
                {
                    string value = queue.Dequeue();
                    // export's endpoint, open-link's url and self-update's ImportData are passed
                    // as given. Every other data argument is a file path whose text is passed. For
                    // example, "import a.json" sets ImportData to the contents of a.json.
                    bool isFile = step != "export" && step != "open-link" && step != "self-update";
                    Set(handler, job.data, isFile ? File.ReadAllText(value) : value);
                }
                // export takes a second argument: a file whose text becomes HeadersData.
                if (step == "export") Set(handler, "HeadersData", File.ReadAllText(queue.Dequeue()));
                // Only handlers that declare a sandboxProp property get it. This check looks at
                // properties, not fields.
                if (sandbox && handler.GetType().GetProperty("sandboxProp") != null) Set(handler, "sandboxProp", true);

                ((ExternalEvent)appType.GetField(job.handler.Replace("Handler", "Event")).GetValue(null)).Raise();

                // Matched by simple name across every type in the add-in. First throws when no
                // type has that name.
                var resultType = assembly.GetTypes().First(t => t.Name == job.result);
                // A result class exposes either a static field status or a static property Result,
                // and status is tried first.
                object result = resultType.GetField("status")?.GetValue(null) ?? resultType.GetProperty("Result").GetValue(null);
                Console.WriteLine($"{step}: {JsonConvert.SerializeObject(result)}");
            }
        }

        app.OnShutdown(session.UIControlledApplication);
        return 0;
    }

    /// <summary>
    /// Looks for a public property first, then a public field. If the member is neither, GetField
    /// returns null and SetValue throws NullReferenceException.
    /// </summary>
    static void Set(object handler, string member, object value)
    {
        var property = handler.GetType().GetProperty(member);
        if (property != null) property.SetValue(handler, value);
        else handler.GetType().GetField(member).SetValue(handler, value);
    }
}
