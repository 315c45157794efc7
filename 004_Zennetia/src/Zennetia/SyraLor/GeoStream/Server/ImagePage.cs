/*
 * Serves a map layer's legend as a PNG image in response to a query such as type=legend&layer=id.
 * OnInit checks the GeoStream server licence, then authenticates the request, and only then
 * registers an asynchronous task for the page. BeginDoWork runs _doWork on a delegate invocation,
 * passing along the request's HttpContext. _doWork fetches the legend from LayerHandler and writes
 * it to the response, logging failures through HandleException.
 */
using System;
using System.Web.UI;
using System.Web;
using Zennetia.SyraLor.ImageUtils;
using Zennetia.SyraLor.Diagnostics;
using Zennetia.SyraLor.GeoStream.Authentication;
using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor.GeoStream.Server
{
    /// <summary>
    /// Serves map layer images, such as legends, asynchronously.
    /// </summary>
    public class ImagePage : Page
    {
        private AuthenticatedUser user;

        /// <summary>
        /// Handles the image request.  Only the legend for now.
        /// </summary>
        /// <param name="e">The parameter args.</param>
        protected override void OnInit(EventArgs e)
        {
            SyraLorLicense.CheckCanUseGeoStreamServer();
            
            base.OnInit(e);
            // Without a "type" value, nothing is written and no asynchronous work is registered.
            if (null == Request["type"])
            {
                return;
            }

            try
            {
                AuthenticateUser();
            }
            catch (Exception exception)
            {
                // AuthenticateUser has already logged the failure, so only its message is sent
                // back, and the image work is never scheduled.
                Response.Write(exception.Message);
                return;
            }

            // The page waits for the IAsyncResult returned by BeginDoWork before it finishes
            // rendering.
            this.Page.AddOnPreRenderCompleteAsync(
                new BeginEventHandler(BeginDoWork),
                new EndEventHandler(EndDoWork));
        }

        private void _doWork(HttpContext oldContext)
        {
            // The work runs on a different thread, where HttpContext.Current is not this request's
            // context. Restoring it lets Request, Response and Server refer to this request.
            HttpContext.Current = oldContext;

            string appRoot = oldContext.Server.MapPath("");
            Response.ContentType = "image/png";
                        
            System.Drawing.Image legend = null;

            string typeString = Request["type"];
            // Only the exact, case-sensitive value "legend" is handled; any other type leaves just
            // the PNG content type set.
            if (typeString.CompareTo("legend") == 0)
            {
                string layerId = Request["layer"];
                if (!string.IsNullOrEmpty(layerId))
                {
                    try
                    {
                        legend = LayerHandler.GetLegend(layerId, appRoot);
                    }
                    catch (Exception ex)
                    {
                        HandleException(ex);
                        // The legend stays null here, so no image is written after the error text.
                        legend = null;
                        Response.Write(ex.Message);
                    }
                }
            }

            if (legend != null)
            {
                ASPGraphicsUtils.WriteToOutputAsPNG(legend, Response);
            }

        }
        private delegate void RenderLegendHandler(HttpContext context);

        /// <summary>
        /// Authenticates the request.
        /// </summary>
        private void AuthenticateUser()
        {
            try
            {
                user = ServerAuthenticator.ValidateRequest(Request);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                // The exception is rethrown after logging so that OnInit can report its message
                // and stop.
                throw;
            }            
        }

        /// <summary>
        /// Logs an exception and what the client requested.
        /// </summary>
        /// <param name="ex">The exception being handled.</param>
        private void HandleException(Exception ex)
        {
            Log.LogException(ex, "Image exception");

            //log the request
            Log.Error("Request was: {0}\n\n\n", HttpUtility.UrlDecode(Request.RawUrl));
        }

        private IAsyncResult BeginDoWork(object src, EventArgs e,
            AsyncCallback cb, object extraData)
        {
            RenderLegendHandler work = new RenderLegendHandler(_doWork);
            // The context is captured on the request thread; cb is called when _doWork completes,
            // which lets the page resume.
            return work.BeginInvoke(HttpContext.Current, cb, extraData);

        }

        /// <summary>
        /// There is nothing to collect here, because _doWork has already written its output to
        /// Response.
        /// </summary>
        private static void EndDoWork(IAsyncResult ar)
        {
        }
    }
}
