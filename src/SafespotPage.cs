/*
 * Base class for the pages shown in SafespotMenu tabs. By default a page has one page, accepts no
 * keys and has no-op hooks. The menu calls Open and Close on tab changes, routes input through
 * CanUseKey and HandleKey, and calls DrawContent and PerformUpdate each frame, so subclasses
 * override these to add behaviour.
 */
using UnityEngine;

public class SafespotPage : MonoBehaviour
{
	public Element2D element2D;
	
	public void PlaySound(InterfaceSounds.Sound sound)
	{
		// Uses the menu's static instance, so this only works after a SafespotMenu has run Start.
		SafespotMenu.Instance.sounds.Play(sound);
	}
	
    protected int numPages = 1;
    public int NumPages
    {
        get
        {
            return numPages;
        }
    }

    protected int currentPage;
    public int CurrentPage
    {
        get
        {
            return currentPage;
        }
    }

    [HideInInspector]
    public SmoothSelectionRect highlight;
    public SmoothSelectionRect Highlight
    {
        get
        {
            return highlight;
        }
    }

    public virtual void SetPage(int page, bool viaKeyboard)
    {
        // The base version stores the index without clamping or touching numPages.
        currentPage = page;
    }

	public virtual bool AllowMoveFocusFromContent
	{
		get
		{
			return true;
		}
	}

	public virtual void OnPrevious(bool viaKeyboard)
	{
	}

	public virtual void OnNext(bool viaKeyboard)
	{
	}

    public virtual bool CanUseKey(KeyCode key)
    {
        return false;
    }

    /// <summary>
    /// Returning true tells the menu the key was consumed. For Escape, this stops the menu from
    /// closing.
    /// </summary>
    public virtual bool HandleKey(KeyCode key)
    {
        return false;
    }

    public virtual void DrawContent()
    {
    }

    public virtual void PerformUpdate()
    {
    }

    public virtual void Open(bool openWithKeyboard, bool firstTime)
    {
    }

    public virtual void Close()
    {
    }
}
