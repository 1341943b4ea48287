/*
 * Shows the first sprite of localeSprite when PlayerData.LANGUAGE is Korean, and otherwise clears
 * and disables the renderer.
 */
using UnityEngine;

public class LocaleSprite : MonoBehaviour
{
    public SpriteRenderer sprite;
    public Sprite[] localeSprite; 

    private void Awake()
    {
        sprite = GetComponent<SpriteRenderer>(); 
        if (PlayerData.LANGUAGE == SystemLanguage.Korean.ToString())
        {
            sprite.sprite = localeSprite[0];
        }
        else
        {
            sprite.sprite = null;
            sprite.enabled = false;
        }
    }
}
