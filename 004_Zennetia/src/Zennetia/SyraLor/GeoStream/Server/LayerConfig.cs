using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor.GeoStream.Server
{
	[XmlRoot("Layers")]
	[EditorBrowsable(EditorBrowsableState.Never)]
	[Browsable(false)]
	public class LayersConfig : ILayersConfig
	{
		[Unobfuscated]
		internal const int DefaultOpacity          = 50;
		[Unobfuscated]
		internal const int DefaultExpiryMinutes    = 60;
		[Unobfuscated]
		internal const int DefaultRequestTimeoutSeconds = 30;

		[Unobfuscated]
		internal const string RenderModeOverlay = "overlay";
		[Unobfuscated]
		internal const string RenderModeUnderlay = "underlay";

		internal LayersConfig()
		{
			LegacyLayers = new List<LegacyLayer>();
			WmsLayers = new List<WmsLayer>();
			RendererLayers = new List<RendererLayer>();
		}

		public static LayersConfig Load(string userDataFileName)
		{
			// A missing file yields null from the serializer, and Load returns that null without
			// further checks.
			var config = LayerSerializer.Deserialize<LayersConfig>(userDataFileName);

			if (config != null)
			{
				// Legacy Layer elements alone are accepted, as are newer elements alone; the
				// exception fires only when both appear.
				if (config.LegacyLayers.Count > 0)
				{
					if (config.WmsLayers.Count > 0 || config.RendererLayers.Count > 0)
					{
						throw new InvalidOperationException(string.Format("Update all 'Layer' nodes in {0} to 'WMSLayer'",
						                                                  userDataFileName));
					}
				}
			}

			return config;
		}

		[XmlElement("Layer")]
		public List<LegacyLayer> LegacyLayers { get; set; }

		[XmlElement("WMSLayer")]
		public List<WmsLayer> WmsLayers { get; set; }

		[XmlElement("GeoStreamRenderer")]
		public List<RendererLayer> RendererLayers { get; set; }
	}

	[Serializable]
	[XmlRoot("RendererLayer")]
	[JSONSerializable]
	public class RendererLayer : IServerLayer
	{
		internal RendererLayer()
		{
			Opacity = LayersConfig.DefaultOpacity;
			Params = string.Empty;
			Description = string.Empty;
			Tag = string.Empty;
		}

		[Serialize]
		[XmlAttribute]
		public string Name { get; set; }

		[Serialize]
		[XmlAttribute]
		public string Description { get; set; }

		[XmlAttribute]
		public int Opacity { get; set; }

		[XmlAttribute]
		public string Renderer { get; set; }

		[Serialize]
		[XmlAttribute]
		public string Tag { get; set; }

		/// <summary>
		/// ExpiryMinutes is ignored by XML, so a renderer layer read from file keeps 0 unless code
		/// sets it.
		/// </summary>
		[XmlIgnore]
		[Serialize]
		public int ExpiryMinutes { get; set; }

		[Serialize]
		public string RenderMode { get { return LayersConfig.RenderModeOverlay; } set { } }

		[Serialize]
		public string Copyright { get { return String.Empty; } set { } }

		[XmlAttribute]
		public string Params { get; set; }

		public bool HasLegend
		{
			get { return false; }
		}
	}

	[Serializable]
	[XmlRoot("WMSLayer")]
	[JSONSerializable]
	public class WmsLayer : IServerLayer 
	{
		
		private Uri m_Url;
		private Uri m_LegendUrl;

		internal string m_UrlString;
		[Serialize]
		internal string m_LegendUrlString;

		/// <summary>
		/// Unrecognized attributes and elements on a WMS layer land in these arrays, so they don't
		/// raise LayerSerializer's unknown-node errors.
		/// </summary>
		[XmlAnyAttribute]
		public XmlAttribute[] XAttributes;

		[XmlAnyElement]
		public XmlElement[] XElements;



		internal WmsLayer()
		{
			ExpiryMinutes = LayersConfig.DefaultExpiryMinutes;
			RequestTimeoutSeconds = LayersConfig.DefaultRequestTimeoutSeconds;
			MaxTileSize = int.MaxValue;
			TilePortionAllowedErrorStrings = String.Empty;
			Copyright = String.Empty;
			Opacity = LayersConfig.DefaultOpacity;
			Description = string.Empty;
			Tag = string.Empty; 
			EnableRetina = true;
		}

		[XmlAttribute]
		[Serialize]
		public string Name { get; set; }

		[XmlAttribute]
		[Serialize]
		public string Description { get; set; }

		[XmlAttribute]
		public int Opacity { get; set; }

		[Serialize]
		[XmlAttribute]
		public string Tag { get; set; }

		/// <summary>
		/// Type always reports WMS; a value read from XML is discarded.
		/// </summary>
		[XmlAttribute]
		public string Type { get { return "WMS"; } set { } }

		[Serialize]
		[XmlAttribute]
		public string RenderMode { get; set; }

		[XmlAttribute]
		public SRS SRS { get; set; }

		[XmlIgnore]
		public Uri Url
		{
			get { return m_Url; }
			set { m_Url = value; }
		}

		[XmlIgnore]
		public Uri LegendUrl
		{
			get { return m_LegendUrl; }
			set { m_LegendUrl = value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[XmlAttribute("Url")]
		public string UrlString
		{
			// XML sets only the raw string; once Url is assigned, the getter returns the Uri's
			// text instead.
			get { return Url == null ? m_UrlString : Url.ToString(); }
			set { m_UrlString = value; }
		}

		[XmlAttribute]
		public string AuthUrl { get; set; }

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[XmlAttribute("LegendUrl")]
		public string LegendUrlString
		{
			// The getter reads LegendUrl while the setter writes m_LegendUrlString, so a value
			// read from XML is not returned here until LegendUrl is assigned.
			get { return LegendUrl == null ? null : LegendUrl.ToString(); }
			set { m_LegendUrlString = value; }
		}

		[XmlAttribute]
		[Serialize]
		public int ExpiryMinutes { get; set; }

		[Serialize]
		[XmlAttribute]
		public int RequestTimeoutSeconds { get; set; }

		[XmlAttribute]
		public int MaxTileSize { get; set; }

		[XmlAttribute]
		public string TilePortionAllowedErrorStrings { get; set; }
		
		/// <summary>
		/// Splits on commas: "a,b" gives two entries, and the default empty string gives one empty
		/// entry.
		/// </summary>
		public string[] TilePortionAllowedErrorStringList { get { return TilePortionAllowedErrorStrings.Split(','); } }

		[Serialize]
		[XmlAttribute]
		public string Copyright { get; set; }

		[Serialize]
		[XmlAttribute]
		public bool EnableRetina { get; set; }

		public bool HasLegend
		{
			get
			{
				// Depends on the raw legend string read from XML, not on LegendUrl.
				return !String.IsNullOrEmpty(m_LegendUrlString);
			}
		}
	}

	/// <summary>
	/// Has the same members as WmsLayer and is read from legacy Layer elements.
	/// </summary>
	[Serializable]
	[XmlRoot("Layer")]
	[JSONSerializable]
	public class LegacyLayer : WmsLayer
	{
	}
}
