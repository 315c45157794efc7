using GBMarshalHelper;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Internationalization;
using Zennetia.SyraLor.Querying;
using Zennetia.SyraLor.Repositories;

namespace Zennetia.SyraLor.Indexes
{
}
