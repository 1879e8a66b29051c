/*
 * Gives dialogs a contents panel that slides horizontally between an open local x of 0 and a
 * hidden x to its left over SLIDE_TIME seconds. _open and _busy together give four states: while a
 * slide runs _busy is set and _open still holds the state being left, which the four getters
 * decode. Close slides to _hiddenX, which SetWidth computes, so SetWidth has to run before a
 * drawer can hide correctly.
 */
using Game.Util;
using UnityEngine;


namespace Game.UI.Session {
public abstract class BaseDrawer : BaseDialog {

	protected const string LEFT = "<sprite=153>";
	protected const string RIGHT = "<sprite=154>";
	private const float SLIDE_TIME = 0.2f;

	protected float _hiddenX;
	protected GameObject _shelf;
	protected GameObject _contents;
	protected int _count;
	protected TMPro.TextMeshProUGUI _chevron;
	protected bool _open;
	protected bool _busy;

	protected abstract override GameObject CreateGameObject();
	protected abstract override void InitializeGameObject();
	protected abstract override void ReleaseGameObject();

	public BaseDrawer() : base(true) {}

	public bool opened {get{return _open && !_busy;}}
	public bool closed {get{return !_open && !_busy;}}
	public bool opening {get{return !_open && _busy;}}
	public bool closing {get{return _open && _busy;}}

	protected void SetWidth() {
		// It's as if LayoutGroups don't just work, so do it ourselves!
		int count = -1;
		_contents.transform.WalkChildren((Transform tr)=> {if( tr.gameObject.activeInHierarchy ) {count++;}}, false);
		float width = 10 + count * 75;
		_hiddenX = -width;
		RectTransform rt = _contents.GetComponent<RectTransform>();
		rt.localPosition = rt.localPosition.SetX(_hiddenX);
		UnityKluges.KlugeGoddamnUnity2017LocalPositionBug(rt);
	}

	protected void ToggleDrawer() {
		// A drawer that is mid-slide gets reversed, so repeated clicks flip direction rather than
		// being ignored.
		if( opened || opening ) {
			Close();
		} else if( closed || closing ) {
			Open();
		}
	}

	public virtual void Open() {
		// Only a fully open drawer returns early, so calling Open while closing reverses the
		// slide.
		if( opened ) { return; }
		MoveDrawer(true, 0);
	}

	public virtual void Close() {
		if( closed ) { return; }
		MoveDrawer(false, _hiddenX);
	}

	private void MoveDrawer(bool opening, float x) {
		LeanTween.cancel(_go);
		_busy = true;
		// _open changes only when the tween completes, so during the slide the getters report
		// opening or closing.
		LeanTween.moveLocalX(_contents, x, SLIDE_TIME).setOnComplete(()=>{_open = opening; _busy = false;});
		_chevron.text = opening ? BaseDrawer.LEFT : BaseDrawer.RIGHT;
	}

}}
