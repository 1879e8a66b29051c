  /*
   * Converts left-mouse state, right-click or ctrl-click cancel, and scroll-wheel movement into
   * touch, cancel, zoom and pan calls on the inherited _service, polled once per Update.
   * _mouseDown carries across frames whether a simulated touch is open, so each press yields one
   * TouchBegan, then TouchMoved frames, then one TouchEnded. Update returns true when anything was
   * forwarded, and false when no mouse is present.
   */
  using Game.Session;
  using UnityEngine;
  
  namespace Game.Services.Input {
      internal class MouseTouchSimulatorInputSource : InputSource {
          public string MouseScrollWheelName = "Mouse ScrollWheel";
  
          /// <summary>
          /// True between a forwarded TouchBegan and its matching TouchEnded.
          /// </summary>
          private bool _mouseDown;
  
          public MouseTouchSimulatorInputSource() {
          }
  
          public override bool Update() {
              if (!UnityEngine.Input.mousePresent) {
                  return false;
              }
  
              bool inputSent = false;
  
              Vector2 mousePos = UnityEngine.Input.mousePosition;
              bool mouseUp = UnityEngine.Input.GetMouseButtonUp(0);
              bool mouseDown = UnityEngine.Input.GetMouseButtonDown(0);
              bool mouseHeld = UnityEngine.Input.GetMouseButton(0);
              bool cancel = UnityEngine.Input.GetMouseButtonDown(1);
              bool ctrl = UnityEngine.Input.GetKey(UnityEngine.KeyCode.LeftControl) || UnityEngine.Input.GetKey(UnityEngine.KeyCode.RightControl);
  
              // Treat ctrl-click as cancel
              if (mouseHeld && ctrl) {
                  // Clearing the held flags makes the check below end any open touch before the
                  // cancel is raised.
                  mouseHeld = mouseDown = false;
                  cancel = true;
              }
  
              // The second test closes an open touch whenever the button is no longer held, even
              // if no button-up was seen this frame.
              if ((mouseUp && _mouseDown) || (!mouseHeld && _mouseDown)) {
                  _service.OnInput(mousePos, InputPhase.TouchEnded);
                  _mouseDown = false;
                  inputSent = true;
              }
  
              if (mouseHeld && _mouseDown) {
                  _service.OnInput(mousePos, InputPhase.TouchMoved);
                  inputSent = true;
              }
  
              if (mouseDown && !_mouseDown) {
                  _service.OnInput(mousePos, InputPhase.TouchBegan);
                  _mouseDown = true;
                  inputSent = true;
              }
  
              if (cancel) {
                  _service.OnCancel();
                  inputSent = true;
              }
  
              float wheel = UnityEngine.Input.GetAxis(MouseScrollWheelName);
              if (wheel != 0) {
                  if (ctrl) {
                      // Ctrl plus wheel pans vertically instead of zooming: a wheel value of 0.1
                      // pans by (0, -10).
                      _service.OnPan(new Vector2(0, -100f * wheel), true);
                  } else {
                      _service.OnZoom(mousePos, wheel, true);
                  }
  
                  inputSent = true;
              }
  
              return inputSent;
          }
      }
  }
