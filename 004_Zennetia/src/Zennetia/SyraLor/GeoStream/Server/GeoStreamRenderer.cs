using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Zennetia.SyraLor;

namespace Zennetia.SyraLor.GeoStream.Server
{
    using Zennetia.SyraLor.Exceptions;
    using System.Drawing;
    
    /// <summary>
    /// A map renderer which can be plugged into geostream.
    /// </summary>
    public abstract class GeoStreamRenderer : Tile, IMapRenderer
    {
        protected GeoStreamRenderer(){}
        
        /// <summary>Get the time that this renderer's output expires.</summary>
        /// <remarks>Minimum 1 minute.</remarks>
        public abstract TimeSpan ExpiresAfter { get; }
        
        /// <summary>
        /// Perform validation to ensure logic in this class is compatible with its configuration.
        /// </summary>
        internal void ValidateSettings()
        {
            // ExpiresAfter is checked against 60 seconds, so a renderer whose output expires
            // sooner is refused at page load rather than rendered.
            if (ExpiresAfter.TotalSeconds < MinimumSecondsForValidRenderer)
                throw new GSRendererException("ExpiresAfter must be at least 1 minute.");
            
            // CacheId is checked character by character against the file-name-invalid set, because
            // it is meant to be used as part of a file name.
            var invalidChars = Path.GetInvalidFileNameChars();
            foreach (char c in invalidChars)
                if (CacheId.IndexOf(c) != -1)
                    throw new GSRendererException("CacheId must contain filename-valid characters.");
        }
        
        /// <summary>
        /// Render your client-specific renderer.
        /// Override this with the real world content you want.
        /// </summary>
        /// <param name="graphics">The graphics object to draw to.</param>
        /// <param name="rc">Rendering context.  Contains all the other information you might need.</param>
        public abstract void Render(Graphics graphics, RenderContext rc);
        
        /// <summary> The unique id for this renderer's output.  This is expected to change whenever the output does. </summary>
        /// <returns> The string which uniquely identifies this renderer's output.  This MUST be filesystem valid. </returns>
        public virtual string CacheId { get  { return String.Empty; } }
        
        /// <summary>
        /// Specify if the output of this render changes based on the SyraLor data.  This is uncommon.
        /// </summary>
        public virtual bool DataDependentCache { get { return false; } }
        
        /// <summary>
        /// If multiple images are requested (border==true), this specifies the modes which need to be included.
        /// This only applies to the images other than the central one which contains the data actuall being displayed.
        /// </summary>
        public virtual RenderMode RequiredRendermodes { get { return RenderMode.PostLabelling; } }
        
        /// <summary>
        /// Property Bounds.<br/>
        /// Returns an approximated BoundingBox for the extents of this tiles contents.
        /// This may include items that are not from the tile but a tight fit should be attempted.
        /// </summary>
        public virtual BoundingBox Bounds { get { return null; } }
        
        /// <summary>
        /// Sixty seconds is the floor ValidateSettings enforces for ExpiresAfter.
        /// </summary>
        private const int MinimumSecondsForValidRenderer = 60;
        
        // Load params.
        protected static bool TryParseParams(string keyValuePairs, out IDictionary<string, string> dict)
        {
            string[] pairs;
            string[] keyVal;
            
            try
            {
                // Input is "key=value;key=value"; empty segments such as a trailing ';' are
                // dropped, so "a=1;;b=2;" gives two pairs.
                pairs = keyValuePairs.Trim().Split(new char[]{';'}, StringSplitOptions.RemoveEmptyEntries);
                dict = new Dictionary<string, string>();
                
                foreach (var pair in pairs)
                {
                    // A value that itself contains '=' splits into three parts and fails the whole
                    // parse, e.g. "k=a=b".
                    keyVal = pair.Split(new char[]{'='});
                    if (keyVal.Length != 2)
                    {
                        // Any malformed pair discards everything parsed so far, so callers get
                        // either every pair or none.
                        dict = null;
                        return false;
                    }
                    // A repeated key keeps its last value, and keys and values are trimmed of
                    // whitespace.
                    dict[keyVal[0].Trim()] = keyVal[1].Trim();
                }
                
                return true;
            }
            catch {
                // A null keyValuePairs throws on Trim and lands here, so a null string parses as
                // failure, not as an empty dictionary.
                dict = null;
                return false;
            }
        }
        
        /// <summary>
        /// Validate config prior to the service being loaded.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Settings are validated before the base page load, so an invalid renderer throws
            // before any base work runs.
            ValidateSettings();
            base.Page_Load(sender, e);
        }
    }
}
