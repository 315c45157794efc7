using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using Zennetia.SyraLor;

namespace Zennetia.SyraLor.ZipCodes
{
	/// <summary>
	/// Every setter rebuilds and recompiles the whole style script, so each change replaces the
	/// previous style.
	/// </summary>
	public class ZipcodePolygonRenderer : IMapRenderer
	{
        #region Private Variables
        ZipCodeType zipCodeType;
        private bool filterEnabled;
        PartialCamRenderer renderer = new PartialCamRenderer();

		Color fillColor;
		Pen borderPen;

		Color backgroundColor;
		Color fontColor;

        Color haloColor;
		int haloWidth;

		private Font font;
        private List<string> zipCodes = new List<string>();
        #endregion

        /// <summary>
        /// <para>Zip Code Renderer</para>
        /// Renderer for showing polygon boundaries of Zip Codes on a map
        /// </summary>
        /// <remarks>
        /// The filtering can be turned off, and on, but any changes to the filter will be lost.
        /// </remarks>
        public ZipcodePolygonRenderer()
        {
            this.fillColor = Color.Teal;

			this.backgroundColor = Color.Transparent;
            this.haloColor = Color.Transparent;
			this.haloWidth = 3;

            // Set before UpdateStyle because it writes straight to the renderer and does not
            // rebuild the style.
            this.ShowLabels = true;
			this.fontColor = Color.Black;
			this.font = new Font(FontFamily.GenericSerif, 10);

			this.borderPen = null;
            this.zipCodes = new List<string>();

			this.UpdateStyle();
        }

		/// <summary>
        /// Set filters for the zip code by zip code. 
		/// Maximum of 200 zip codes can be supplied.
		/// </summary>
		/// <param name="zipCodes"></param>
        public void FilterZipCodes(List<string> zipCodes)
        {
            // A list of exactly 200 is accepted; each code becomes its own render line in the
            // script.
            if (zipCodes.Count > 200)
            {
                throw new System.ArgumentException("A maximum of 200 zipCodes can be filtered.");
            }

            // The caller's list is stored directly, so later changes to it show up on the next
            // style rebuild.
            this.zipCodes = zipCodes;
            this.filterEnabled = true;
			
			this.UpdateStyle();
		}

		/// <summary>
        /// Set filters for the zip code by zip code type.
        /// </summary>
        /// <param name="type">A zip code type</param>
        public void FilterZipCodes(ZipCodeType type)
        {
            // Clearing the code list matters because BuildStyleScript filters by type only when
            // the list is empty.
            this.zipCodes = new List<string>();
            this.zipCodeType = type;
            this.filterEnabled = true;

			this.UpdateStyle();
		}

		/// <summary>
        /// Clears the filter applied to the postcode range functions
        /// </summary>
        public void ClearFilter()
        {
            this.filterEnabled = false;
            this.zipCodes = new List<string>();

			this.UpdateStyle();
		}

        /// <summary>
        /// Border drawing pen.
        /// <see cref="System.Drawing.Pen"/>
        /// </summary>
        public Pen BorderPen
        {
            set { borderPen = value; this.UpdateStyle(); }
        }

        /// <summary>
        /// <para>Fill Color</para>
        /// Internal color of the printed polygon.
        /// </summary>
        public Color FillColor
        {
            set { fillColor = value; this.UpdateStyle(); }
        }

		/// <summary>
        /// <para>Show Labels</para>
        /// Whether or not the text name of the postal code should be displayed.
        /// </summary>
        public bool ShowLabels
        {
            get { return this.renderer.showLabels; }
            set { this.renderer.showLabels = value; }
        }

		/// <summary>
        /// <para>Background Colour</para>
        /// Solid colour for the entire image background.
        /// </summary>
        public Color BackgroundColor
        {
            set { backgroundColor = value; this.UpdateStyle(); }
        }

        /// <summary>
        /// <para>Font Color</para>
        /// The color the label will be drawn.
        /// <remarks>Show Labels must be true to show the labels.</remarks>
        /// </summary>
        public Color FontColor
        {
            set { fontColor = value; this.UpdateStyle(); }
        }

        /// <summary>
        /// <para>Halo Colour</para>
        /// Border colour for the polygon outline. 
        /// </summary>
        public Color HaloColor
        {
            set { haloColor = value; this.UpdateStyle(); }
        }

