/*
 * Renders statistics as an HTML string: a table whose header row and each data row have a time
 * column followed by one column per stat view, then a key section giving each view's name and
 * description under an anchor that the header links to.
 */
using System;
using System.Collections.Generic;

namespace Zennetia.SyraLor.GeoStream.Server
{
	public class StatsTable
	{
		#region Declarations

		private Statistics stats;     // Object holding stat names
		private List<StatBlock> data;
		#endregion
		#region Constructors and Initalizers
		public StatsTable(Statistics statistics, List<StatBlock> data)
		{
			this.stats = statistics;
			this.data = data;
		}
		#endregion

		/// <summary>
		/// Header first, then one row per StatBlock in list order; each is wrapped in a tr and the
		/// pieces are joined with no separator.
		/// </summary>
		public string Render()
		{
			List<string> body = new List<string>();
			body.Add(renderHeader());
			body.AddRange(data.ConvertAll<string>(fillRow));
			return string.Format("<table id=\"stats\">{0}</table><table id=\"stats-fixedHeader\"></table><br><br><h3>Column Data Key</h3>{1}", string.Join(string.Empty, body.ConvertAll<string>(row => string.Format("<tr>{0}</tr>", row)).ToArray()), fillDescriptions());
		}

		/// <summary>
		/// Header links point to the matching name anchors written by fillDescriptions.
		/// </summary>
		private string renderHeader()
		{
			return string.Format("<th>Date Time</th>{0}", string.Join(string.Empty, stats.StatViews.ConvertAll<string>(x => string.Format("<th><a href=\"#{0}\">{0}</a></th>", x.HeaderName)).ToArray()));
		}

		/// <summary>
		/// Cells follow StatViews order so they line up with the columns from renderHeader.
		/// </summary>
		private string fillRow(StatBlock item)
		{
			return string.Format("<td>{0}</td>{1}", item.Time, string.Join(string.Empty, stats.StatViews.ConvertAll<string>(x => string.Format("<td>{0}</td>", x.GetFormattedValue(item))).ToArray()));
		}

		/// <summary>
		/// Each entry repeats the header name as anchor and bold title, with a link back to the
		/// table's id.
		/// </summary>
		private string fillDescriptions()
		{
			return string.Join(string.Empty, stats.StatViews.ConvertAll<string>(x => string.Format("<a name='{0}'><b>{0}</b> | <a href='#stats'>Back</a><br>{1}<br><br><br>", x.HeaderName, x.HeaderDescription)).ToArray());
		}
	}
}
