/*
 * Wraps the injected HttpClient in one method per HTTP verb; each awaits the response before its
 * status is checked, and only the GET returns a body, read whole as a string for the caller to
 * deserialize.
 */
namespace BraveTo
{
    /// <summary>
    /// Sends the pages' requests to the API; a status that is not a success throws.
    /// </summary>
    public class AzureApiService
    {
        private readonly HttpClient _httpClient;

        public AzureApiService(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        /// <summary>
        /// A relative path such as "api/GetStatuses" is resolved against the client's BaseAddress,
        /// so that address must be set when the client is built.
        /// </summary>
        public async Task<string> GetResourceAsync(string path)
        {
            var response = await _httpClient.GetAsync(path);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStringAsync();
        }

        public async Task CreateResourceAsync(string path, HttpContent content)
        {
            (await _httpClient.PostAsync(path, content)).EnsureSuccessStatusCode();
        }

        public async Task UpdateResourceAsync(string path, HttpContent content)
        {
            (await _httpClient.PutAsync(path, content)).EnsureSuccessStatusCode();
        }

        public async Task DeleteResourceAsync(string path)
        {
            (await _httpClient.DeleteAsync(path)).EnsureSuccessStatusCode();
        }
    }
}
