/*
 * Outcome kinds for comparing an assembly between two file sets.
 */
namespace AssemblyVersionChecker
{
    public enum AssemblyActionType
    {
        CHECKNOTPERFORMED = 0,
        OK = 1,
        ADD = 2,
        REMOVE = 3,
        UPGRADE = 4,
        DOWNGRADE = 5,
    }
}
