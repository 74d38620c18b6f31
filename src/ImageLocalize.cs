/*
 * Sets an Image's sprite to the localized sprite named by spriteName, once at Start and again on
 * each language change, and optionally resizes the Image to the sprite's native size.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
[DisallowMultipleComponent]
public class ImageLocalize : MonoBehaviour
{
	public bool nativeSize = true;
	public string spriteName;

	Image target;

    void Start()
    {
        target = GetComponent<Image>();
        Localization.Instance.LanguageChanged += OnLocalize;
		// Called once directly so the first sprite is applied without waiting for a language
		// change.
		OnLocalize();
	}

    void OnDestroy()
    {
        Localization.Instance.LanguageChanged -= OnLocalize;
    }

    void OnLocalize()
	{
		if(string.IsNullOrEmpty(spriteName))
		{
			Debug.LogWarning("SpriteName is null", this.gameObject);
			return;
		}

		var sprite = Localization.Instance.GetSprite(spriteName);

		// A missing sprite leaves the current one, and its size, unchanged.
		if (sprite == null)
		{
			return;
		}

		target.sprite = sprite;

        if (nativeSize)
		{
			target.SetNativeSize();
		}
	}
}
