using Zennetia.SyraLor.Internal.GraphicsTypes;

namespace Zennetia.SyraLor.Internal
{
}
