namespace Zennetia.UI.Containers
{
}
