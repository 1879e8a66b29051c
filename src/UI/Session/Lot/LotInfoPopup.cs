/*
 * Opens a popup that sets the building's current stats beside the lot limits. The left columns
 * show built width, floors, floor tiles, basement depth and plaza tiles. The right columns show
 * the lot width, top, floor-space cap and a height category. The popup subscribes to building-stat
 * changes on init and unsubscribes on release, so the numbers stay current while it is open.
 */
using Game.Session.Board;
using Game.Services;
using Game.UI.Popups;
using Game.Util;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Game.UI.Session.Lot
{
  public class LotInfoPopup : BasePopup
  {
    public LotInfoPopup()
    {
    }

    protected override GameObject CreateAndAttachGameObject()
    {
      return UIUtil.MakeUIPrefab(UIPrefab.LotInfoDialog, UIUtil.FindCanvas());
    }

    protected override void InitializeGameObject()
    {
      GameObject panel = UIUtil.GetChild(_go, "Panel");

      UIUtil.GetTextMesh(panel, "Title").text = Loc.Get("ui.lot.title");
      UIUtil.GetButton(panel, "Close Button").onClick.SetListener(Close);
      UIUtil.GetTextMesh(panel, "Height Details/Header Left").text = Loc.Get("ui.lot.headerleft");
      UIUtil.GetTextMesh(panel, "Height Details/Header Right").text = Loc.Get("ui.lot.headerright");
      UIUtil.GetTextMesh(panel, "Height Details/Preprint Left").text = Loc.Get("ui.lot.infoleft");
      UIUtil.GetTextMesh(panel, "Height Details/Preprint Right").text = string.Empty;
      UIUtil.GetTextMesh(panel, "Details/Preprint Left").text = Loc.Get("ui.lot.detailsleft");
      UIUtil.GetTextMesh(panel, "Details/Preprint Right").text = Loc.Get("ui.lot.detailsright");

      Game.ctx.board.space.onBuildingStatsChanged.Add(RefreshContents);
      RefreshContents();
    }

    protected override void ReleaseGameObject()
    {
      Game.ctx.board.space.onBuildingStatsChanged.Remove(RefreshContents);
    }

    public void RefreshContents()
    {
      LotBoundaries lot = Game.ctx.scenario.board.lot;
      BuildingStats stats = Game.ctx.board.space.stats;
      // maxFloor counts from 0, so a maxFloor of 9 gives 10 floors.
      int floors = stats.maxFloor + 1;
      // Counts both caps inclusively, in either order; for example, caps -3 and 4 give a width of
      // 8.
      int width = Mathf.Abs(stats.rightCap - stats.leftCap) + 1;

      UIUtil.GetTextMesh(_go, "Panel/Height Details/Numbers Left").text
        = Loc.Width(width) + "\n" + Loc.Height(floors) + "\n" + Loc.Area(stats.floorTiles);

      UIUtil.GetTextMesh(_go, "Panel/Height Details/Numbers Right").text
        = Loc.Width(lot.width) + "\n" + Loc.Height(lot.top) + "\n" + Loc.Area(lot.floorspacecap);

      // The leading newline leaves the first row blank. minFloor is negated into a depth, so -2
      // shows as 2.
      UIUtil.GetTextMesh(_go, "Panel/Details/Numbers Left").text
        = '\n' + Loc.Height(-stats.minFloor) + "\n" + Loc.Area(stats.plazaTiles);

      UIUtil.GetTextMesh(_go, "Panel/Details/Numbers Right").text
        = '\n' + FindCategory(floors);
    }

    /// <summary>
    /// Fewer than 4 floors is low, 4 to 11 is mid, 12 to 39 is high and 40 or more is sky. The x
    /// value passed is the bound shown in the text, so 10 floors gives mid with 11.
    /// </summary>
    private string FindCategory(int floors)
    {
      if (floors < 4)
      {
        return Loc.Get("ui.lot.cat.low", "x", 3);
      }

      if (floors < 12)
      {
        return Loc.Get("ui.lot.cat.mid", "x", 11);
      }

      if (floors < 40)
      {
        return Loc.Get("ui.lot.cat.high", "x", 39);
      }

      return Loc.Get("ui.lot.cat.sky", "x", 40);
    }
  }
}
