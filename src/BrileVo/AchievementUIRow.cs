/*
 * Shows one Steam achievement's icon in a UI row. SetAchievement stores the achievement and, when
 * Steam returns an icon, turns it into a texture and then a sprite on Avatar. Trigger unlocks the
 * stored achievement and reloads the icon through SetAchievement.
 */
using System;
using System.Threading.Tasks;
using BrileVo;
using Steamworks.Data;
using UnityEngine;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

namespace BrileVo
{
    public class AchievementUIRow : MonoBehaviour
    {
        public Image Avatar;

        Achievement _achievement;

        /// <summary>
        /// Trigger uses whatever SetAchievement stored last.
        /// </summary>
        public async void Trigger()
        {
            _achievement.Trigger(true);
            await SetAchievement(_achievement);
        }

        public async Task SetAchievement(Achievement ach)
        {
            _achievement = ach;

            var image = await ach.GetIconAsync();
            if (image.HasValue)
            {
                var tex = SteamExtensions.Convert(image.Value);
                // The sprite rect covers the whole texture, and Vector2.zero puts the pivot at the
                // bottom-left corner.
                Avatar.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero);
            }
        }

    }
}
