/*
 * Runs a floating panel for one peep. It shows where the peep works or lives, the peep's last
 * thought and a happiness label, and it lets the player rename the peep or move the camera to the
 * workplace or home. InitializeGameObject wires the buttons, attaches a PeepInfoMoveTrigger that
 * re-anchors the panel above the peep's sprite every frame, and pushes the dialog onto the
 * keyboard service. ReleaseGameObject undoes all of this. Keyboard capture is tied to a predicate
 * that reads the name field's focus.
 */
using TMPro;

using System;
using System.Linq;
using System.Text;
using Game.Session.Board;
using Game.Session.Entities;
using Game.Session.Entities.Config;
using Game.Services;
using Game.Services.Input;
using Game.Session.Entities.Data;
using Game.Util;
using UnityEngine.UI;
using Vector2 = UnityEngine.Vector2;
using Object = UnityEngine.Object;

namespace Game.UI.Session.InfoDialogs
{
  public class PeepInfoDialog : EntityInfoDialog, IKeyboardHandler
  {
    public PeepInfoDialog() : base(true, false)
    {
    }

    private CapturingKeyboardHandler _keyhandler;
    private InputField _inputField;
    /// <summary>
    /// Reused for the satisfaction line; ToStringAndReset empties it after each refresh.
    /// </summary>
    private readonly StringBuilder _sb = new StringBuilder();

    #region Initialisation

    public KeyboardHandler GetKeyHandler()
    {
      return _keyhandler;
    }

    #endregion

    #region Collaboration with Base Class

    protected override UnityEngine.GameObject CreateGameObject()
    {
      return UIUtil.MakeUIPrefab(UIPrefab.InfoPeeps, UIUtil.FindCanvas());
    }

    protected override void InitializeGameObject()
    {
      UIUtil.GetTextMesh(_go, "Satisfaction").text = Loc.Get("ui.unitinfo.sat");

      _inputField = UIUtil.GetUIComp<InputField>(_go, "Name/Text");
      _inputField.onEndEdit.AddListener(OnEndEdit);
      _inputField.text = "...";

      // The handler's predicate is true only while the name field has focus, so capture follows
      // editing.
      _keyhandler = new CapturingKeyboardHandler(() => _inputField.isFocused);

      UIUtil.GetButton(_go, "Close Button").onClick.AddListener(Hide);
      UIUtil.GetButton(_go, "Name/Button").onClick.AddListener(OnNameButtonClick);
      UIUtil.GetButton(_go, "Location/Button").onClick.AddListener(OnLocationClick);

      // Keeps the panel positioned above the peep from Start and from every Update.
      var movetrigger = _go.AddComponent<PeepInfoMoveTrigger>();
      movetrigger.peepinfo = this;

      // Requires a bound entity; the placeholder text above is replaced with the peep's current
      // name.
      Entity e = GetEntity();
      _inputField.text = e.data.peep.name;
      // Matched by RemoveHandler in ReleaseContents.
      Game.serv.keyboard.PushHandler(this);
    }


    protected override void ReleaseGameObject()
    {
      ReleaseContents();
      _keyhandler.Reset();
      _keyhandler = null;
      _inputField = null;
      UIUtil.GetButton(_go, "Close Button").onClick.RemoveAllListeners();
      UIUtil.GetButton(_go, "Name/Button").onClick.RemoveAllListeners();
      UIUtil.GetButton(_go, "Location/Button").onClick.RemoveAllListeners();
    }

    protected void ReleaseContents()
    {
      Game.serv.keyboard.RemoveHandler(this);
    }

    public override void OnShow()
    {
      base.OnShow();
      Entity peep = GetEntity();
      float happy = peep.data.peep.happiness.current;
      // Happiness at or above HappinessBad plays the good variant of the character sound.
      bool isgood = happy >= PeepConstants.HappinessBad;
      Game.serv.audio.PlayCharacterSFX(peep, isgood);
    }

    #endregion

    #region Get And Set Functions

    private void OnLocationClick()
    {
      Entity peep = GetEntity();

      // When both ids are set, a warning is logged and the workplace is used below.
      if (peep.data.peep.workid != 0 && peep.data.peep.homeid != 0)
      {
        Logger.Warning("Peep works and lives in the building, this is not yet supported by the peep info dialog");
      }

      Entity workOrHome;

      if (peep.data.peep.workid != 0)
      {
        workOrHome = Game.ctx.entityman.Find(peep.data.peep.workid);
      }
      else
      {
        workOrHome = Game.ctx.entityman.Find(peep.data.peep.homeid);
      }

      // When the lookup yields null, the camera stays where it is.
      if (workOrHome == null)
      {
        return;
      }

      workOrHome.components.placement.GetFootprintCenter(out var position);
      Vector2 worldpos = position.ToWorldPos();
      // Truncates toward zero to whole units, for example (12.7, 3.4) becomes (12, 3) and -2.6
      // becomes -2.
      worldpos = new Vector2(((int)worldpos.x), (int)worldpos.y);
      Game.serv.camera.SetPosition(worldpos, true);
    }

