using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Web;
using System.Web.UI;
using Support;
using Zennetia.SyraLor.Diagnostics;
using Zennetia.SyraLor.Exceptions;
using Zennetia.SyraLor.GeoStream.Authentication;
using Zennetia.SyraLor.ImageUtils;

namespace Zennetia.SyraLor.GeoStream.Server
{
	/// <summary>
	/// Base of the tile pages (Tile, StackTile, the overlays): on load it reads the tile
	/// parameters ("t"), checks the caller when the page needs it and hands over to DoRequest;
	/// errors become an HTTP error with a text message. It also builds super tiles for the
	/// requests and writes images to the response.
	/// </summary>
	public abstract class TileBase : Page, ITile
	{
		/// <summary>Styles that tile requests may name with the "s" parameter, by name.</summary>
		internal static readonly Dictionary<string, MapStyle> RequestableStyles = new Dictionary<string, MapStyle>();

		/// <summary>Uploaded styles by content hash.</summary>
		internal static readonly Dictionary<string, MapStyle> renderingParams = new Dictionary<string, MapStyle>();

		protected ILogger Logger = GeoStreamSettings.RequestLogger;

		/// <summary>Whether the caller must be signed in.</summary>
		protected virtual bool AuthenticationRequired
		{
			get { return true; }
		}

		protected abstract void DoRequest(AuthenticatedUser user, TileParams tileParams, bool debug);

		private bool loaded;

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			Page_Load(this, e);
		}

		/// <summary>Serves the request; runs once, whether ASP.NET wires it to Load or OnLoad calls it.</summary>
		protected void Page_Load(object sender, EventArgs e)
		{
			if (loaded) return;
			loaded = true;
			try
			{
				var tileParams = new TileParams(Request);
				AuthenticatedUser user = null;
				if (AuthenticationRequired)
				{
					user = ServerAuthenticator.ValidateRequest(Request);
				}
				Logger = GeoStreamSettings.RequestLogger.WithRequest(Guid.NewGuid().ToString(), () => Request.RawUrl);
				DoRequest(user, tileParams, Request["debug"] == "1");
			}
			catch (AuthenticationException ex)
			{
				RespondErrorMessage(ex.Message, HttpStatusCode.Unauthorized);
			}
			catch (HttpException ex)
			{
				RespondErrorMessage(ex.Message, (HttpStatusCode)ex.GetHttpCode());
			}
			catch (Exception ex)
			{
				RespondErrorMessage(ex);
			}
		}

		/// <summary>A transparent tile of the requested size.</summary>
		internal static Bitmap GenerateBlankTile(TileParams tileParams)
		{
			var bitmap = new Bitmap(tileParams.TileSize, tileParams.TileSize, PixelFormat.Format32bppArgb);
			using (Graphics graphics = Graphics.FromImage(bitmap))
			{
				graphics.Clear(Color.Transparent);
			}
			return bitmap;
		}

		/// <summary>The image sent when the real tile can not be made.</summary>
		protected virtual Bitmap FallbackImage(TileParams tileParams)
		{
			return GenerateBlankTile(tileParams);
		}

		/// <summary>The part of a cache key that identifies the requested tile.</summary>
		protected virtual string GetCacheKey(TileParams tileParams)
		{
			return string.Format("{0},{1},{2},{3},{4},{5}", tileParams.X, tileParams.Y, tileParams.TileSize,
				tileParams.TilesPerSuperTile, tileParams.Zoom, tileParams.DisplayScale);
		}

		#region ITile

		public void ResponseAppendHeader(string name, string value)
		{
			Response.AppendHeader(name, value);
		}

		public void ResponseWriteToOutput(byte[] imageBytes, int offset, int count)
		{
			Response.OutputStream.Write(imageBytes, offset, count);
		}

		public void ResponseTransmitFile(string filename)
		{
			Response.TransmitFile(filename);
		}

		public bool ResponseIsClientConnected
		{
			get { return Response.IsClientConnected; }
		}

		public int ResponseExpires
		{
			get { return Response.Expires; }
			set { Response.Expires = value; }
		}

		public string ResponseCacheControl
		{
			get { return Response.CacheControl; }
			set { Response.CacheControl = value; }
		}

		public HttpCachePolicy ResponseCaching
		{
			get { return Response.Cache; }
		}

		public string ResponseContentType
		{
			get { return Response.ContentType; }
			set { Response.ContentType = value; }
		}

		public void RespondErrorMessage(Exception ex)
		{
			Logger.LogException(ex);
			var tileException = ex as TileRequestException;
			RespondErrorMessage(ex.Message, tileException != null ? (HttpStatusCode)tileException.StatusCode : HttpStatusCode.InternalServerError);
		}

		public void RespondErrorMessage(string message, HttpStatusCode httpStatusCode)
		{
			Response.Clear();
			Response.StatusCode = (int)httpStatusCode;
			Response.ContentType = "text/plain";
			Response.Write(message);
		}

		/// <summary>
		/// Makes the super tile the request falls in and draws it with the style, its parameters
		/// set from the given values first.
		/// </summary>
		public SuperTile GenerateSuperTile(TileParams tileParams, MapStyle style, Dictionary<string, float> parameters, TileRequestType reqT, string wmsLayer, MapType mapType, IMapRenderer renderer, TileCacheSettings cacheSettings)
		{
			if (cacheSettings == null)
			{
				cacheSettings = new TileCacheSettings();
			}
			cacheSettings.TileRequestType = reqT;
			if (style == null)
			{
				style = MapStyleRegistry.GetDefaultStyle();
			}
			if (parameters != null)
			{
				style = style.Clone();
				foreach (KeyValuePair<string, float> parameter in parameters)
				{
					if (style.HasParameter(parameter.Key))
					{
						style.SetParameter(parameter.Key, parameter.Value);
					}
				}
			}
			SuperTile superTile = new LocalMapSuperTile(new SuperTileParams(tileParams), mapType, renderer, reqT, cacheSettings);
			superTile.Render(style);
			return superTile;
		}

		/// <summary>Merges already drawn super tiles into one.</summary>
		public SuperTile GenerateSuperTile(MapStyle style, TileCacheSettings cacheSettings, SuperTile[] superTiles)
		{
			SuperTile superTile = new MultiSuperTile(cacheSettings, superTiles);
			superTile.Render(style);
			return superTile;
		}

		public void WritePNGToResponse(Bitmap bmp)
		{
			ASPGraphicsUtils.WriteToOutputAsPNG(bmp, Response);
		}

		public void WritePNGToResponse(Bitmap bmp, out int imageSizeBytes)
		{
			ASPGraphicsUtils.WriteToOutputAsPNG(bmp, Response, out imageSizeBytes);
		}

		#endregion
	}
}
