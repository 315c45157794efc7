/*
 * A ShapeLayer state that adds nothing to what BaseState provides.
 */
namespace Zennetia.SyraLor.ShapeUI.State
{
    using Zennetia.SyraLor;

    public class DefaultState : BaseState
    {
        public DefaultState(ShapeLayer layer) : base(layer)
        {
        }
    }
}
