using System.Collections.Generic;

namespace Zennetia.SyraLor.DataSources
{
    /// <summary>
    /// Function used to convert a row on the database into a LatLon value.
    /// </summary>
    /// <param name="dataRow">A hashtable containing all of the key/value-pairs in the selected row.</param>
    /// <returns>The converted location.</returns>
    public delegate LatLon LatLonDataDelegate(Dictionary<string, object> dataRow);
}
