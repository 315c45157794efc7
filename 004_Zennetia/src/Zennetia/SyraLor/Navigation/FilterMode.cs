/*
 * Three filtering strengths, from None through Mild to Aggressive.
 */
namespace Zennetia.SyraLor.Navigation
{
    public enum FilterMode
    {
        None = 0,
        Mild = 1,
        Aggressive = 2,
    }
}
