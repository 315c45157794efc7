/*
 * Declares internal contracts: a sink for long values, a writer that renders a dictionary of
 * values into a StringBuilder, a store of suggestion points, locations and a label, and a grid
 * that maps LatLon positions to screen coordinates and cell centers and creates map queries.
 */
using System.Collections.Generic;
using System.Text;
using Zennetia.SyraLor;

namespace Support
{
	internal interface ILongReceiver
	{
		void Receive(long value);
	}

	internal interface IStringWriter
	{
		void WriteTo(Dictionary<string, object> values, StringBuilder builder);
	}

	internal interface ISuggestionStore
	{
		List<IntPoint> GetSuggestions();
		void SetSuggestions(List<IntPoint> suggestions);
		List<LatLon> GetLocations();
		void SetLocations(List<LatLon> locations);
		string GetLabel();
	}

	internal interface ILocationGrid
	{
		void LatLonToScreen(out int x, out int y, bool clip, LatLon location);
		void LatLonToScreen(out int x, out int y, LatLon location);
		LatLon GetCellCenter(int x, int y);
		System.Drawing.Size CellSize { get; }
		double MinLatitude { get; }
		MapQuery CreateQuery();
		double MinLongitude { get; }
		double Resolution { get; }
	}
}
