using System.Linq;
using System.Web.Services.Description;
using Zennetia.SyraLor.Internal;
using System.IO;
using System.Runtime.CompilerServices;

namespace Zennetia.SyraLor.GeoStream.Server
{
    [JSONSerializable]
    public abstract class DataSet
    {
        readonly private object m_padlock = new object();

        /// <summary>
        /// This method is only here so that we can override it in the MockDataSet.
        /// This way we can COMPLETELY seperate the mock dataset from any actual
        /// Repository objects. Don't call it DataSet.Create() so that we avoid
        /// potential conflicts with deserialization.
        /// </summary>
        protected internal abstract Repositories.Repository CreateRepository();

        /// <summary>
        /// Leaves name and countries null until they are filled in some other way.
        /// </summary>
        protected internal DataSet()
        {
            
        }

        protected internal DataSet(string name)
        {
            this.m_name = name;
        }

        private Repositories.Repository m_repository;

        [Serialize]
        private string m_name;

        [Serialize]
        private Country[] m_countries;

        public string Name { get { return m_name; } }

        public Country[] Countries {
            get
            {
                if (m_countries == null)
                {
                    lock (m_padlock)
                    {
                        if (m_countries == null)
                        {
                            // Reads Repository, which takes m_padlock again. C# lock is re-entrant
                            // on one thread, so this does not deadlock. Countries restored from
                            // serialized data skip creating the repository.
                            m_countries = Repository.Countries;
                        }
                    }
                }
                return m_countries;
            }
        }

        protected internal virtual Repositories.Repository Repository
        {
            get
            {
                if (m_repository == null)
                {
                    lock(m_padlock)
                    {
                        if(m_repository == null)
                        {
                            // Double-checked so CreateRepository runs at most once per instance.
                            m_repository = CreateRepository();
                        }
                    }
                }
                return m_repository;
            }
        }
    }
}
