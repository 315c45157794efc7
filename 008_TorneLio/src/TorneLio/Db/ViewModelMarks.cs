namespace TorneLio.Db
{
    public partial class ViewModel 
    {
    }
}