    protected override void RefreshContents()
    {
      Entity peep = GetEntity();

      if (peep == null)
      {
        return;
      }

      if (peep.data.peep.workid != 0 && peep.data.peep.homeid != 0)
      {
        Logger.Warning("Peep works and lives in the building, this is not yet supported by the peep info dialog");
      }

      // Re-enabled on each refresh because the visitor branch hides it.
      UIUtil.GetButton(_go, "Location/Button").gameObject.SetActive(true);

      // With neither id set the peep is a visitor; otherwise the workplace takes precedence over
      // the home, matching OnLocationClick.
      if (peep.data.peep.workid == 0 && peep.data.peep.homeid == 0)
      {
        UIUtil.GetTextMesh(_go, "Location/Contents").text = Loc.Get("ui.peep.visitor");
        UIUtil.GetButton(_go, "Location/Button").gameObject.SetActive(false);
      }
      else if (peep.data.peep.workid != 0)
      {
        UIUtil.GetTextMesh(_go, "Location/Contents").text = Loc.Get("ui.peep.workplace", "place", GetHomeOrWorkName(peep.data.peep.workid));
      }
      else
      {
        UIUtil.GetTextMesh(_go, "Location/Contents").text = Loc.Get("ui.peep.liveplace", "place", GetHomeOrWorkName(peep.data.peep.homeid));
      }

      UIUtil.GetTextMesh(_go, "Thought").text = "\"" + PeepData.GetLastThought(peep) + "\"";

      var happy = peep.data.peep.happiness;
      _sb.Append(Loc.Get("ui.peep.happiness"));
      _sb.Append(" ");
      _sb.Append(Loc.Get(UnitInfoDialog.HappinessToSpriteKey(happy.current)));
      UIUtil.GetTextMesh(_go, "Satisfaction").text = _sb.ToStringAndReset();
    }

    public void UpdateScreenPos()
    {
      Entity e = GetEntity();
      Vector2 top = e.components.sprite.GetAnimationTopPosition();
      top.y += 10; //add height of container

      var screenPos = Game.serv.camera.main.WorldToScreenPoint(top);
      _go.transform.position = screenPos;
    }

    protected string GetHomeOrWorkName(int id)
    {
      // Ids of zero or below skip the lookup and, like a missing entity, read as offsite.
      Entity e = id > 0 ? Game.ctx.entityman.Find(id) : null;

      if (e == null)
      {
        return Loc.Get("ui.peep.offsite");
      }

      // Name order: the instance's own name, then the localised config name, then a question mark.
      if (e.data.unit != null && e.data.unit.instance != null)
      {
        return e.data.unit.instance.name;
      }
      else if (e.config.unit != null && e.config.unit.locname != null)
      {
        return Loc.Get(e.config.unit.locname);
      }
      else
      {
        return "?";
      }
    }

    /// <summary>
    /// Joins the instance names of all non-zero favourite ids, one per line, or returns the
    /// localised none text when no such ids remain.
    /// </summary>
    protected string GetFavs(Entity peep)
    {
      string[] favs = peep.data.peep.faves.ids.Values.Where(id => id != 0).Select(id =>
      {
        var e = Game.ctx.entityman.Find(id);
        return e.data.unit.instance.name;
      }).ToArray();

      if (favs.Length > 0)
      {
        return String.Join("\n", favs);
      }
      else
      {
        return Loc.Get("ui.peep.none");
      }
    }

    private void OnNameButtonClick()
    {
      _inputField.ActivateInputField();
    }

    /// <summary>
    /// Reads the field itself rather than the argument. Empty text leaves the name unchanged, and
    /// SetNameEscaped runs only when the text differs from the stored name.
    /// </summary>
    private void OnEndEdit(string name)
    {
      // onEndEdit can fire after ReleaseGameObject has cleared the field.
      if (_inputField == null)
      {
        return;
      }

      string t = _inputField.text;

      if (t != string.Empty)
      {
        Entity peep = GetEntity();

        if (peep != null)
        {
          if (peep.data.peep.name != t)
          {
            peep.data.peep.SetNameEscaped(t);
          }
        }
      }

      RefreshContents();
    }

    #endregion
  }

  /// <summary>
  /// Attached to the panel's game object by the dialog, which sets peepinfo before Start runs. The
  /// panel then follows the peep and the camera each frame.
  /// </summary>
  public class PeepInfoMoveTrigger : UnityEngine.MonoBehaviour
  {
    public PeepInfoDialog peepinfo;

    public void Start()
    {
      peepinfo.UpdateScreenPos();
    }

    public void Update()
    {
      peepinfo.UpdateScreenPos();
    }
  }
}
