using Zennetia.SyraLor;

namespace Zennetia.SyraLor.Internal
{
}
