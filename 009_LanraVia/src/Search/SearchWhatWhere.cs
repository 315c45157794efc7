/*
 * Callback raised when a search ends, with the sender and its results.
 */
using LanraVia.Portal;

namespace LanraVia.Search
{
    public delegate void SearchFinishedDelegate(object sender, SearchResults results);
}
