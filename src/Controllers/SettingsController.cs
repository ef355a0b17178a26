/*
 * Serves one user's settings. GET finds them by the userId query value and answers 404 when the
 * service returns null. POST stores a new record under a fresh Id, and PUT passes the body to the
 * service as it is.
 */
using Microsoft.AspNetCore.Mvc;
using snaps_bk.Models;
using snaps_bk.Services;

namespace snaps_bk.Controllers
{
    [ApiController]
    [Route("api/settings")]
    public class SettingsController : ControllerBase
    {
        private readonly ISettingService _settingService;

        public SettingsController(ISettingService settingService)
        {
            _settingService = settingService;
        }

        [HttpGet]
        public async Task<IActionResult> GetSettingsAsync(Guid userId)
        {
            var settings = await _settingService.GetSettingsAsync(userId);
            if (settings == null)
            {
                return NotFound();
            }
            return Ok(settings);
        }

        [HttpPost]
        public async Task<IActionResult> AddSettingsAsync(UserSettings settings)
        {
            settings.Id = Guid.NewGuid();
            await _settingService.AddSettingsAsync(settings);
            // The Location has no id because settings are fetched per user, not per record.
            return Created($"/api/settings?userId={settings.UserId}", settings);
        }

        [HttpPut]
        public async Task<IActionResult> UpdateSettingsAsync(UserSettings settings)
        {
            // No key comes from the route. The tests expect the row of the body's UserId to be
            // replaced, with fields left out becoming null.
            await _settingService.UpdateSettingsAsync(settings);
            return NoContent();
        }
    }
}
