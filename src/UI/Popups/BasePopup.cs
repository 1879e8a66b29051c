/*
 * Defines the lifecycle shared by popups on the dialog stack. OnPushed builds the object and hides
 * it, OnActivated shows it and may pause the game clock, OnDeactivated hides it and unpauses, and
 * OnPopped releases and destroys it. Subclasses supply the creation, initialization and release of
 * their object, and Close hands removal back to the dialogs service.
 */
using System;
using UnityEngine;
using MideTra.Collections;
using Game.Util;

namespace Game.UI.Popups
{
    public abstract class BasePopup : ISmartStackElement
    {
        public BasePopup() : this(true)
        {
        }
        
        public BasePopup(bool pauses, RibbonBehavior ribbon = RibbonBehavior.Default)
        {
            _pauses = pauses;
            _ribbon = ribbon;
        }
        
        protected bool _pauses;
        private bool _pushed;
        private bool _popped;
        protected RibbonBehavior _ribbon;
        
        protected abstract GameObject CreateAndAttachGameObject();
        protected abstract void InitializeGameObject();
        protected abstract void ReleaseGameObject();

        public RibbonBehavior RibbonBehavior => _ribbon;
        
        /// <summary>
        /// When true, deactivation leaves this object visible beneath the popup that is now on top.
        /// </summary>
        protected virtual bool _showUnderAnother => false;

        public virtual bool canBeCanceled => true;
        
        internal GameObject go => _go;
        
        protected GameObject _go;
        
        /// <summary>
        /// Returns the value stored back into _go, here null, so go no longer points at the
        /// destroyed object.
        /// </summary>
        protected virtual GameObject DestroyGameObject()
        {
            UnityEngine.Object.Destroy(_go);
            return null;
        }

        public bool showing => _pushed && !_popped;

        
        public virtual void OnPushed(object stack)
        {
            _pushed = true;

            _go = CreateAndAttachGameObject();
            UIUtil.AttachSFXToAllButtons(_go);
            InitializeGameObject();

            // Only the root's handler gets a callback, which routes to OnTapToClose; each child
            // gets a handler without one.
            _go.AddComponent<BackgroundClickHandler>().OnClick = () => {
                OnTapToClose();
            };

            UIUtil.WalkChildren(_go, (tr) => {
                tr.gameObject.AddComponent<BackgroundClickHandler>();
            }, false);

            _go.SetActive(false);
        }

        protected virtual void OnTapToClose()
        {
            Close();
        }
        
        public virtual void OnActivated()
        {
            // Pause and Unpause are keyed by this popup and guarded by the same test, so they pair
            // up while a game context is initialized.
            if (_pauses && Game.ctx != null && Game.ctx.Initialized)
            {
                Game.ctx.clock.Pause(this);
            }
            _go.SetActive(true);
        }

        public virtual void OnDeactivated()
        {   
            UIUtil.ForceHideAllDropdowns(_go);
            if (!_showUnderAnother)
            {
                _go.SetActive(false);
            }
            
            if (_pauses && Game.ctx != null && Game.ctx.Initialized)
            {
                Game.ctx.clock.Unpause(this);
            }
        }

        public virtual void OnPopped()
        {
            _popped = true;
            ReleaseGameObject();

            _go = DestroyGameObject();
        }

        public virtual void Close()
        {
            Game.serv.dialogs.RemovePopup(this);
        }
    }
}
