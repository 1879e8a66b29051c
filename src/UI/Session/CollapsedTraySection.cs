/*
 * Animates UI panels open and closed by tweening their height, and styles the collapsible cards
 * built from them. CollapsingPanelLayout drives a LeanTween value from 0 to 1 or back into
 * SetPanelHeight. It raises OnShow or OnHide with its own gameObject, and it updates a chevron and
 * rebuilds the parent's layout. A CollapsingPanelLayoutGroup on an ancestor can hide the other
 * open panels when one expands. CollapseUtils finds card parts by fixed child paths. Its
 * ToggleBanners and ToggleStatus take the description panel that OnShow and OnHide pass in, then
 * flip siblings under that panel's parent card.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

using MideTra.Util;

using Game.Session;
using Game.Services;
using Game.Util;


namespace Game.UI.Session
{
	public class CollapsingPanelLayout : MonoBehaviour
	{
		/// <summary>
		/// Set at the start of Show and Hide, so during a tween it holds the target state, not the
		/// visible one.
		/// </summary>
		public bool IsShowing { get; protected set; }
		public bool IsTweening { get { return LeanTween.isTweening (gameObject); } }

		/// <summary>
		/// Invoked as soon as the tween starts, not when it completes; listeners receive this
		/// panel's gameObject.
		/// </summary>
		public Listeners<GameObject> OnShow = new Listeners<GameObject> ();
		public Listeners<GameObject> OnHide = new Listeners<GameObject> ();

		public RectTransform contents;
		public TextMeshProUGUI chevron;

		public bool showingAtStart = true;
		public bool showingChevron = true;
		public float tweenSeconds = 0.3f;

		public static string chevronActionOpen = "<sprite=155>";
		public static string chevronActionClose = "<sprite=152>";

		protected RectTransform _rt;
		protected bool _initialized;

		private void Start()
		{
			Initialize ();
		}

		/// <summary>
		/// Runs from Start or ForceInitialize, whichever comes first. A panel shown at start gets
		/// its full height at once, with no tween.
		/// </summary>
		protected void Initialize()
		{
			if (_initialized)
				return;
			_rt = gameObject.GetComponent<RectTransform>();
			IsShowing = showingAtStart;
			gameObject.SetActive (showingAtStart);
			SetChevronAndParent (true);
			if (showingAtStart)
				SetPanelHeight (GetPanelExpandedHeight ());
			_initialized = true;
		}

		public void ForceInitialize()
		{
			Initialize ();
		}

		public void Toggle()
		{
			if (IsShowing)
				Hide ();
			else
				Show();
		}

		public virtual void Show()
		{
			IsShowing = true;
			// Cancelling first stops a running Hide from deactivating the object after this Show.
			// The new tween always starts from 0, so reversing mid-Hide snaps the height to zero.
			LeanTween.cancel(gameObject);
			// The chevron is updated only on completion, because while the tween runs the expanded
			// check would fail.
			LeanTween.value(gameObject, SetPanelHeight, 0, 1,  tweenSeconds).setOnComplete(UpdateChevronAndParent);
			CollapsingPanelLayoutGroup pl = transform.GetComponentInParent<CollapsingPanelLayoutGroup> ();
			if (pl != null)
				pl.HandleChildExpanded (this);
			OnShow.Invoke ( gameObject);
		}

		public virtual void Hide()
		{
			IsShowing = false;
			LeanTween.cancel(gameObject);
			// Deactivation waits for the tween to finish so the shrinking stays visible.
			LeanTween.value(gameObject, SetPanelHeight, 1, 0, tweenSeconds).setOnComplete(() => {
				gameObject.SetActive(false);
				UpdateChevronAndParent();
			});
			OnHide.Invoke (gameObject);
		}

		protected virtual void UpdateChevronAndParent()
		{
			SetChevronAndParent (false);
		}

		protected virtual void SetChevronAndParent(bool initializing)
		{
			if (chevron != null) 
			{
				// The close chevron appears only when the panel is showing and no tween is running
				// on it.
				bool expanded = ( IsShowing && (!IsTweening));
				chevron.text = (expanded) ?  chevronActionClose : chevronActionOpen;
				chevron.gameObject.SetActive (showingChevron);
			}
			// Requires a parent; rebuilding it makes siblings reflow around the new height.
			UIUtil.ForceRebuildLayoutImmediate (gameObject.transform.parent.gameObject);
		}

		protected float GetPanelExpandedHeight()
		{
			// Read on every call, so the target height follows content changes made during a
			// tween.
			return  LayoutUtility.GetPreferredHeight(contents);
		}

		protected virtual void SetPanelHeight(float p)
		{
			// Any fraction above zero reactivates the object, which lets a Show become visible
			// from its first frame.
			if (p > 0)
				gameObject.SetActive (true);
			float fullheight = GetPanelExpandedHeight();
			// The tween fraction p is mapped by MathUtil.Interpolate onto the range from 0 to the
			// contents' preferred height.
			float h = MathUtil.Interpolate(p, 0, fullheight);
			_rt.sizeDelta = new Vector2(_rt.sizeDelta.x, h);
		}
	}

	public static class CollapseUtils
	{
		public enum CardIcon
		{
			None,
			Lock,
			Quests,
			GoldenAge,
			ConsultantsActive,
			ConsultantsAvailable,
		}

		public static void SetTitle( GameObject card, string text)
		{
			TextMeshProUGUI title = UIUtil.GetTextMesh(card, "Title");
			title.text = text;
		}

		public static void SetDescription(GameObject card, string text )
		{
			TextMeshProUGUI desc = UIUtil.GetTextMesh(card,"Description/Contents/Text");
			desc.text = text;
		}

		public static void SetStatus(GameObject card, string text )
		{
			TextMeshProUGUI tmpro = UIUtil.GetTextMesh(card,"Status");
			tmpro.text = text;
		}

		public static void SetButton(GameObject card, string text, bool interactable, UnityAction action = null)
		{
			Button button = UIUtil.GetButton(card, "Description/Contents/Button");
			UIUtil.GetButtonTextMesh(button).text = text;
			button.interactable = interactable;
			button.onClick.SetListener(action);
		}

		public static void ToggleButton(GameObject card, bool active)
		{
			Button button = UIUtil.GetButton(card, "Description/Contents/Button");
			button.gameObject.SetActive(active);
		}


		/// <summary>
		/// Must run before ActivateImageByName or CreateImageSprites, which look the instance up by
		/// the "Container" name set here.
		/// </summary>
		public static void SetImages(GameObject card, UIPrefab prefab)
		{
			GameObject root = UIUtil.GetChild (card, "Images");
			GameObject container = UIUtil.MakeUIPrefab (prefab,root);
			container.name = "Container";
		}

		public static void ActivateImageByName(GameObject card, string imagename)
		{
			GameObject container = UIUtil.GetChild(card, "Images/Container");
			UIUtil.ShowOnlyNamedChild (container, imagename);
		}

		public static void CreateImageSprites(GameObject card,  string imagename, string overlayright, string overlaycenter)
		{
			GameObject container = UIUtil.GetChild(card, "Images/Container");
			MakeAndAddSprite (UIUtil.GetChild (container, "Image"), imagename);
			MakeAndAddSprite (UIUtil.GetChild (container, "Overlay Buzz"), overlayright);
			MakeAndAddSprite (UIUtil.GetChild (container, "Overlay Influence"), overlaycenter);
		}

		static void MakeAndAddSprite(GameObject go, string name)
		{
			// A null name, or a sprite that cannot be found, leaves the object inactive; only a
			// failed lookup logs a warning.
			bool visible = false;
			if ( name != null)
			{
				Sprite s = Game.serv.dialogs.multisprites.FindOrTryResourceLoad (name);
				if (s != null) {
					go.GetComponent<Image> ().sprite = s;
					visible = true;
				} else
					Logger.Warning ("Missing sprite named: " + name);
			}
			go.SetActive (visible);
		}

		/// <summary>
		/// Flips the current state rather than setting it, so a card's banners stay correct only if
		/// each Show is matched by a Hide.
		/// </summary>
		public static void ToggleBanners( GameObject description)
		{
			GameObject card = description.transform.parent.gameObject;
			GameObject banner = UIUtil.GetChild (card,"Band");
			banner.SetActive (!banner.activeSelf);
			GameObject icon = UIUtil.GetChild (card,"Band Icon");
			icon.SetActive (!icon.activeSelf);
		}

		public static void ToggleStatus(GameObject description)
		{
			GameObject card = description.transform.parent.gameObject;
			GameObject status = UIUtil.GetChild (card, "Status");
			status.SetActive (!status.activeSelf);
		}
		public static void SetBand(GameObject card, CardIcon type) 
		{
			// Only three band children exist here, so Lock, ConsultantsAvailable and None switch
			// all three off.
			UIUtil.GetChild (card, "Band/Quests").SetActive (type == CardIcon.Quests);
			UIUtil.GetChild (card, "Band/Golden Age").SetActive (type == CardIcon.GoldenAge);
			UIUtil.GetChild (card, "Band/Influence").SetActive (type == CardIcon.ConsultantsActive);
		}

		public static void SetBandIcon(GameObject card, CardIcon type) 
		{
			// The band background shows for every type except None.
			UIUtil.GetChild (card, "Band Icon/Band").SetActive (type != CardIcon.None);
			UIUtil.GetChild (card, "Band Icon/Quests").SetActive (type == CardIcon.Quests);
			UIUtil.GetChild (card, "Band Icon/Golden Age").SetActive (type == CardIcon.GoldenAge);
			UIUtil.GetChild (card, "Band Icon/Consultants Active").SetActive (type == CardIcon.ConsultantsActive);
			UIUtil.GetChild (card, "Band Icon/Consultants Available").SetActive (type == CardIcon.ConsultantsAvailable);
			UIUtil.GetChild (card, "Band Icon/Lock").SetActive (type == CardIcon.Lock);
		}

	}

	public class CollapsingPanelLayoutGroup : MonoBehaviour
	{
		public enum ChildExpandedBehavior
		{
			NoOp,
			CollapseOthers
		}

		public ChildExpandedBehavior onChildExpanded;

		public void HandleChildExpanded(CollapsingPanelLayout child)
		{
			// With NoOp the group does nothing.
			if (onChildExpanded != ChildExpandedBehavior.CollapseOthers)
				return;
			// Without includeInactive only active panels are returned; hidden panels are already
			// inactive after their tween ends.
			CollapsingPanelLayout[] panels = transform.GetComponentsInChildren<CollapsingPanelLayout>();
			if (panels == null)
				return;
			foreach (CollapsingPanelLayout cp in panels) 
			{
				if (cp != child && cp.IsShowing) 
				{
					cp.Hide ();
				}
			}
		}
	}
}
