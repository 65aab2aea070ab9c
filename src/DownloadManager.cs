/*
 * Downloads images from URLs with Unity's WWW in coroutines and shows each one as a sprite on a UI
 * Image, optionally caching the sprite by URL. The two public overloads only start a coroutine, so
 * the work finishes on later frames and the optional callback is how callers learn that it ended.
 * One path caches in the manager's own dictionary when use_cached is set; the other stores into a
 * dictionary the caller passes in. The manager survives scene loads, so its own cache lasts for
 * the whole session.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
public class DownloadManager : ElneRo.MonoBehaviourSingleton<DownloadManager>
{
	/// <summary>
	/// Sprites keyed by URL; filled only on the use_cached path and never emptied here.
	/// </summary>
	private Dictionary<string, Sprite> mSpriteCachedDic = new Dictionary<string, Sprite>();

	protected override void OnAwake()
	{
		DontDestroyOnLoad(gameObject);
	}

	public void DownloadPictureAsSpriteFromUrl(string url, Image displayedImage, bool use_cached, UnityAction action = null)
	{
		StartCoroutine(downloadPicture(url, displayedImage, action, use_cached));
	}

	/// <summary>
	/// A non-null mDic sends the download to the caller-owned dictionary; otherwise it runs with no
	/// caching at all, since use_cached defaults to false.
	/// </summary>
	public void DownloadPictureAsSpriteFromUrl(string url, Image displayedImage, UnityAction action = null, Dictionary<string, Sprite> mDic = null)
	{
		if (mDic != null)
		{
			StartCoroutine(downloadPicture(url, displayedImage, mDic, action));
		}
		else
		{
			StartCoroutine(downloadPicture(url, displayedImage, action));
		}
	}

	private IEnumerator downloadPicture(string url, Image displayedImage, UnityAction action = null, bool use_cached = false)
	{
		// A cache hit assigns the sprite and runs the callback inside the StartCoroutine call,
		// before any request is made; a key holding a destroyed or null sprite falls through to a
		// fresh download.
		if (use_cached && mSpriteCachedDic.ContainsKey(url) && mSpriteCachedDic[url] != null)
		{
			displayedImage.sprite = mSpriteCachedDic[url];
			if (action != null)
			{
				action();
			}
			yield break;
		}

		WWW www = new WWW(url);
		yield return www;
		if (!string.IsNullOrEmpty(www.error))
		{
			// A failed download leaves the sprite as it was and is not cached; the callback still
			// runs, so the caller's loading ends.
			www.Dispose();
			if (action != null)
			{
				action();
			}
			yield break;
		}
		Texture2D downloaded = www.texture;
		// The image is copied into a new DXT1 texture without mipmaps, and the texture WWW
		// produced is destroyed, so only the copy stays alive.
		Texture2D texture = new Texture2D(downloaded.width, downloaded.height, TextureFormat.DXT1, false);
		Destroy(downloaded);
		www.LoadImageIntoTexture(texture);
		Rect rec = new Rect(0, 0, texture.width, texture.height);
		Sprite spriteToUse = Sprite.Create(texture, rec, new Vector2(0.5f, 0.5f), 100);
		displayedImage.sprite = spriteToUse;
		if (use_cached)
		{
			if( mSpriteCachedDic.ContainsKey(url) ) mSpriteCachedDic[url] = spriteToUse;
			else mSpriteCachedDic.Add(url, spriteToUse);
		}
		www.Dispose();
		www = null;

		// On the cached and downloaded paths the callback runs after the sprite is assigned.
		if (action != null)
		{
			action();
		}
	}

	private IEnumerator downloadPicture(string url, Image displayedImage, Dictionary<string, Sprite> mDic, UnityAction action = null)
	{
		WWW www = new WWW(url);
		yield return www;
		if (!string.IsNullOrEmpty(www.error))
		{
			// A failed download leaves the sprite as it was and is not cached; the callback still
			// runs, so the caller's loading ends.
			www.Dispose();
			if (action != null)
			{
				action();
			}
			yield break;
		}

		Texture2D downloaded = www.texture;
		Texture2D texture = new Texture2D(downloaded.width, downloaded.height, TextureFormat.DXT1, false);
		Destroy(downloaded);
		www.LoadImageIntoTexture(texture);

		Rect rec = new Rect(0, 0, texture.width, texture.height);
		Sprite spriteToUse = Sprite.Create(texture, rec, new Vector2(0.5f, 0.5f), 100);
		displayedImage.sprite = spriteToUse;

		// An existing entry is kept, so a second download of the same URL leaves the first sprite
		// in the caller's dictionary.
		if ( !mDic.ContainsKey(url) )
		{
			mDic.Add(url, spriteToUse);
		}

		www.Dispose();
		www = null;

		if (action != null)
		{
			action();
		}
	}
}
