/*
 * Draws the lot overlay. A world-space background is sized to the lot bounds, and a UI container
 * holds vertical and horizontal ruler lines plus floor-number labels placed in screen space.
 * Initialize builds everything hidden. RepositionElements projects each element through the
 * camera. When the lot size no longer matches the element counts, it resizes the background and
 * rebuilds the rulers instead. A lot W cells wide and H floors tall gets W+1 vertical lines, H+1
 * horizontal lines and H labels.
 */
using System.Collections.Generic;
using Game.Entities.Config;
using Game.Services;
using UnityEngine;
using Game.Session.Board;
using Game.Session.Sim;
using Game.Services.Settings;
using Game.Util;
using TMPro;
using Grid = Game.Session.Board.Grid;
using Math = System.Math;
using Object = UnityEngine.Object;
using Vector2 = UnityEngine.Vector2;


namespace Game.UI.Session.Lot
{
  public class LotGrid
  {
    private static readonly string BACKGROUNDPREFAB = "Lot Overlay Background";

    private CameraService _camera;
    private GameObject _overlay;
    private GameObject _container;
    private List<GameObject> _hlines;
    private List<GameObject> _vlines;
    private List<GameObject> _floorlabels;

    public LotGrid()
    {
    }

    public void Initialize()
    {
      _camera = Game.serv.camera;
      _overlay = GenerateBackground(BACKGROUNDPREFAB);
      _container = new GameObject();
      _container.name = "Lot Rulers Container";
      // As the canvas's first child, the container is drawn before its siblings and so sits behind
      // the rest of the UI.
      _container.transform.SetParent(UIUtil.FindCanvas().transform);
      _container.transform.SetAsFirstSibling();
      AddRulers();
      Hide();
    }

    public void Release()
    {
      Hide();

      RemoveRulers();
      Object.Destroy(_container);
      Object.Destroy(_overlay);

      _container = null;
      _overlay = null;
      _camera = null;
    }

    public void Show()
    {
      _overlay.SetActive(true);
      _container.SetActive(true);
      RepositionElements();
    }

    public void Hide()
    {
      _overlay.SetActive(false);
      _container.SetActive(false);
    }

    private GameObject GenerateBackground(string prefabname)
    {
      Object prefab = Resources.Load(prefabname);
      var bg = Object.Instantiate(prefab) as GameObject;
      RepositionBackground(bg);
      return bg;
    }

    private void RepositionBackground(GameObject bg)
    {
      LotBoundaries bounds = Game.ctx.scenario.board.lot;

      // The rectangle is in world units: lot bounds in cells multiplied by the cell size on each
      // axis.
      Rect area = new Rect(
        x: Grid.CELLSIZE.x * bounds.left,
        y: Grid.CELLSIZE.y * bounds.bottom,
        width: Grid.CELLSIZE.x * bounds.width,
        height: Grid.CELLSIZE.y * bounds.height);

      BackdropManager.ResizeGameObjectToMatchRect(bg, area);
      Vector3 pos = bg.transform.localPosition;
      pos.z = AnimationEntry.FindDepth(AnimationLayer.LotOverlay);
      bg.transform.localPosition = pos;
    }

    private void RemoveRulers()
    {
      // Lists are cleared only when children exist; AddRulers creates fresh lists afterwards in
      // either case.
      if (_container.transform.childCount > 0)
      {
        _vlines.Clear();
        _hlines.Clear();
        _floorlabels.Clear();
        UIUtil.DestroyAllChildren(_container);
      }
    }

    private void AddRulers()
    {
      LotBoundaries lot = Game.ctx.scenario.board.lot;
      _floorlabels = new List<GameObject>(lot.height);
      _hlines = new List<GameObject>(lot.height + 1);
      _vlines = new List<GameObject>(lot.width + 1);

      CreateElements();
      RepositionElements();
    }

    internal void RecreateAllRulers()
    {
      RemoveRulers();
      AddRulers();
    }

    private void CreateElements()
    {
      LotBoundaries lot = Game.ctx.scenario.board.lot;

      // For a width of 10 there are 11 lines, and indices 0 and 10 use the border prefab.
      for (int x = 0, w = lot.width + 1; x < w; x++)
      {
        bool border = x == 0 || x == w - 1;
        var prefabid = border ? UIPrefab.LotVLineBorder : UIPrefab.LotVLine;
        _vlines.Add(UIUtil.MakeUIPrefab(prefabid, _container));
      }

      for (int y = 0, h = lot.height + 1; y < h; y++)
      {
        bool border = y == 0 || y == h - 1;
        var prefabid = border ? UIPrefab.LotHLineBorder : UIPrefab.LotHLine;
        _hlines.Add(UIUtil.MakeUIPrefab(prefabid, _container));
      }

      for (int f = 0, h = lot.height; f < h; f++)
      {
        _floorlabels.Add(UIUtil.MakeUIPrefab(UIPrefab.LotFloorNumber, _container));
      }
    }

