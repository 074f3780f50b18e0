/* Stand-in for the CAD host's .NET API: DatabaseServices symbol tables (blocks, layers, text styles, registered applications) and their records. */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Colors;

namespace Autodesk.AutoCAD.DatabaseServices
{
    // Records by name; names compare without case, as in the drawing.
    public abstract class SymbolTable : DBObject
    {
        private readonly Dictionary<string, ObjectId> m_Records = new Dictionary<string, ObjectId>(StringComparer.OrdinalIgnoreCase);

        public ObjectId this[string key]
        {
            get { return m_Records[key]; }
        }

        public bool Has(string key)
        {
            return m_Records.ContainsKey(key);
        }

        public ObjectId Add(SymbolTableRecord value)
        {
            if (Has(value.Name))
            {
                // A duplicate name throws ArgumentException in this stub, whereas the host's table
                // raises its own runtime exception for a duplicate record name.
                throw new ArgumentException("The table already holds " + value.Name + ".");
            }
            ObjectId id = ObjectId.Database.Add(value);
            m_Records.Add(value.Name, id);
            return id;
        }
    }

    public abstract class SymbolTableRecord : DBObject
    {
        public string Name { get; set; }
    }

    public class BlockTable : SymbolTable
    {
    }

    public class BlockTableRecord : SymbolTableRecord
    {
        public const string ModelSpace = "*Model_Space";

        /// <summary>
        /// The stub only gives the entity a handle in the database and keeps no list of the block's
        /// entities, while the host's AppendEntity adds the entity to this block record.
        /// </summary>
        public ObjectId AppendEntity(Entity entity)
        {
            return ObjectId.Database.Add(entity);
        }
    }

    public class LayerTable : SymbolTable
    {
    }

    public class LayerTableRecord : SymbolTableRecord
    {
        public Color Color { get; set; }
    }

    public class TextStyleTable : SymbolTable
    {
    }

    public class RegAppTable : SymbolTable
    {
    }

    public class RegAppTableRecord : SymbolTableRecord
    {
    }

    public static class SymbolUtilityServices
    {
        // The file name without folder and extension.
        public static string GetSymbolNameFromPathName(string pathName, string extension)
        {
            return System.IO.Path.GetFileNameWithoutExtension(pathName);
        }

        // Replaces the characters that a symbol name may not hold with underscores.
        public static string RepairSymbolName(string oldName, bool allowVerticalBar)
        {
            char[] chars = oldName.Trim().ToCharArray();
            for (int i = 0; i < chars.Length; i++)
            {
                if ("<>/\\\":;?*=,`".IndexOf(chars[i]) >= 0 || (chars[i] == '|' && !allowVerticalBar) || char.IsControl(chars[i]))
                {
                    chars[i] = '_';
                }
            }
            return new string(chars);
        }
    }
}
