/*
 * Contract for opening a named file from its bytes in memory.
 */
namespace AlleTia.Tasks
{
    public interface IFileRoutines
    {
        void OpenFile(string fileName, byte[] bytes);
    }
}
