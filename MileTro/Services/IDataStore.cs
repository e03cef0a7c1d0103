/*
 * Generic async storage contract. Add, update and delete report success as a bool, single items
 * are looked up by a string id, and GetItemsAsync takes a forceRefresh flag that defaults to
 * false.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MileTro.Services
{
    public interface IDataStore<T>
    {
        Task<bool> AddItemAsync(T item);
        Task<bool> UpdateItemAsync(T item);
        Task<bool> DeleteItemAsync(string id);
        Task<T> GetItemAsync(string id);
        Task<IEnumerable<T>> GetItemsAsync(bool forceRefresh = false);
    }
}
