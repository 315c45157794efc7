/*
 * Four directions, declared internal so only this assembly can use them.
 */
namespace Zennetia.SyraLor.Clustering
{
    internal enum Direction
    {
        Up,
        Down,
        Left,
        Right,
    }
}
