/*
 * Loads a family file into a document inside its own transaction, and reports whether a family
 * with a given name is already present by asking the element collector.
 */
using Autodesk.Revit.DB;
using GalreRo.Collector.Interfaces;

namespace GalreRo.Importers
{
    public class LoadableFamiliesImporter : ILoadableFamiliesImporter
    {
        public Family FamilyImport(Document doc, string importPathDirectory)
        {
            Family family = null;
            // A null or empty path returns null without opening a transaction.
            if(!string.IsNullOrEmpty(importPathDirectory))
            {
                using (Transaction t = new Transaction(doc, "Import Family"))
                {
                    t.Start();
                    doc.LoadFamily(importPathDirectory, out family);
                    t.Commit();
                }
            }
            return family;
        }
        public bool CheckFamilyExists(Document doc, IElementCollector elementCollector, string familyName)
        {
            Element typeFamily = elementCollector.GetElementOfTypeByName(doc, typeof(Family), familyName);
            if (typeFamily != null)
            {
                return true;
            }
            return false;
        }
    }
}
