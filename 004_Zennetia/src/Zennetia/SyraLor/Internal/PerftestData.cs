namespace Zennetia.SyraLor.Internal
{
}
