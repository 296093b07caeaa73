/*
 * Marks whether a file entry belongs to the source or destination side.
 */
namespace AssemblyVersionChecker.Model
{
    public enum SingleFileType
    {
        Source = 0,
        Destination = 1,
    }
}
