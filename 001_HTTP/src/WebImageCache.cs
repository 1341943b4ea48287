using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Profile pictures from the web, one download per address for the whole run. GetSprite answers at
/// once with the cached picture or a blank one, and sets the target itself when the download ends;
/// a failed or empty address keeps the blank picture.
/// </summary>
public class WebImageCache : MonoBehaviour
{
	static WebImageCache _instance;
	static WebImageCache instance
	{
		get
		{
			if (!_instance)
			{
				GameObject obj = new GameObject("_WebImageCache");
				DontDestroyOnLoad(obj);
				_instance = obj.AddComponent<WebImageCache>();
			}
			return _instance;
		}
	}

	static Sprite _blankSprite;
	static Sprite blankSprite
	{
		get
		{
			if (!_blankSprite)
			{
				_blankSprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
				_blankSprite.name = "blank";
			}
			return _blankSprite;
		}
	}

	static Dictionary<string, Sprite> cache = new Dictionary<string, Sprite>();
	static HashSet<string> loading = new HashSet<string>();

	/// <summary>
	/// The address each target asked for last, with how to set its picture. Cells are reused, so a
	/// download that ends after its cell has moved on to another picture must not overwrite it.
	/// </summary>
	static Dictionary<Object, KeyValuePair<string, System.Action<Sprite>>> waiting = new Dictionary<Object, KeyValuePair<string, System.Action<Sprite>>>();

	public static Sprite GetSprite(string url, ref Image image)
	{
		Image target = image;
		Sprite sprite = Request(url, target, s => target.sprite = s);
		if (target)
			target.sprite = sprite;
		return sprite;
	}

	public static Sprite GetSprite(string url, ref SpriteRenderer spriteRenderer)
	{
		SpriteRenderer target = spriteRenderer;
		Sprite sprite = Request(url, target, s => target.sprite = s);
		if (target)
			target.sprite = sprite;
		return sprite;
	}

	static Sprite Request(string url, Object target, System.Action<Sprite> setter)
	{
		// Whatever the target waited for before, this request replaces it.
		if (target)
			waiting.Remove(target);

		if (string.IsNullOrEmpty(url))
			return blankSprite;

		Sprite sprite;
		if (cache.TryGetValue(url, out sprite) && sprite)
			return sprite;

		if (target)
			waiting[target] = new KeyValuePair<string, System.Action<Sprite>>(url, setter);
		if (!loading.Contains(url))
		{
			loading.Add(url);
			instance.StartCoroutine(Download(url));

			// A download that is done at once (a local file) is answered at once.
			if (cache.TryGetValue(url, out sprite) && sprite)
				return sprite;
		}
		return blankSprite;
	}

	static IEnumerator Download(string url)
	{
		WWW www = new WWW(url);
		yield return www;

		Sprite sprite = blankSprite;
		if (string.IsNullOrEmpty(www.error) && www.texture != null)
		{
			Texture2D tex = www.texture;
			sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
			sprite.name = url;
		}
		else
		{
			Debug.LogWarning("WebImageCache: " + url + " " + www.error);
		}

		// A failed address stays blank for the rest of the run instead of being asked again by
		// every cell refresh.
		cache[url] = sprite;
		loading.Remove(url);

		// Every target still waiting for this address gets the picture; destroyed ones are dropped.
		foreach (var pair in new List<KeyValuePair<Object, KeyValuePair<string, System.Action<Sprite>>>>(waiting))
		{
			if (!pair.Key || pair.Value.Key == url)
			{
				waiting.Remove(pair.Key);
				if (pair.Key)
					pair.Value.Value(sprite);
			}
		}
	}
}
