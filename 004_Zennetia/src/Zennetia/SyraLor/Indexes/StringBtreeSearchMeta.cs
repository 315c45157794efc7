using static Zennetia.SyraLor.GBMarshalHelper;
using Zennetia.SyraLor.Addresses;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Internationalization;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Repositories;

namespace Zennetia.SyraLor.Indexes
{
}
