/*
 * Drives the bottom info panel while a paint input mode is active. It listens for paint-mode
 * start, cursor-move and end events: start shows the dialog, each move retargets and refreshes it,
 * and end hides it. The panel text comes from whichever input mode is on top of the input stack.
 * When that mode is a paint mode, it supplies the title, body, an ok flag and a template, and the
 * template fills the lower description. The ribbon entry point reuses the same panel to explain
 * why a button is locked.
 */
using System.Text;
using Game.Services;
using Game.Services.Settings;
using Game.Session.Entities.Config;
using Game.Session.Input;
using Game.Systems.Events;
using Game.Util;
using MideTra.Utils;
using GameObject = UnityEngine.GameObject;

namespace Game.UI.Session.InfoDialogs
{
  public class EntityPlacementDialog : EntityInfoDialog
  {
    #region Initialisation

    public EntityPlacementDialog() : base(false, true)
    {
    }

    internal override void Initialize()
    {
      base.Initialize();

      // Each listener added here is removed with the same handler in Release, so the two lists
      // must stay in step.
      Game.ctx.events.AddListener(GameEventType.PaintModeAfterStarted, OnStarted);
      Game.ctx.events.AddListener(GameEventType.PaintModeCursorMoved, OnMove);
      Game.ctx.events.AddListener(GameEventType.PaintModeBeforeEnded, OnEnded);
    }

    internal override void Release()
    {
      Game.ctx.events.RemoveListener(GameEventType.PaintModeAfterStarted, OnStarted);
      Game.ctx.events.RemoveListener(GameEventType.PaintModeCursorMoved, OnMove);
      Game.ctx.events.RemoveListener(GameEventType.PaintModeBeforeEnded, OnEnded);

      base.Release();
    }

    #endregion

    #region Base Class

    protected override GameObject CreateGameObject()
    {
      return UIUtil.MakeUIPrefab(UIPrefab.HUDInfoPlacement, UIUtil.FindCanvas());
    }

    protected override void InitializeGameObject()
    {
      // The cancel button is relabelled as finish, and its click goes through OnCancel, which also
      // switches input back to the default mode.
      UIUtil.GetTextMesh(_go, "PanelBottom/Button Panel/Cancel Button/Text").text = Loc.Get("button.finish");
      UIUtil.GetButton(_go, "PanelBottom/Button Panel/Cancel Button").onClick.AddListener(OnCancel);
    }

    protected override void ReleaseGameObject()
    {
    }

    protected override void RefreshContents()
    {
      // OnMove calls this on every cursor move, which can happen before the game object is created
      // or after it is released.
      if (_go == null)
      {
        return;
      }

      string title = string.Empty;
      string body = string.Empty;
      bool ok = false;
      EntityTemplate template = null;
      // The cast yields null when the top input mode is not a paint mode, and then the empty
      // defaults above are kept.
      AbstractPaintInputMode mode = Game.serv.input.Peek() as AbstractPaintInputMode;

      if (mode != null)
      {
        mode.GetInfoText(out title, out body, out ok);
        template = mode.GetTemplate();
      }

      // Exactly one tape is active: yellow when the paint mode reports ok, white when a paint mode
      // reports not ok, and gray when there is no paint mode.
      UIUtil.GetChild(_go, "BG Tape Yellow").SetActive(ok);
      UIUtil.GetChild(_go, "BG Tape White").SetActive(!ok && mode != null);
      UIUtil.GetChild(_go, "BG Tape Gray").SetActive(mode == null);

      string description = null;

      if (template != null)
      {
        // Allocate is paired with ProduceValueAndFree, which turns the pooled builder into the
        // returned text; keep the two paired.
        StringBuilder sb = StringBuilderPool.Instance.Allocate();
        FeedbackUtil.PopulateFromTemplate(sb, template);
        description = StringBuilderPool.Instance.ProduceValueAndFree(sb);
      }

      // The finish button panel is shown only when a template produced a description.
      SetDescription(title, body, description, description != null);
    }

    #endregion

    #region Get And Set Functions

    public void ShowLockedByRibbonButton(UIButtonDef def, EntityTemplate template)
    {
      // Shows the dialog without binding it to any entity.
      Show(null);

      StringBuilder sb = StringBuilderPool.Instance.Allocate();
      string title = null;
      string body = null;

      if (template != null)
      {
        // Falls back to the category key when the unit has no own name key.
        string name = template.unit.locname != null ? template.unit.locname : template.unit.loccat;
        title = Loc.Get("ui.mode.placefail", "name", Loc.Get(name));
        FeedbackUtil.PopulateFromTemplate(sb, template);
      }
      else
      {
        title = Loc.Get("ui.mode.otherfail");
        sb.AppendLine(Loc.Get(def.locdesc));
        sb.AppendLine();
      }

      // The requirement list is appended only when at least one requirement is unmet.
      bool active = !def.reqs.AllSatisfied();

      if (active)
      {
        FeedbackUtil.PopulateGameStateRequirements(def.reqs, sb, 0);
      }

      string description = StringBuilderPool.Instance.ProduceValueAndFree(sb);

      SetDescription(title, body, description, false);
    }

    public void HideByRibbon()
    {
      Hide();
    }

    /// <summary>
    /// enabled toggles the button panel and is passed inverted to ColorifyTextMesh with a gray
    /// colour. The lower text object is hidden whenever the description is null or empty.
    /// </summary>
    private void SetDescription(string title, string body, string description, bool enabled)
    {
      UIUtil.GetTextMesh(_go, "PanelTop/Title").text = title;
      UIUtil.GetTextMesh(_go, "PanelTop/Body").text = body;
      UIUtil.GetChild(_go, "PanelBottom/Button Panel").SetActive(enabled);
      UIUtil.GetChild(_go, "PanelBottom/Text").SetActive(!string.IsNullOrEmpty(description));
      UIUtil.GetTextMesh(_go, "PanelBottom/Text").text = description.ColorifyTextMesh("808080FF", !enabled);
    }

    public override void OnCancel()
    {
      DefaultInputMode.Start(false);
      base.OnCancel();
    }

    #endregion

    #region Event Handling

    private void OnStarted(GameEvent gev)
    {
      var e = Game.ctx.entityman.Find(gev.eid);
      Show(e);
    }

    private void OnMove(GameEvent gev)
    {
      // The entity is looked up again only when the event's id differs from the current one, but
      // the text is refreshed on every move.
      if (gev.eid != this._eid)
      {
        var e = Game.ctx.entityman.Find(gev.eid);
        SetEntity(e);
      }

      RefreshContents();
    }

    private void OnEnded(GameEvent gev)
    {
      Hide();
    }

    #endregion
  }
}
