/*
 * Holds a repository's name, Guid and StampedItem kind. The constructor sets all three, and they
 * are exposed only through get-only properties, so a descriptor cannot change after it is built.
 */
using System;

namespace Support
{
    internal class RepositoryDescriptor
    {
        private string m_name;
        private Guid m_id;
        private StampedItem m_kind;

        public RepositoryDescriptor(string name, Guid id, StampedItem kind)
        {
            m_name = name;
            m_id = id;
            m_kind = kind;
        }

        public string Name
        {
            get { return m_name; }
        }

        public Guid Id
        {
            get { return m_id; }
        }

        public StampedItem Kind
        {
            get { return m_kind; }
        }
    }
}
