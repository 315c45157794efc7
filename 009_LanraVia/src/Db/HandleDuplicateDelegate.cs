
/*
 * Callback given a message and a selection that returns a DuplicateConflicts.Solution.
 */
namespace LanraVia.Db
{
    public delegate DuplicateConflicts.Solution HandleDuplicateDelegate(string message, Selection selection);
}