    internal void RepositionElements()
    {
      Grid grid = Game.ctx.board.grid;
      LotBoundaries lot = Game.ctx.scenario.board.lot;
      bool needrebuild = false;

      // the rest of the code makes assumptions about the number of elements of each type
      if (_vlines.Count != lot.width + 1)
      {
        needrebuild = true;
      }

      if (_hlines.Count != lot.height + 1)
      {
        needrebuild = true;
      }

      if (_floorlabels.Count != lot.height)
      {
        needrebuild = true;
      }

      // AddRulers calls this method again with matching counts, so the second pass positions
      // everything and the rebuild happens only once.
      if (needrebuild)
      {
        RepositionBackground(_overlay);
        RecreateAllRulers();
        return;
      }

      GridPos localLowerLeft = new GridPos(lot.left, lot.bottom);
      GridPos localSize = new GridPos(lot.width, lot.height);
      // Projects the lot's lower-left and upper-right corners to the screen; their difference
      // gives the line lengths in pixels.
      Vector2 lowerLeft = _camera.WorldToScreenPos(grid.GridPosToWorldPos(localLowerLeft));
      Vector2 upperRight = _camera.WorldToScreenPos(grid.GridPosToWorldPos(localLowerLeft.Add(localSize)));
      float vlineheight = upperRight.y - lowerLeft.y;
      float hlinewidth = upperRight.x - lowerLeft.x;
      float zoom = _camera.GetZoom();
      int vlineskip = zoom > 1000.0f ? 0 : 1; //past the zoom cutoff, only the border vertical lines are shown
      // A skip of 1 shows every horizontal line and label, since any number modulo 1 is 0.
      int floorlabelskip = 1;

      for (int x = 0, cnt = _vlines.Count; x < cnt; x++)
      {
        bool border = x == 0 || x == cnt - 1;
        AdjustLine(_vlines[x], border, localLowerLeft.x + x, localLowerLeft.y, 0.0f, vlineheight, vlineskip);
      }

      for (int y = 0, cnt = _hlines.Count; y < cnt; y++)
      {
        bool border = y == 0 || y == cnt - 1;
        AdjustLine(_hlines[y], border, localLowerLeft.x, localLowerLeft.y + y, hlinewidth, 0.0f, floorlabelskip);
      }

      //for the floor labels, we need the dimensions of one lot square
      Vector2 cellsize = new Vector2(hlinewidth / lot.width, vlineheight / lot.height);
      // Screen position of grid row 0 at the lot's left edge; labels are offset from it by their
      // absolute floor number.
      Vector2 originpos = _camera.WorldToScreenPos(grid.GridPosToWorldPos(new GridPos(lot.left, 0)));

      for (int f = 0, cnt = _floorlabels.Count; f < cnt; f++)
      {
        // Label f shows floor f plus lot.bottom, so a bottom of -2 makes the first label read -2.
        AdjustLabel(_floorlabels[f], originpos, f + lot.bottom, cellsize, floorlabelskip);
      }
    }

    private void AdjustLine(GameObject line, bool border, int x, int y, float screenwidth, float lineheight, int skip)
    {
      WorldPos pos = new WorldPos(x * Grid.CELLSIZE.x, y * Grid.CELLSIZE.y);
      var rt = line.GetComponent<RectTransform>();
      rt.localPosition = _camera.WorldToScreenPos(pos);
      UnityKluges.KlugeGoddamnUnity2017LocalPositionBug(rt);
      // A skip of 0 hides every non-border line.
      bool show = skip > 0;

      if (lineheight > 0)
      {
        rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, lineheight);
        // Vertical lines are shown only on columns that are multiples of skip.
        show = show && MathUtil.Modulus(x, skip) == 0;
      }

      if (screenwidth > 0.0f)
      {
        rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, screenwidth);
        show = show && ((MathUtil.Modulus(y, skip)) == 0);
      }

      line.SetActive(border || show);
    } 

    private void AdjustLabel(GameObject label, Vector2 origin, int floor, Vector2 screenFloorSize, int skip)
    {
      label.SetActive(MathUtil.Modulus(floor, skip) == 0);
      var rt = label.GetComponent<RectTransform>();
      // Keeps the label at least one cell width from the screen's left edge.
      float x = Math.Max(origin.x, screenFloorSize.x);
      // The half-floor offset centres the label in its row. For example, floor 3 sits 3.5 floor
      // heights above the origin.
      float y = origin.y + (floor + 0.5f) * screenFloorSize.y;
      rt.localPosition = new Vector3(x, y, 0);
      UnityKluges.KlugeGoddamnUnity2017LocalPositionBug(rt);
      // The label height is three quarters of one floor's screen height.
      rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, screenFloorSize.y * 0.75f);
      label.GetComponent<TextMeshProUGUI>().text = floor.ToString();
    }
  }
}