        /// <summary>
        /// <para>Halo Width</para>
        /// Border width for the printed shape outlines.
        /// </summary>
        public int HaloWidth
        {
            set { haloWidth = value; this.UpdateStyle(); }
        }

        /// <summary>
        /// Font used to print the label.
        /// <see cref="System.Drawing.Font"/>
        /// </summary>
        public Font Font
        {
            set { font = value; this.UpdateStyle(); }
        }
        void UpdateStyle()
        {
            ApplyStyle(BuildStyleScript());
        }
        void ApplyStyle(string script)
        {
            // The script is encoded as ASCII, so non-ASCII characters in font names or postal
            // codes become '?'.
            var cloader = new MemoryStream(System.Text.Encoding.ASCII.GetBytes(script));
            renderer.Style = MapStyle.Create(cloader);
        }
        string BuildRenderArguments()
        {
			var builder = new StringBuilder();

            // The fill colour keeps its alpha, whereas the border pen and font colours below are
            // written as RGB only.
            builder.AppendFormat(", brush<({0},{1},{2},{3})>", 
                this.fillColor.R, this.fillColor.G, this.fillColor.B, this.fillColor.A);

            if (this.borderPen != null)
            {
                builder.AppendFormat(", pen<({0},{1},{2}),{3}:{4}>", 
                    this.borderPen.Color.R, 
					this.borderPen.Color.G, 
					this.borderPen.Color.B, 
					this.borderPen.Width, 
					this.borderPen.DashStyle);
            }
            else
            {
                // Keeps the argument position of the pen when no border is set.
                builder.AppendFormat(", null");
            }

            if (this.font != null)
            {
                // This opens LABEL< without closing it; the ">:colname(POSTALCODE)>" suffix
                // appended by BuildStyleScript supplies the closing brackets.
                builder.AppendFormat(", LABEL<FONT<\"{0}{1}{2}\",{3},({4},{5},{6})",
                    this.font.Name,
                    this.font.Bold ? String.Empty : "[-bold]",
                    this.font.Italic ? "[italic]" : String.Empty,
                    this.font.Size,
                    this.fontColor.R,
                    this.fontColor.G,
                    this.fontColor.B
                    );
            }

            // The halo pen is always written, even when fully transparent with the default width
            // of 3.
            builder.AppendFormat(", pen<({0},{1},{2},{3}), {4}>",
                this.haloColor.R,
                this.haloColor.G,
                this.haloColor.B,
                this.haloColor.A,
                this.haloWidth);

            return builder.ToString();
        }
        string BuildStyleScript()
        {
            var builder = new StringBuilder();

            builder.AppendLine("begin map");
            // A transparent background adds no clear command, leaving the target image untouched
            // under the polygons.
            if (backgroundColor != Color.Transparent)
            {
                builder.AppendLine(String.Format("clear brush<({0},{1},{2},{3})>",
                backgroundColor.R,
                backgroundColor.G,
                backgroundColor.B,
                backgroundColor.A));
            }

            builder.AppendLine("begin CUSTOM polygons [gb_PostalCodes]");

            var buffer = BuildRenderArguments();
            // The closing brackets end the LABEL that BuildRenderArguments opens only with a font.
            var close = this.font != null ? ">:colname(POSTALCODE)>" : String.Empty;

            if (!this.filterEnabled)
            {
                builder.AppendLine("render [all] " + buffer + close);
            }
            else
            {
                if (this.zipCodes.Count > 0)
                {
                    foreach (var zipCode in this.zipCodes)
                    {
                        // Each code is inserted inside double quotes with no escaping, so a code
                        // containing a quote changes the script.
                        builder.AppendLine("render [POSTALCODE == \"" + zipCode + "\"] " + buffer +
                            close);
                    }
                }
                else
                {
                    // The type filter compares against the enum's integer value written as a
                    // quoted string.
                    builder.AppendLine("render [POSTCODE_TYPE == \"" + (int)this.zipCodeType +
                        "\"] " + buffer +
                        close);
                }
            }

            builder.AppendLine("end CUSTOM");
            builder.AppendLine("end map");

            return builder.ToString();
        }

        // IMapRenderer interface implementation
        public void Render(System.Drawing.Graphics graphics, RenderContext rc)
        {
            this.renderer.Render(graphics, rc);
        }

        public RenderMode RequiredRendermodes
        {
            get { return this.renderer.RequiredRendermodes; }
            set { this.renderer.RequiredRendermodes = value; }
        }


    }
}
