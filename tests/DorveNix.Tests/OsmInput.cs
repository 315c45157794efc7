using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using OsmSharp;
using OsmSharp.Streams;
using OsmSharp.Tags;

/// <summary>Small OSM inputs of the DorveNix, compiler and viewer tests (linked into each).</summary>
internal static class OsmInput
{
    public static Node Node(long id, double lat, double lon, params Tag[] tags) => new Node { Id = id, Latitude = lat, Longitude = lon, Tags = new TagsCollection(tags) };

    public static Way Way(long id, long[] nodes, params Tag[] tags) => new Way { Id = id, Nodes = nodes, Tags = new TagsCollection(tags) };

    /// <summary>The nodes 1 to 9 of a 3x3 grid 0.001 degrees apart from 50 N 8 E, row by row from the south-west.</summary>
    public static IEnumerable<OsmGeo> Grid()
    {
        for (int i = 0; i < 3; i++)
            for (int j = 0; j < 3; j++)
                yield return Node(i * 3 + j + 1, 50 + i * 0.001, 8 + j * 0.001);
    }

    /// <summary>Writes the elements, each as version 1 of one user, to a .pbf file.</summary>
    public static string WritePbf(string file, IEnumerable<OsmGeo> geos)
    {
        using (var fs = File.Create(file))
        {
            var target = new PBFOsmStreamTarget(fs);
            target.RegisterSource(geos.Select(g => { g.Version = 1; g.ChangeSetId = 1; g.TimeStamp = DateTime.UtcNow; g.UserId = 1; g.UserName = "t"; g.Visible = true; return g; }));
            target.Pull();
            target.Flush();
        }
        return file;
    }
}
