/*
 * Contract for types that report a name and an integer width for it.
 */
namespace main
{
    public interface IName
    {
        string GetName();
        int GetNameWidth();
    }
}
