/*
 * Swaps the sprite on this object's SpriteRenderer to match the current translation, using the
 * translation text as a Resources path.
 */
using UnityEngine;

namespace Lean
{
    /// <summary>This component allows you to display LeanLocalization translations using a SpriteRenderer component.</summary>
    [RequireComponent(typeof(SpriteRenderer))]
    [AddComponentMenu("Lean/LLoc Sprite Renderer")]
    [ExecuteInEditMode]
    public class LLocSpriteRenderer : LeanLocalizedBehaviour
    {
        public bool AllowFallback;
        public Sprite FallbackSprite;

        public override void UpdateTranslation(LeanTranslation translation)
        {
            var sr = GetComponent<SpriteRenderer>();

            if (translation != null)
            {
                // Resources.Load gives null for a missing path, and the as cast gives null for an
                // asset that is not a Sprite, so either case clears the sprite.
                sr.sprite = Resources.Load(translation.Text, typeof(Sprite)) as Sprite;
            }
            else if (AllowFallback == true && null != FallbackSprite)
            {
                   sr.sprite = FallbackSprite;
            }
        }
    }
}
