namespace TorneLio.Tiles
{
    class Bcltest
    {



    }
}
