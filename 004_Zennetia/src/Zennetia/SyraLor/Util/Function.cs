/*
 * Generic delegates that return a result from no argument or from one argument.
 */
namespace Zennetia.SyraLor.Util
{
	public delegate T Function<T>();
	public delegate T Function<T,T1>(T1 arg1);
}
