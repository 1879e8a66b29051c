/*
 * Holds one configured rule that compares the highest heatmap value under a room entity against a
 * goal, using the chosen comparison. When the rule holds, the configured thought and valence are
 * logged onto the peep.
 */
using Game.AI.Actions;
using Game.Session.Board;
using Game.Session.Entities;
using Game.Session.Entities.Data;
using Game.Services;

namespace Game.Session.Sim {

  public class HeatmapThoughtCheck {
    
    public enum Type {
      Exactly,
      LessThan,
      MoreThan,
      AtLeast,
      AtMost,
    }
    
    public Type type;
    public HeatmapType map = HeatmapType.DISABLED;
    public float goal = 0.0f;
    public PeepThought thought;
    public float valence;
    
    public void Evaluate(Entity room, Entity peep) {
      var satisfied = IsSatisfied(room);
      if (satisfied)
        ActionLogThought.AddThought(peep, thought, valence);
    }

    internal bool IsSatisfied(Entity e) {
      
      var pos = e.components.placement.GetGridPosition();
      var heatmap = Game.ctx.board.heatmaps.GetHeatmap(map); 
      // A missing heatmap is logged and counts as not satisfied.
      if (heatmap == null) {
        Logger.Error("Missing heatmap: " + map);
        return false;
      }
      // This takes the maximum over the cells the entity covers, found from its grid position and
      // config.
      var current = heatmap.GetMaxValueUnderEntity(pos, e.config);
      
      return IsSatisfied(current);
    }
    
    protected bool IsSatisfied(float current) {
      switch (type) {
        case Type.Exactly:
          // Exactly compares floats for exact equality, so nearby values do not match.
          return current == goal;
        case Type.LessThan:
          return current < goal;
        case Type.MoreThan:
          return current > goal;
        case Type.AtLeast:
          return current >= goal;
        case Type.AtMost:
          return current <= goal;
      }
      Logger.Error("Unknown comparison type: " + type);
      return false;
    }
  }
}
