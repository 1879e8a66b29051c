/*
 * A GameAction subclass whose only state, the message, carries over into clones.
 */
namespace Game.AI.Actions {

public class ActionDebugText : GameAction {
	public string text;


	public ActionDebugText() : this(string.Empty) {}

	public ActionDebugText(string text) {
		this.text = text;
	}

	public override GameAction Clone() {
		return new ActionDebugText(){text=text};
	}

	internal override void OnStarted() {
		base.OnStarted();
		// Called after the base start, so the shared start logic still runs first.
		Stop(true);
	}
}

}
