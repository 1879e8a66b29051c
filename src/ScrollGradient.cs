/*
 * Shows two fade overlays at the start and end of a scroll view when more content lies past that
 * edge. It also turns the scroll view and its scrollbar off while the content fits inside the
 * viewport. Initialize must run first; until it does, Update returns at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollGradient : MonoBehaviour
{
	private const float THRESH = 20.0f;

	private ScrollRect _scrollrect;
	private Scrollbar _scrollbar;
	private RectTransform _scrollrectTransform;
	private RectTransform _contents;

	public GameObject initial;
	public GameObject final;

	private bool _vertical;
	private bool _asleep;

	public void Initialize (ScrollRect rect)
	{
		_scrollrect = rect;
		_scrollrectTransform = rect.gameObject.GetComponent<RectTransform>();
		if (_scrollrect.verticalScrollbar != null)
		{
			_scrollbar = _scrollrect.verticalScrollbar;
		}
		// When the scroll view has both scrollbars, the horizontal one is kept.
		if (_scrollrect.horizontalScrollbar != null)
		{
			_scrollbar = _scrollrect.horizontalScrollbar;
		}
		_contents = rect.content;
		_vertical = rect.vertical;
	}

	void Update ()
	{
		if (_scrollrectTransform == null)
		{
			return;
		}
		float scrollviewsize = _vertical ? _scrollrectTransform.rect.height : _scrollrectTransform.rect.width;
		// How far the content extends past the viewport. For example, content 300 tall in a
		// 400-tall viewport gives -100, which means everything fits.
		float dist = (_vertical ? _contents.rect.height : _contents.rect.width) - scrollviewsize;
		if (_asleep && dist < 0)
		{
			return;
		}

		if (dist < 0)
		{
			initial.SetActive (false);
			final.SetActive (false);
			if (_scrollbar != null)
			{
				_scrollbar.enabled = false;
			}
			_scrollrect.enabled = false;
			_asleep = true;
			return;
		}
		else if (_asleep)
		{
			_scrollrect.enabled = true;
			if (_scrollbar != null)
			{
				_scrollbar.enabled = true;
			}
			_asleep = false;
		}
		// The horizontal offset is negated and shifted by half the viewport width, so it grows as
		// content moves left.
		float scroll = _vertical ? _contents.localPosition.y : -(_contents.localPosition.x + (scrollviewsize/2));
		initial.SetActive (scroll > ScrollGradient.THRESH);
		// Example: with dist 300 and scroll 290, only 10 units remain, which is under THRESH, so
		// the end overlay hides.
		final.SetActive (dist - scroll > ScrollGradient.THRESH);
	}
}
