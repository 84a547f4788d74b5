/*
 * Maps Revit element types to other type descriptors, in three independent methods that share no
 * state. MappingElementTypes matches the upper-cased runtime class name of an element type by
 * substring against constants. MappingElementTypeByString matches a name exactly to an element
 * type class. MappingSystemTypeID turns an element type's exact runtime class, and for floors its
 * category, into a numeric code string.
 */
using Autodesk.Revit.DB;
using GalreRo.Constants;
using GalreRo.RevitDBManager.Interfaces;
using System;

namespace GalreRo.RevitDBManager
{
    public class Mapping : IMapping
    {
        public Mapping()
        {
        }
        public Type MappingElementTypes(ElementType elType)
        {
            Type typeEl = elType.GetType();
            // Upper-casing makes the substring checks case-insensitive against the constants; the
            // checks run in order, so the first one that matches wins.
            String typeStr = typeEl.Name.ToUpper();

            if (typeStr.Contains(Constants.Constants.TYPE_WALL))
            {
                typeEl = typeof(Wall);
            }
            else if (typeStr.Contains(Constants.Constants.TYPE_FLOOR))
            {
                typeEl = typeof(Floor);
            }
            else if (typeStr.Contains(Constants.Constants.TYPE_CEILING))
            {
                typeEl = typeof(Ceiling);
            }
            else if (typeStr.Contains(Constants.Constants.TYPE_ROOF))
            {
                typeEl = typeof(RoofBase);
            }
            // When no constant matches, the element type's own runtime class comes back unchanged.
            return typeEl;
        }
        public Type MappingElementTypeByString(string type)
        {
            // Matching uses exact equality after upper-casing, so a string that only contains a
            // constant's text does not match.
            string typeStrUpper = type.ToUpper();
            // Stays null for any string that matches no constant.
            Type typeEl = null;

            if (typeStrUpper == Constants.Constants.TYPE_WALL || typeStrUpper == Constants.Constants.CURTAIN_WALL_TYPE)
            {
                typeEl = typeof(WallType);
            }
            else if (typeStrUpper == Constants.Constants.TYPE_FLOOR || typeStrUpper == Constants.Constants.FOUNDATION_SLAB)
            {
                typeEl = typeof(FloorType);
            }
            else if (typeStrUpper == Constants.Constants.TYPE_CEILING)
            {
                typeEl = typeof(CeilingType);
            }
            else if (typeStrUpper == Constants.Constants.TYPE_ROOF)
            {
                typeEl = typeof(RoofType);
            }
            else if (typeStrUpper == Constants.Constants.FOUNDATION_WALL)
            {
                typeEl = typeof(WallFoundationType);
            }
            return typeEl;
        }
        public string MappingSystemTypeID(ElementType elType)
        {
            // Comparisons use the exact runtime class, so a subclass of a listed type matches no
            // branch.
            Type classType = elType.GetType();
            string systemType = null;

            if (classType == typeof(Wall) || classType == typeof(WallType))
            {
                systemType = "1";
            }
            // Floor without foundation slab category
            else if ((classType == typeof(Floor) || classType == typeof(FloorType)) && elType.Category.BuiltInCategory != BuiltInCategory.OST_StructuralFoundation)
            {
                // Floor types in the structural foundation category skip this branch and reach the
                // later one, which returns "7".
                systemType = "4";
            }
            else if (classType == typeof(Ceiling) || classType == typeof(CeilingType))
            {
                systemType = "3";
            }
            else if (classType == typeof(RoofBase) || classType == typeof(RoofType))
            {
                systemType = "2";
            }
            // Floor with foundation slab category
            else if ((classType == typeof(Floor) || classType == typeof(FloorType)) && elType.Category.BuiltInCategory == BuiltInCategory.OST_StructuralFoundation)
            {
                systemType = "7";
            }
            else if (classType == typeof(WallFoundation) || classType == typeof(WallFoundationType))
            {
                systemType = "8";
            }
            // Null when no branch matches.
            return systemType;
        }
    }
}
