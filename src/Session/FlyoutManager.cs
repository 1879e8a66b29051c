/*
 * Short texts that float up from a spot of the tower and fade (money earned or spent, tokens,
 * path failures). Each is a UI prefab kept over its world position, rising at its speed (world
 * units per second) until its time is up.
 */
using System.Collections.Generic;
using Game.Services;
using Game.Session.Board;
using Game.Session.Entities;
using Game.Session.Sim;
using Game.Util;
using UnityEngine;

namespace Game.Session
{
    /// <summary>
    /// Keeps every live flyout in one list. Initialize creates that list, so it has to run before
    /// any Make call or Update. Release destroys each flyout's object and drops the list.
    /// </summary>
    public class FlyoutManager
    {
        /// <summary>
        /// Lifetime in seconds and rise speed in world units per second, shared by money and token
        /// flyouts.
        /// </summary>
        public static readonly float MONEY_SECONDS = 2f;
        public static readonly float MONEY_SPEED = 30f;
        public static readonly Color INCOME_COLOR = new Color(0.4f, 1f, 0.4f, 1f);
        public static readonly Color EXPENSE_COLOR = new Color(1f, 0.4f, 0.4f, 1f);

        /// <summary>
        /// One floating text. pos is its world position, raised each frame and turned into screen
        /// space by Place. age counts the seconds since creation up to seconds.
        /// </summary>
        private class Flyout
        {
            public GameObject go;
            public WorldPos pos;
            public float age;
            public float seconds;
            public float speed;
        }

        private List<Flyout> _flyouts;

        public void Initialize()
        {
            _flyouts = new List<Flyout>();
        }

        public void Release()
        {
            foreach (var f in _flyouts)
                Object.Destroy(f.go);
            _flyouts.Clear();
            _flyouts = null;
        }

        public void Update()
        {
            float dt = Time.deltaTime;
            // Walks backwards so that RemoveAt(i) shifts only entries already visited.
            for (int i = _flyouts.Count - 1; i >= 0; i--)
            {
                var f = _flyouts[i];
                f.age += dt;
                // A flyout is also dropped when its object was destroyed elsewhere, since Unity's
                // null check is true for a destroyed GameObject; Place would otherwise touch a
                // dead object.
                if (f.age >= f.seconds || f.go == null)
                {
                    if (f.go != null)
                        Object.Destroy(f.go);
                    _flyouts.RemoveAt(i);
                    continue;
                }
                // The rise is in world units, so a money flyout at speed 30 over 2 seconds climbs
                // 60 world units. Placing it again every frame also makes it follow camera pans
                // and zooms.
                f.pos.y += f.speed * dt;
                Place(f);
            }
        }

        public void MakeMoneyFlyout(GridPosF target, Money amount)
        {
            // A zero amount shows nothing. The sign picks the colour: above zero is green, below
            // zero is red.
            if (amount == 0)
                return;
            MakeSimpleTextFlyout(target, Loc.Money(amount), amount > 0 ? INCOME_COLOR : EXPENSE_COLOR, MONEY_SECONDS, MONEY_SPEED);
        }

        public void MakeMoneyFlyout(Entity target, Money amount)
        {
            GridPosF pos;
            // No flyout is made for a null entity or one with no usable position.
            if (target != null && FindFlyoutPos(target, out pos))
                MakeMoneyFlyout(pos, amount);
        }

        public void MakeTokenFlyout(Entity target, TokenType type, int delta)
        {
            GridPosF pos;
            if (delta == 0 || target == null || !FindFlyoutPos(target, out pos))
                return;
            MakeSimpleTextFlyout(pos, TokenUtil.GetTokenNumLoc(type, delta, true), Color.white, MONEY_SECONDS, MONEY_SPEED);
        }

        public void MakeSimpleTextFlyout(GridPosF pos, string text, Color color, float seconds, float speed)
        {
            // The object is created under the canvas. Its world position is worked out once here,
            // and Place runs right away so the first frame already shows it at its spot.
            var go = UIUtil.MakeUIPrefab(UIPrefab.FlyoutSimple, UIUtil.FindCanvas());
            var mesh = UIUtil.GetTextMesh(go, "Text");
            mesh.text = text;
            mesh.color = color;
            var f = new Flyout {
                go = go,
                pos = Game.ctx.board.grid.GridPosFToWorldPos(pos),
                seconds = seconds,
                speed = speed,
            };
            _flyouts.Add(f);
            Place(f);
        }

        // Above the middle of an entity's footprint, or where its sprite stands
        private static bool FindFlyoutPos(Entity e, out GridPosF pos)
        {
            // An entity placed at a valid spot uses its footprint centre raised by the footprint's
            // height in cells, so the text starts at its top edge.
            if (e.components.placement != null && !e.data.placement.invalidpos)
            {
                pos = e.components.placement.GetFootprintCenter(true);
                pos.y += e.config.placement.size.y;
                return true;
            }
            // Otherwise the sprite's animation top is used, converted from world to fractional
            // grid without snapping to a cell.
            if (e.components.sprite != null)
            {
                Vector3 p = e.components.sprite.GetAnimationTopPosition();
                pos = Game.ctx.board.grid.WorldPosToGridPosFNotSnapping(new WorldPos(p.x, p.y));
                return true;
            }
            // With neither available, the position is left at default and false is returned, so
            // callers skip the flyout.
            pos = default(GridPosF);
            return false;
        }

        private static void Place(Flyout f)
        {
            // Screen coordinates are used because the object is a UI element on the canvas.
            f.go.transform.position = Game.serv.camera.WorldToScreenPos(f.pos);
        }
    }
}
