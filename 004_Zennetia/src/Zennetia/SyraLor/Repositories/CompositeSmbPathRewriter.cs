/*
 * Combines several path rewriters into one by asking each in array order and returning the first
 * non-null result, so earlier entries take precedence; null means no rewriter matched, including
 * when the array is empty.
 */
namespace Zennetia.SyraLor.Repositories
{
    public class CompositeSmbPathRewriter : ISmbPathRewriter
    {
        private ISmbPathRewriter[] rewriters;
         
        #region Constructor

        private CompositeSmbPathRewriter(ISmbPathRewriter[] rewriters)
        {
            this.Rewriters = rewriters;
        }
	
        #endregion

        #region Properties

        private ISmbPathRewriter[] Rewriters
        {
            get { return rewriters; }
            set { rewriters = value; }
        }

        #endregion

        #region Factory Methods

        /// <summary>
        /// The caller's array is stored as is, so later changes to its elements change which
        /// rewriters are tried.
        /// </summary>
        public static CompositeSmbPathRewriter FromArray(ISmbPathRewriter[] rewriters)
        {
            return new CompositeSmbPathRewriter(rewriters);
        }		


        #endregion

        public string Rewrite(string smbPath)
        {
            foreach (ISmbPathRewriter rewriter in Rewriters)
            {
                string result = rewriter.Rewrite(smbPath);
                if (result != null)
                    return result;
            }
            return null;
        }
    }
}
