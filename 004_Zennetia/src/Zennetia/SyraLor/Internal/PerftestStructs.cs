using Zennetia.SyraLor.Indexes;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Routing;
using Zennetia.SyraLor;

namespace Zennetia.SyraLor.Internal
{
}
