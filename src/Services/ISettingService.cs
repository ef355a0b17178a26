/*
 * Per-user settings store; GetSettingsAsync returns null when the user has none.
 */
using snaps_bk.Models;

namespace snaps_bk.Services
{
    public interface ISettingService
    {
        Task<UserSettings?> GetSettingsAsync(Guid userId);
        Task AddSettingsAsync(UserSettings settings);
        Task UpdateSettingsAsync(UserSettings settings);
    }
}
