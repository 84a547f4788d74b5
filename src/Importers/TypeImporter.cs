using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using GalreRo.Importers.Interfaces;
using GalreRo.RevitDBManager.Interfaces;
using System;

namespace GalreRo.Importers
{
    /// <summary>
    /// Makes system types from the existing ones of the project.
    /// </summary>
    public class TypeImporter : ITypeImporter
    {
        private readonly ITypesManager _typesManager;

        public TypeImporter(ITypesManager typesManager)
        {
            _typesManager = typesManager;
        }

        public Element ImportType(UIApplication app, string typeName, Type classTypeOfTheElement, BuiltInCategory categoryOfTheType)
        {
            _typesManager.SetRevitDocument(app);
            return _typesManager.CreateNewElementTypeObjectFromExistingOne(typeName, classTypeOfTheElement, categoryOfTheType);
        }
    }
}
