using UnityEngine;
using UnityEngine.UI;

using System;

using Game.Session.Sim;
using Game.Services;
using Game.Util;

using Game.UI.Popups;

namespace Game.UI.Session.Economy {

  public class RentPopup : BasePopup {
    public RentPopup() { }

    Transform _sliders;
    RentMultipliers _tempMultipliers;
    bool _dirty;

    protected override bool _showUnderAnother {
      get { return true; }
    }

    protected override GameObject CreateAndAttachGameObject() {
      return UIUtil.MakeUIPrefab(UIPrefab.RentPopup, UIUtil.FindCanvas());
    }

    protected override void InitializeGameObject() {
      UIUtil.GetButton(_go, "Panel/Close Button").onClick.AddListener(Close);
      _sliders = UIUtil.GetChild(_go, "Panel/Sliders").transform;

      UIUtil.GetTextMesh(_go, "Panel/Title").text = Loc.Get("budget.rent.title");
      UIUtil.GetTextMesh(_go, "Panel/Description").text = GetDescription();

      // Make a copy of the multipliers so that we don't overwrite live ones until confirmation is given
      RentMultipliers multipliers = ctx.sim.economy.GetRentMultipliersUnsafe();
      _tempMultipliers = new RentMultipliers();
      multipliers.CopyTo(_tempMultipliers);

      // Init
      InitSlider(0, _tempMultipliers, RentMultipliers.Type.Offices, "budget.rent.offices");
      InitSlider(1, _tempMultipliers, RentMultipliers.Type.Restaurants, "budget.rent.rest");
      InitSlider(2, _tempMultipliers, RentMultipliers.Type.Retail, "budget.rent.retail");
      InitSlider(3, _tempMultipliers, RentMultipliers.Type.Apartments, "budget.rent.apts");

      RefreshContents();
    }

    protected override void ReleaseGameObject() {
      foreach (Transform tr in _sliders) {
        ReleaseSlider(tr.gameObject);
      }
      _sliders = null;
      UIUtil.GetButton(_go, "Panel/Close Button").onClick.RemoveAllListeners();
    }

    #region Slider Handling

    public void RefreshContents() {
      UpdateBudgetDescription();
    }

    void UpdateBudgetDescription() {
      string total = Loc.Get("econ.name.header", "info", ctx.sim.economy.GetEconStateName());
      UIUtil.GetTextMesh(_go, "Panel/Economy Text").text = total;
    }

    void InitSlider(int index, RentMultipliers multipliers, RentMultipliers.Type type, string lockey) {
      GameObject slider = _sliders.GetChild(index).gameObject;
      Slider slidercomp = UIUtil.GetChild(slider, "Slider").GetComponent<Slider>();

      UIUtil.GetTextMesh(slider, "Text Left").text = Loc.Get(lockey);
      float val = multipliers.Get(type);
      SliderUtils.SetRangedValue(slidercomp, val, RentMultipliers.RANGE);
      UIUtil.GetTextMesh(slider, "Text Right").text = Loc.Percentage(val);

      if (multipliers.Locked) {
        slidercomp.interactable = false;
      }
      else {
        // Yes, UI users, I assure you this lambda is necessary until .net 4.5. It cannot be closured,
        // at least in Unity3D.
        slidercomp.onValueChanged.AddListener((float sliderval) => {
          float newval = SliderUtils.GetRangedValue(slidercomp, RentMultipliers.RANGE);
          multipliers.Set(type, newval);
          UIUtil.GetTextMesh(slider, "Text Right").text = Loc.Percentage(newval);
          _dirty = true;
        });
      }
    }

    void ReleaseSlider(GameObject slider) {
      UIUtil.GetChild(slider, "Slider").GetComponent<Slider>().onValueChanged.RemoveAllListeners();
    }

    #endregion

    #region UI functions

    public override void Close() {
      // If they've made changes to the multipliers, prompt to see if they want
      // to change in some amount of time.
      if (_dirty) {
        PromptAndFlush();
      }
      else {
        Game.serv.dialogs.RemovePopup(this);
      }
    }
    void PromptAndFlush() {
      string text = Loc.Get("budget.rent.prompttext", "timelength", 48);
      OkCancelPopup.Show(text, OnOkay, OnCancel);
    }

    void OnOkay() {
      // For now, just lock it and get out.
      RentMultipliers newData = ctx.sim.economy.GetRentMultipliersUnsafe();
      _tempMultipliers.CopyTo(newData); ;
      newData.Lock();
      _dirty = false;
      Close();
    }

    void OnCancel() {
      // They decided not to change. Revert everything. Nothing really to do, but set dirty false so we don't
      // re-prompt
      _dirty = false;
      Close();
    }

    string GetDescription() {
      string description = Loc.Get("budget.rent.description");
      int minutes = ctx.sim.economy.GetUnlockMinutes();
      if (minutes >= 0) {
        description += Loc.Get("ui.mohint.rentlocked", "timelength", Loc.TimeSpanMinutes(minutes));
      }

      return description;
    }

    #endregion
  }

}
