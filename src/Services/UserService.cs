/*
 * Keeps the current username in browser local storage under the key "username" and reads it back.
 * OnUsernameChanged is raised after each set or clear, once the storage call has finished, so
 * listeners that call GetUsernameAsync see the new value.
 */
using Blazored.LocalStorage;

namespace BraveTo.Services
{
    public class UserService
    {
        private readonly ILocalStorageService _localStorage;
        private const string UsernameKey = "username";

        public UserService(ILocalStorageService localStorage)
        {
            _localStorage = localStorage;
        }

        public async Task<string> GetUsernameAsync()
        {
            return await _localStorage.GetItemAsStringAsync(UsernameKey);
        }

        public async Task SetUsernameAsync(string username)
        {
            // A null, empty or whitespace-only name removes the stored key instead of saving a
            // blank value; both branches still raise the event.
            if (string.IsNullOrWhiteSpace(username))
            {
                await _localStorage.RemoveItemAsync(UsernameKey);
                OnUsernameChanged?.Invoke();
            }
            else
            {
                await _localStorage.SetItemAsStringAsync(UsernameKey, username);
                OnUsernameChanged?.Invoke();
            }
        }

        public async Task ClearUsernameAsync()
        {
            await _localStorage.RemoveItemAsync(UsernameKey);
            OnUsernameChanged?.Invoke();
        }

        // Event that fires when username changes
        public event Action? OnUsernameChanged;
    }
}
