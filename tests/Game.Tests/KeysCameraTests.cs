// Keys and camera in a session: Escape, hide UI, quicksave, pan, zoom, picking, reset camera.
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using G = global::Game.Game;

namespace Game.Tests
{
    public class KeysCameraTests : Booted
    {
        const string Cancel = "OKCancelPopup/Panel/Cancel Button";

        [Fact]
        public void KeysPanZoomAndPick()
        {
            var host = StartSession();
            // Escape in a session opens an OK/Cancel popup, and Cancel closes it again.
            Run("key Escape", "frames 5");
            Assert.NotNull(host.Find<Button>(Cancel));
            Run("click " + Cancel, "frames 30");
            Assert.Null(host.Find<Button>(Cancel));

            // F1 disables the main canvas; the second F1 restores it for the rest of the test.
            Run("key F1");
            Assert.False(host.Find<Canvas>("Canvas").enabled);
            Run("key F1");

            var cam = Camera.main;
            Vector3 pos = cam.transform.position;
            // Dragging 200 pixels to the left must move the camera more than 100 units to the
            // right.
            Run("drag 900 500 700 500", "frames 5");
            Assert.True(cam.transform.position.x > pos.x + 100);
            float size = cam.orthographicSize;
            // A positive wheel step zooms in, shrinking the orthographic size.
            Run("wheel 0.2", "frames 30");
            Assert.True(cam.orthographicSize < size);

            string save = Path.Combine(Data, "Saves", "MyTower.sion");
            // The quicksave file is deleted first, so finding it after F5 shows that F5 wrote it.
            File.Delete(save);
            Run("key F5", "frames 60");
            Assert.True(File.Exists(save));

            var office = G.ctx.entityman.GetAllEntities().First(e => e.config.template == "support-construction");
            // Converts the construction office's world position to a screen point so the tap lands
            // on it.
            Vector3 at = cam.WorldToScreenPoint(office.go.transform.position);
            Run($"tap {at.x} {at.y}", "frames 10");
            Assert.NotNull(host.Find<Button>("InfoUnit/Close Button"));
            Assert.DoesNotContain("Error", Log.ToString());
        }

        [Fact]
        public void ResetCameraFliesHomeAndBackToWhereThePlayerWas()
        {
            StartSession();
            var cam = Camera.main;
            Vector2 home = cam.transform.position;
            Run("drag 900 500 700 500", "frames 5");
            Vector2 away = cam.transform.position;
            // The first Home flies the camera back to its start, and the second returns it to
            // where the drag left it. Each flight gets 90 frames, and only x and y are compared.
            Run("key Home", "frames 90");
            Assert.Equal(home, (Vector2)cam.transform.position);
            Run("key Home", "frames 90");
            Assert.Equal(away, (Vector2)cam.transform.position);
        }
    }
}
