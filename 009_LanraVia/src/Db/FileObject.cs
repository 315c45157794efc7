/*
 * Describes a file found in a folder: its path, name, size, modification time and an info text.
 * Sorting uses the displayed text.
 */
using System;

namespace LanraVia.Db
{
    public class FileObject : IComparable
    {
        public enum eQvmType
        {
            Unknown = 0,
            DB = 1,
            MAP = 2,
            GPX = 3,
        }

        public string Path { get;  set; }

        public string Name { get; set; }

        public long Size;

        public string FolderId { get; set; }
        public DateTime Modified;

        /// <summary>
        /// Always Unknown; the type is not derived from the path or name.
        /// </summary>
        public eQvmType Type => eQvmType.Unknown;

        private string _info;
        public string Info { get => _info;
            set => _info = value; }

        public override string ToString()
        {
            return Name + " - " + Info;
        }

        /// <summary>
        /// Compares "Name - Info" strings, so files with the same name are ordered by Info.
        /// </summary>
        public int CompareTo(object obj)
        {
            return ToString().CompareTo(obj.ToString());
        }
    }
}
