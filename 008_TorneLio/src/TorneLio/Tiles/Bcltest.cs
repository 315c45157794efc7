/*
 * Declares an empty internal class with no members or behaviour.
 */
namespace LanraVia.Tiles
{
    class Bcltest
    {



    }
}
