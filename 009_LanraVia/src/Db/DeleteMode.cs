/*
 * Chooses between removing an item and only flagging it; Delete is 0.
 */
namespace LanraVia.Db
{
    public enum DeleteMode
    {
        Delete = 0,
        MarkAsDeleted,
    }
}
