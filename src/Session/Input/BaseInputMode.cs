/*
 * Base of the session's input modes: turns the touch phases of the input service into mouse-down,
 * move, drag and mouse-up calls, pans and zooms the camera, and shows the placement confirm box.
 */
using System;
using Game.Services;
using Game.Services.Input;
using Game.Session.Board;
using Game.Session.Entities;
using Game.Session.Sim;
using UnityEngine;

namespace Game.Session.Input
{
    public abstract class BaseInputMode : IInputHandler
    {
        // screen distance (pixels) a press has to move before it counts as a drag
        public static readonly float DRAG_THRESHOLD = 8f;
        // share of the view size one unit of mouse wheel zooms by
        public static readonly float ZOOM_PER_WHEEL = 1f;

        protected SessionContext ctx { get { return Game.ctx; } }
        protected ServiceContext serv { get { return Game.serv; } }

        protected bool _isDown;
        protected bool _isDragging;
        protected Vector2 _downPos;
        protected Vector2 _lastPos;

        public bool isActive { get; private set; }

        #region IInputHandler

        public virtual void OnHandlerActivated()
        {
            isActive = true;
            _isDown = _isDragging = false;
        }

        public virtual void OnHandlerDeactivated()
        {
            isActive = false;
            _isDown = _isDragging = false;
        }

        public virtual bool OnTouch(Vector2 pos, InputPhase phase)
        {
            switch (phase)
            {
                case InputPhase.TouchBegan:
                    _isDown = true;
                    _isDragging = false;
                    _downPos = _lastPos = pos;
                    DoMouseDown(pos);
                    break;

                case InputPhase.TouchMoved:
                    if (!_isDown)
                        break;
                    if (!_isDragging && Vector2.Distance(pos, _downPos) > DRAG_THRESHOLD)
                    {
                        _isDragging = true;
                        DoDragStart(_downPos);
                    }
                    if (_isDragging)
                        DoDragMove(pos, _lastPos);
                    else
                        DoMouseMove(pos, _lastPos);
                    _lastPos = pos;
                    break;

                case InputPhase.TouchEnded:
                    if (!_isDown)
                        break;
                    bool wasDragging = _isDragging;
                    DoMouseUp(pos, wasDragging);
                    _isDown = _isDragging = false;
                    break;
            }
            return true;
        }

        public virtual bool OnZoom(Vector2? pos, float zoom, bool tween)
        {
            var camera = serv.camera;
            float factor = Mathf.Clamp(1f - zoom * ZOOM_PER_WHEEL, 0.5f, 2f);
            camera.SetZoom(camera.GetZoom() * factor, tween);
            return true;
        }

        // delta is in screen pixels; dragging right moves the view left
        public virtual bool OnPan(Vector2 delta, bool tween = false)
        {
            var camera = serv.camera;
            Vector2 world = delta * camera.ratioWorldUnitsPerPixel;
            camera.SetPosition(camera.GetPosition() - world, tween, 0.2f);
            return true;
        }

        public virtual bool OnCancel()
        {
            return false;
        }

        #endregion

        #region mouse

        protected virtual void DoMouseDown(Vector2 scrpos) { }
        protected virtual void DoMouseMove(Vector2 scrpos, Vector2 lastpos) { }
        protected virtual void DoMouseUp(Vector2 scrpos, bool wasDragging) { }
        protected virtual void DoDragStart(Vector2 scrpos) { }
        protected virtual void DoDragMove(Vector2 scrpos, Vector2 lastpos) { }

        #endregion

        #region confirm box

        protected void ShowBoxConfirmCancel(Money cost, GridPosF pos, int height, Action onCancel, Action onConfirm)
        {
            ctx.hud.placeconfirm.ShowPlacement(BoxScreenPos(pos, height), null, cost, onCancel, onConfirm);
        }

        protected void ShowBoxConfirmCancel(string message, GridPosF pos, int height, Action onCancel, Action onConfirm)
        {
            ctx.hud.placeconfirm.ShowPlacement(BoxScreenPos(pos, height), message, null, onCancel, onConfirm);
        }

        // a message box under the pointer, closed with onClose
        protected void ShowBoxWithMessage(string message, Action onClose)
        {
            ctx.hud.placeconfirm.ShowPlacement(_lastPos, message, null, onClose, null);
        }

        // above is false to anchor the box at the position itself rather than above it
        protected void ShowBoxWithMessage(string message, Action onClose, WorldPos pos, bool above, bool finger)
        {
            Vector2 screen = serv.camera.WorldToScreenPos(pos);
            if (above)
                screen.y += Grid.CELLSIZE.y * serv.camera.ratioPixelsPerWorldUnit;
            ctx.hud.placeconfirm.ShowPlacement(screen, message, null, onClose, null, finger);
        }

        // a message box over the given entity (under the pointer while it is not placed yet)
        protected void ShowBoxWithMessage(string message, Func<bool> onClose, Entity anchor)
        {
            Action close = () => onClose();
            if (anchor.components.placement == null || anchor.data.placement.invalidpos)
            {
                ctx.hud.placeconfirm.ShowPlacement(_lastPos, message, null, close, null);
                return;
            }
            GridPosF center = anchor.components.placement.GetFootprintCenter(true);
            ctx.hud.placeconfirm.ShowPlacement(BoxScreenPos(center, anchor.config.placement.size.y), message, null, close, null);
        }

        protected void HideConfirmBox()
        {
            if (ctx.hud != null && ctx.hud.placeconfirm != null && ctx.hud.placeconfirm.showing)
                ctx.hud.placeconfirm.Hide();
        }

        // screen point at the top middle of a footprint whose bottom centre is pos
        private Vector2 BoxScreenPos(GridPosF pos, int height)
        {
            WorldPos world = ctx.board.grid.GridPosFToWorldPos(pos);
            world.y += Grid.CELLSIZE.y * height;
            return serv.camera.WorldToScreenPos(world);
        }

        #endregion
    }
}
