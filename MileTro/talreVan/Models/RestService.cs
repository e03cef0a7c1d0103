/*
 * Sets up one HttpClient for each RestService instance, with a cap on buffered responses.
 */
using System.Net.Http;

namespace talreVan.Models
{
    public class RestService
    {
        HttpClient client;

        public RestService()
        {
            client = new HttpClient();
            // A buffered response body over 256000 bytes makes the request throw instead of
            // loading.
            client.MaxResponseContentBufferSize = 256000; //256 KB
        }
    }
}
