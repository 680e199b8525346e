using UnityEngine;

namespace Assets.Scripts.Extensions
{
    public static class SpriteExtensions
    {
         public static Sprite CreateFromTexture(this Sprite sprite, Texture2D texture)
         {
             Rect newRect = new Rect(0, 0, texture.width, texture.height);
             // Vector2.zero sets the pivot at the bottom-left corner; the sprite argument is
             // not used.
             return Sprite.Create(texture, newRect, Vector2.zero);
         }
    }  
}
