/*
 * Shows a popup that lists the visible vending definitions from the economy settings as cards,
 * each card holding its definition in a VendingCardContext component. InitializeGameObject builds
 * the cards once, styles them by whether they are runnable, and subscribes to the player's cash
 * and token events. ReleaseGameObject has to remove those same handlers. Any cash or token change
 * reruns RefreshContents over every card. Clicking a card toggles its explanation, and Select
 * closes the popup and switches input to placing the bought entity.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.Services;
using Game.Services.Settings;
using Game.Session.Sim;
using Game.Util;
using Game.Session.Entities.Config;
using Game.Session.Input;
using MideTra.Utils;
using Game.UI.Popups;

namespace Game.UI.Session.Vending {
  public class VendingPopup: BasePopup {

    public VendingPopup() : base(true, RibbonBehavior.LeaveOpen) {}

    // ===== BasePopup INTERFACE ===============================================

    protected override GameObject CreateAndAttachGameObject() {
      return UIUtil.MakeUIPrefab(UIPrefab.VendingPopup, UIUtil.FindCanvas());
    }

    protected override void InitializeGameObject() {
      UIUtil.GetButton(_go, "Panel/Close Button").onClick.SetListener(Close);

      UIUtil.GetTextMesh(_go, "Panel/Title").text = Loc.Get("vending.title");
      UIUtil.GetTextMesh(_go, "Panel/Description").text = Loc.Get("vending.description");

      GameObject contents = UIUtil.GetChild(_go, "Panel/Scroll View/Contents");
      // The cards must exist first, because RefreshContents only walks the container's children.
      MakeContents(contents);
      RefreshContents();

      // Subscribing after the cards are built means the first event always finds styled cards.
      Game.ctx.sim.player.OnCashChange.Add(OnCashChange);
      Game.ctx.sim.player.OnTokenChange.Add(OnTokenChange);
    }

    protected override void ReleaseGameObject() {
      Game.ctx.sim.player.OnCashChange.Remove(OnCashChange);
      Game.ctx.sim.player.OnTokenChange.Remove(OnTokenChange);

      UIUtil.GetButton(_go, "Panel/Close Button").onClick.RemoveAllListeners();
    }

    // ===== Listeners =========================================================

    private void OnCashChange(Money before, Money after) {
      RefreshContents();
    }

    private void OnTokenChange(TokenType type, int before, int after) {
      RefreshContents();
    }

    // ===== CARD MGMT =========================================================

    private GameObject MakeCard() {
      var go = UIUtil.MakeUIPrefab(UIPrefab.VendingPopupCard);
      go.AddComponent<VendingCardContext>();
      UIUtil.AttachSFXToAllButtons(go);
      return go;
    }

    private void MakeContents(GameObject container) {
      var tf = container.transform;
      var vendings = Game.serv.globals.settings.economy.vending;
      // ii counts over the whole list, hidden entries included, so if entry 1 is hidden the cards
      // get indices 0 and 2.
      for (int ii = 0, ni = vendings.Count; ii < ni; ++ii) {
        var def = vendings[ii];
        if (!def.IsVisible()) {
          continue;
        }
        var card = MakeCard();
        var ctx = card.GetComponent<VendingCardContext>();
        ctx.index = ii;
        ctx.def = def;

        // card is declared inside the loop, so each lambda captures its own card.
        card.GetComponent<Button>().onClick.AddListener(() => {
          OnCardClick(card);
        });
        UIUtil.GetUIComp<Button>(card, "Explanation/Contents/Select").onClick.SetListener(() => {
          OnCardPurchase(card);
        });

        // false keeps the prefab's local layout values instead of preserving its world position.
        card.transform.SetParent(tf, false);
      }
      // The container's parent is taken to be the scroll view object that holds the Scrollbar
      // child.
      var scrollrect = tf.parent.gameObject;
      UIUtil.SetScrollRectElasticity(scrollrect);
      UIUtil.ShowOrHideScrollbar(container, UIUtil.GetChild(scrollrect, "Scrollbar"), true);
    }

    private void RefreshContents() {
      var container = UIUtil.GetChild(_go, "Panel/Scroll View/Contents");
      for (int i = 0, ni = container.transform.childCount; i < ni; ++i) {
        var card = container.transform.GetChild(i).gameObject;
        VendingDefinition def = card.GetComponent<VendingCardContext>().def;
        // One flag drives all four visuals: Select button shown, overlay hidden, normal title
        // color, and no lock icon.
        bool runnable = def.IsRunnable();

        UIUtil.GetUIComp<Button>(card, "Explanation/Contents/Select").gameObject.SetActive(runnable);
        UIUtil.GetChild(card, "Banner/Overlay").SetActive(!runnable);
        // The grey color is applied only when the item is not runnable.
        UIUtil.GetTextMesh(card, "Title").text = TextUtil.ColorifyTextMesh(Loc.Get(def.locname), "808080FF", !runnable);
        UIUtil.GetTextMesh(card, "Icon").text = !runnable ? Loc.Get("ui.icon.lock") : string.Empty;
        UIUtil.GetTextMesh(card, "Explanation/Contents/Text").text = MakeExplanation(def);

        var images = UIUtil.GetChild(card, "Banner/Images");
        UIUtil.ShowOnlyNthChild(images, def.imageindex);

      }
    }

    private string MakeExplanation(VendingDefinition def) {
      var sb = StringBuilderPool.Instance.Allocate();
      sb.Append(Loc.Get(def.locmouseover));

      // If no template is found, the explanation keeps only the localized mouseover text and a
      // warning is logged.
      var template = Game.ctx.entityman.FindTemplate(def.template);
      if (template != null) {
        FeedbackUtil.PopulateFromTemplate(sb, template);
      } else {
        Logger.Warning("Missing vending template: " + def.template);
      }

      // The builder goes back to the pool here, so it must not be used after this call.
      return StringBuilderPool.Instance.ProduceValueAndFree(sb);
    }

    private void OnCardClick(GameObject card) {
      var layout = UIUtil.GetUIComp<CollapsingPanelLayout>(card, "Explanation");
      layout.Toggle();
    }

    private void OnCardPurchase(GameObject card) {
      var ctx = card.GetComponent<VendingCardContext>();
      // The check runs again because the state can change between the last refresh and the click.
      if (!ctx.def.IsRunnable()) { return; }
      var template = ctx.def.template;
      // The popup closes before input switches to placing the entity, and the definition carries
      // no extra argument.
      Close();
      Game.serv.input.Replace(new BuyEntityInputMode(template, null));
    }

    // ===== CONTEXT ===========================================================

    public class VendingCardContext: MonoBehaviour {
      public int index;
      public VendingDefinition def;
    }

  } // VendingPopup

} // Game.UI.Session.Vending
