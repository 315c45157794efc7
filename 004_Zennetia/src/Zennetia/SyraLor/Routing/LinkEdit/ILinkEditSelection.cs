namespace Zennetia.SyraLor.Routing.LinkEdit
{
    /// <summary>
    /// The links a link edit applies to. A selection is stored as its type name and its
    /// ToString text, and is made again through a constructor taking that text.
    /// </summary>
    public interface ILinkEditSelection
    {
    }
}
