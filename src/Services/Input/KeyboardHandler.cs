  /*
   * Defines keyboard handlers as a bundle of key inputs with a priority and a fallthrough mode,
   * plus a basic implementation that just stores the three values it is given. Reset on that
   * implementation turns it into a handler with no keys, the lowest priority and Always
   * fallthrough.
   */
  using System.Collections.Generic;
  using Game.Session.Board;
  using UnityEngine;
  
  namespace Game.Services.Input {
      /// <summary>
      /// A KeyboardHandler contains a series of KeyInputs, a priority and a fallthrough mode.
      /// </summary>
      public abstract class KeyboardHandler {
          /// <summary>
          /// Smaller numbers are named as the higher priorities, from modal dialogs at 1 down to
          /// Lowest at 10.
          /// </summary>
          public enum Priority {
              HighestModalDialog = 1, // for blocking dialogs
              HighNonModalDialog = 5, // non-blocking dialogs
              LowKeyboardShortcuts = 9,   // normal game keyboard shortcuts
              Lowest = 10   // lowest priority
          }
  
          public abstract Priority priority { get; }
          public abstract Fallthrough fallthrough { get; }
          public abstract List<KeyInput> keyhandlers { get; }
  
          public abstract void Reset();
  
          public enum Fallthrough {
              Always,
              OnlyIfNotProcessed,
              Never
          }
      }
  
      public class BasicKeyboardHandler : KeyboardHandler {
          private Priority _priority;
          private List<KeyInput> _handlers;
          private Fallthrough _fallthrough;
  
          public BasicKeyboardHandler(Priority priority, List<KeyInput> handlers,
                  Fallthrough fallthrough) {
              _priority = priority;
              // The caller's list is kept by reference, so later changes to it show through
              // keyhandlers.
              _handlers = handlers;
              _fallthrough = fallthrough;
          }
  
          public override Priority priority {
              get { return _priority; }
          }
          public override List<KeyInput> keyhandlers {
              get { return _handlers; }
          }
          public override Fallthrough fallthrough {
              get { return _fallthrough; }
          }
          public override void Reset() {
              _priority = KeyboardHandler.Priority.Lowest;
              // A new list is assigned rather than clearing the old one, so a list passed to the
              // constructor is left intact.
              _handlers = new List<KeyInput>();
              _fallthrough = KeyboardHandler.Fallthrough.Always;
          }
      }
  }
