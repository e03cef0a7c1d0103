/*
 * Asynchronously lets the user pick a video and returns a string for the chosen file.
 */
using System.Threading.Tasks;

namespace FormsVideoLibrary
{
    public interface IVideoPicker
    {
        Task<string> GetVideoFileAsync();
    }
}
