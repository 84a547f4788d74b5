/*
 * Drives TypesManager.LoadFamilyTypes against a family file written to a temporary folder, once
 * through the SelectType dialog and once in sandbox mode with no dialog answered. Each load opens
 * the file from the test's own Session, brings the chosen types into the project and closes the
 * family document again. A WinForms timer is armed before the load call to answer the dialog,
 * because the load blocks while the dialog is shown.
 */
using Autodesk.Revit.DB;
using GalreRo.ExternalEvents.Result;
using GalreRo.RevitDBManager;
using GalreRo.Windows_Forms;
using RevitStandIn;
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace GalreRo.Tests.Types
{
    public class TypesManagerTests : IDisposable
    {
        readonly Session session = new Session();
        readonly Document doc;
        readonly TypesManager typesManager = new TypesManager();
        /// <summary>
        /// A random folder name under the temp path keeps each test's files apart, and Dispose
        /// deletes the folder with its contents.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public TypesManagerTests()
        {
            doc = session.NewProject();
            typesManager.SetRevitDocument(session.UIApplication);
            Directory.CreateDirectory(folder);
            // The family file is plain text holding its category and then three type names, listed
            // in no sorted order.
            File.WriteAllLines(Path.Combine(folder, "Door.rfa"), new[] { "category=OST_Doors", "type=900 x 2100", "type=800 x 2000", "type=1000 x 2100" });
        }

        public void Dispose() => Directory.Delete(folder, true);

        /// <summary>Loads Door.rfa as the product importer does: opens the family file, loads its types, closes it.</summary>
        Family Load(EventResult result, bool sandbox)
        {
            var familyDoc = session.Application.OpenDocumentFile(Path.Combine(folder, "Door.rfa"));
            try
            {
                return typesManager.LoadFamilyTypes(familyDoc, "Door", false, result, sandbox);
            }
            finally
            {
                // The close sits in finally so the family document is shut even when loading
                // throws; true is passed as its save flag.
                familyDoc.Close(true);
            }
        }

        /// <summary>
        /// Names are sorted ordinally as strings so the asserts don't depend on load order, which
        /// places 1000 x 2100 before 800 x 2000.
        /// </summary>
        string[] TypeNames(Family family) => family.GetFamilySymbolIds().Select(id => doc.GetElement(id).Name).OrderBy(n => n).ToArray();

        /// <summary>Answers the next SelectType dialog as a user would: moves the first available type, then presses OK or Cancel.</summary>
        static void AnswerSelectType(string button)
        {
            // This timer ticks on the UI message loop, which the modal dialog keeps pumping, so it
            // can poll every 50 ms for the dialog to appear.
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                var form = Application.OpenForms.OfType<SelectType>().FirstOrDefault();
                if (form == null) return;
                // Disposing the timer on the first tick that finds the dialog makes each call
                // answer only one dialog.
                timer.Dispose();
                form.Controls.OfType<ListBox>().First().SelectedIndex = 0;
                form.Controls.OfType<Button>().First(b => b.Text == ">").PerformClick();
                form.Controls.OfType<Button>().First(b => b.Text == button).PerformClick();
            };
            timer.Start();
        }

        [Fact]
        public void LoadFamilyTypes_loads_the_types_chosen_in_the_dialog()
        {
            var cancelled = new EventResult();
            // The answer is armed before Load, since Load does not return until the dialog closes.
            AnswerSelectType("Cancel");
            Assert.Null(Load(cancelled, false));
            // A cancelled choice returns null yet leaves Status true, and nothing is loaded into
            // the project.
            Assert.True(cancelled.Status);
            Assert.Empty(new FilteredElementCollector(doc).OfClass(typeof(Family)));

            AnswerSelectType("OK");
            var family = Load(new EventResult(), false);

            // Only one type arrives, the first in the dialog's list, which the expected name shows
            // to be 1000 x 2100.
            Assert.Equal(new[] { "1000 x 2100" }, TypeNames(family));
            Assert.Equal(BuiltInCategory.OST_Doors, (BuiltInCategory)family.FamilyCategoryId.Value);
        }

        [Fact]
        public void LoadFamilyTypes_in_sandbox_takes_every_type_and_reports_a_family_already_imported()
        {
            // No answer is armed, because in sandbox mode all three types load without a dialog.
            var family = Load(new EventResult(), true);
            Assert.Equal(new[] { "1000 x 2100", "800 x 2000", "900 x 2100" }, TypeNames(family));

            // the importer marks the loaded types with the product's BIM_UUID
            session.Application.SharedParametersFilename = Path.Combine(folder, "shared.txt");
            // An empty file is written first so the shared parameter file can be opened and given
            // a BIM group.
            File.WriteAllText(session.Application.SharedParametersFilename, "");
            var definition = session.Application.OpenSharedParameterFile().Groups.Create("BIM").Definitions
                .Create(new ExternalDefinitionCreationOptions(Constants.Constants.BIM_UUID, SpecTypeId.String.Text));
            using (var t = new Transaction(doc, "BIM_UUID"))
            {
                t.Start();
                var doors = new CategorySet();
                doors.Insert(Category.GetCategory(doc, BuiltInCategory.OST_Doors));
                // Binding the definition by type to doors gives each door type a BIM_UUID
                // parameter that can be set.
                doc.ParameterBindings.Insert(definition, new TypeBinding(doors));
                foreach (var id in family.GetFamilySymbolIds())
                    doc.GetElement(id).LookupParameter(Constants.Constants.BIM_UUID).Set("door-1");
                t.Commit();
            }
            // The flag starts true so the test can see LoadFamilyTypes clear it.
            var again = new EventResult { FE_Show_Erorr_Message = true };

            // With its types already marked, the second sandbox load returns null with Status
            // false, and the family keeps its three types.
            Assert.Null(Load(again, true));
            Assert.False(again.Status);
            Assert.False(again.FE_Show_Erorr_Message);
            Assert.Equal(3, TypeNames(family).Length);
        }
    }
}
