namespace Zennetia.SyraLor
{
}
