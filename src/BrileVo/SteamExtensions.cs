/*
 * Converts a Steam image into an uncompressed RGBA Unity texture with no mipmaps. It copies pixel
 * by pixel and scales each channel from 0–255 to 0–1.
 */
using UnityEngine;

namespace BrileVo
{
    public static class SteamExtensions
    {
        public static Texture2D Convert( this Steamworks.Data.Image image )
        {
            var texture = new Texture2D( (int)image.Width, (int)image.Height, TextureFormat.RGBA32, false );
            texture.filterMode = FilterMode.Trilinear;

            for ( int x = 0; x < image.Width; x++ )
            {
                for ( int y = 0; y < image.Height; y++ )
                {
                    var p = image.GetPixel( x, y );
                    // Row y is written to Height-1-y, so with height 64, row 0 lands at row 63.
                    // Unity counts texture rows from the bottom.
                    texture.SetPixel( x, (int)image.Height - 1 - y, new UnityEngine.Color( p.r / 255.0f, p.g / 255.0f, p.b / 255.0f, (p.a / 255.0f) ) );
                }
            }

            // SetPixel only changes the CPU copy; Apply uploads it so the texture actually shows
            // the pixels.
            texture.Apply();
            return texture;
        }
    }
}
