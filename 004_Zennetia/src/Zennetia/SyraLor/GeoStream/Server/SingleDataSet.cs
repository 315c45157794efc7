using Zennetia.SyraLor.Internal;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.Repositories;

namespace Zennetia.SyraLor.GeoStream.Server
{
    /// <summary>
    /// Builds its repository from the files matching one glob.
    /// </summary>
    [JSONSerializable]
    class SingleDataSet : DataSet
    {
        /// <summary>A file glob with a single * character that replaces the repository number.</summary>
        string m_fileGlob;

        /// <summary>Called by deserialization</summary>
        private SingleDataSet() { }
        
        internal SingleDataSet(string name, string fileGlob)
            : base(name)
        {
            m_fileGlob = fileGlob;
        }

        protected Repositories.LocalRepository CreateRepositoryFromFileName(string fileName)
        {
            // Only an exact, case-sensitive ".gbfs" extension is accepted. Any other file matching
            // the glob aborts the whole CreateRepository with RepositoryLoadException.
            if ( Path.GetExtension(fileName) == ".gbfs")
                return new Repositories.SimpleRepository(fileName);

            throw new RepositoryLoadException("The filename " + fileName + " does not contain a valid syralor repository file extension.");
        }

        protected internal override Repository CreateRepository()
        {
            // If there's no defined *path* in which to look for databases
            if ( string.IsNullOrEmpty(m_fileGlob) )
            {
                // Return a multi-repository with no contained repositories
                return new MultiRepository(new Repositories.LocalRepository[0]);
            }

            // The directory part is taken literally and only the file name part acts as the
            // pattern. A missing directory throws DirectoryNotFoundException.
            DirectoryInfo dirInfo = new DirectoryInfo(Path.GetDirectoryName(m_fileGlob));
            FileInfo[] files = dirInfo.GetFiles(Path.GetFileName(m_fileGlob));
            List<Repositories.LocalRepository> repoList = new List<Repositories.LocalRepository>();
            // With no matches the list stays empty, which gives a MultiRepository with no members,
            // the same as an empty glob.
            foreach ( FileInfo fi in files )
                repoList.Add(CreateRepositoryFromFileName(fi.FullName));

            // If there's only one repo, create a single repo out of it.
            if (repoList.Count == 1)
                return repoList[0];

            // If there's more than one, glob them together.
            return new Repositories.MultiRepository( repoList.ToArray() );
        }
    }
}
