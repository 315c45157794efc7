namespace Zennetia.SyraLor.ShapeUI.State
{
    /// <summary>A state in which a shape is being edited; Apply keeps the changes.</summary>
    public interface IEditState : IState
    {
    }
}
