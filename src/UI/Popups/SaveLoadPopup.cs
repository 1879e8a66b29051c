/*
 * The list of saved games, newest first, each with its screenshot and date. Loading one starts
 * it; deleting asks first. In save mode the list ends with a new slot that takes a name, and an
 * existing slot is overwritten after asking.
 */
using System;
using System.IO;
using System.Linq;
using Game.Screens;
using Game.Services;
using Game.Util;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.Popups
{
    public class SaveLoadPopup : BasePopup
    {
        private readonly LoadSaveOperation _operation;
        /// <summary>
        /// Parent of the slot rows. It is set in InitializeGameObject and cleared in
        /// ReleaseGameObject, so it is null whenever the popup has no object.
        /// </summary>
        private GameObject _container;

        public SaveLoadPopup(LoadSaveOperation operation) : base(true)
        {
            _operation = operation;
        }

        protected override GameObject CreateAndAttachGameObject()
        {
            return UIUtil.MakeUIPrefab(UIPrefab.LoadSave, UIUtil.FindCanvas());
        }

        protected override void InitializeGameObject()
        {
            bool load = _operation == LoadSaveOperation.Load;
            UIUtil.GetTextMesh(_go, "Panel/Title").text = Loc.Get(load ? "ui.loadsave.load" : "ui.loadsave.save");
            UIUtil.GetButton(_go, "Panel/Close Button").onClick.SetListener(Close);
            _container = UIUtil.GetChild(_go, "Panel/Scroll View/Contents");
            // Slots are built only after the container is found, because Refresh puts every row
            // under _container.
            Refresh();
        }

        protected override void ReleaseGameObject()
        {
            UIUtil.DestroyAllChildren(_container);
            _container = null;
        }

        private void Refresh()
        {
            // Old rows are removed first, so calling Refresh again (as after a delete) rebuilds
            // the list instead of adding duplicates.
            UIUtil.DestroyAllChildren(_container);

            var files = Game.serv.saveload.GetSaveFiles();
            // A null list from the save service leaves the list empty, with only the new slot in
            // save mode.
            if (files != null)
            {
                foreach (var file in files.OrderByDescending(f => f.LastWriteTime))
                {
                    // The slot id is the file name without its extension, and the load, overwrite
                    // and delete actions all use that same id.
                    MakeSlot(Path.GetFileNameWithoutExtension(file.Name), file.LastWriteTime);
                }
            }

            // The new slot is added after the loop, so it is always the last row, below every
            // existing save.
            if (_operation == LoadSaveOperation.Save)
            {
                MakeNewSlot();
            }

            UIUtil.SetScrollRectElasticity(_container.transform.parent.gameObject);
        }

        private void MakeSlot(string id, DateTime date)
        {
            var slot = UIUtil.MakeUIPrefab(UIPrefab.SaveSlot, _container);
            slot.name = id;
            UIUtil.GetTextMesh(slot, "Name").text = id;
            // "g" is the general pattern of the current culture: short date followed by short
            // time.
            UIUtil.GetTextMesh(slot, "Date").text = date.ToString("g");

            var screenshot = Game.serv.saveload.LoadScreenshot(id);
            var image = UIUtil.GetUIComp<RawImage>(slot, "Image");
            image.texture = screenshot;
            // A save with no screenshot shows no picture rather than an empty frame.
            image.gameObject.SetActive(screenshot != null);

            bool load = _operation == LoadSaveOperation.Load;
            var action = UIUtil.GetButton(slot, "Load Button");
            UIUtil.GetTextMesh(action.gameObject, "Text").text = Loc.Get(load ? "button.load" : "button.save");
            // Each slot's lambda captures its own id and load flag, so each button acts on its own
            // save.
            action.onClick.SetListener(() =>
            {
                if (load)
                {
                    OnLoad(id);
                }
                else
                {
                    // The save is overwritten only when the player confirms. Cancelling leaves it
                    // untouched.
                    OkCancelPopup.Show(Loc.Get("ui.loadsave.overwrite", "name", id), () => OnSave(id));
                }
            });

            UIUtil.GetButton(slot, "Delete Button").onClick.SetListener(() =>
            {
                OkCancelPopup.Show(Loc.Get("ui.loadsave.delete", "name", id), () => OnDelete(id));
            });
        }

        private void MakeNewSlot()
        {
            var slot = UIUtil.MakeUIPrefab(UIPrefab.NewSaveSlot, _container);
            var input = UIUtil.GetUIComp<InputField>(slot, "Input Field");
            // The field starts with the building's name. Its text is read only when Save is
            // pressed, so any edits the player makes are used.
            input.text = Game.ctx.scenario.bldgname;
            UIUtil.GetButton(slot, "Save Button").onClick.SetListener(() =>
            {
                var id = Game.serv.saveload.NormalizeSaveID(input.text);
                // A name that normalizes to empty is ignored without any message, and the popup
                // stays open.
                if (string.IsNullOrEmpty(id))
                {
                    return;
                }
                if (Game.serv.saveload.GameExists(id))
                {
                    OkCancelPopup.Show(Loc.Get("ui.loadsave.overwrite", "name", id), () => OnSave(id));
                }
                else
                {
                    OnSave(id);
                }
            });
        }

        private void OnLoad(string id)
        {
            // This popup is removed before the load screen is pushed.
            Game.serv.dialogs.RemovePopup(this);
            Game.serv.screens.Push(new GSLoadGame(id));
        }

        private void OnSave(string id)
        {
            var file = Game.ctx.CreateSaveFile(id);
            var image = Game.serv.camera.TakeScreenshotForSavefile();
            // The popup closes whether or not saving succeeded, and a separate message naming the
            // save reports the result.
            bool saved = Game.serv.saveload.SaveGame(file, image);
            Game.serv.dialogs.RemovePopup(this);
            OkPopup.Show(Loc.Get(saved ? "ui.loadsave.saved" : "ui.loadsave.failed", "name", id));
        }

        private void OnDelete(string id)
        {
            Game.serv.saveload.DeleteGame(id);
            // Deletion runs from a confirmation popup, so this may happen after this popup has
            // closed. In that case _container is null and no refresh is made.
            if (showing)
            {
                Refresh();
            }
        }
    }
}
