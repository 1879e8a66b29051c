/*
 * Owns the lot overlay grid and whether it is showing. Initialize creates the LotGrid and
 * subscribes to camera position, zoom and lot-bound changes, which reposition the grid only while
 * it is showing. Release unsubscribes, hides and releases the grid in that order.
 */
using System;
using Game.Session.Board;
using Game.Session.Sim;
using Game.Util;
using UnityEngine;
using UnityEngine.UI;
using Grid = Game.Session.Board.Grid;
using Object = UnityEngine.Object;
using Rect = UnityEngine.Rect;
using Vector2 = UnityEngine.Vector2;

namespace Game.UI.Session.Lot
{
  public class LotDisplay
  {
    private LotGrid _grid;

    public bool showing { get; private set; }
    public bool showinginfo { get; private set; }

    public LotDisplay()
    {
    }

    public void Initialize()
    {
      _grid = new LotGrid();
      _grid.Initialize();

      Game.serv.camera.OnCameraPositionChanged.Add(OnCameraMovement);
      Game.serv.camera.OnCameraZoomChanged.Add(OnCameraMovement);
      Game.ctx.board.space.onLotBoundsChanged.Add(OnLotBoundsChanged);
    }

    public void Release()
    {
      Game.ctx.board.space.onLotBoundsChanged.Remove(OnLotBoundsChanged);
      Game.serv.camera.OnCameraPositionChanged.Remove(OnCameraMovement);
      Game.serv.camera.OnCameraZoomChanged.Remove(OnCameraMovement);
      ShowLotDisplay(false);

      _grid.Release();
      _grid = null;
    }

    private void OnCameraMovement()
    {
      if (showing)
      {
        _grid.RepositionElements();
      }
    }

    private void OnLotBoundsChanged()
    {
      if (showing)
      {
        _grid.RepositionElements();
      }
    }

    public void Toggle()
    {
      ShowLotDisplay(!showing);
    }

    public void ShowLotDisplay(bool show)
    {
      // While the UI canvas is disabled, the request is ignored entirely and showing keeps its old
      // value.
      bool uivisible = UIUtil.FindCanvas().GetComponent<Canvas>().enabled;

      if (!uivisible)
      {
        return;
      }

      // Show and Hide run only on a real state change, so repeated calls do not rebuild positions.
      if (show && !showing)
      {
        _grid.Show();
      }

      if (!show && showing)
      {
        _grid.Hide();
      }

      showing = show;
    }
  }
}
