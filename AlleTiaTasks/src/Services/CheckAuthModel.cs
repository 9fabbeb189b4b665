/*
 * Holds the flag from the isauth reply that keeps the session loop going.
 */
namespace AlleTia.Tasks.Services
{
    class CheckAuthModel
    {
        public bool Result { get; set; }
    }
}
