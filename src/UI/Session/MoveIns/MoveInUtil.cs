/*
 * Fills UI lists that explain what a candidate template needs in order to move into an empty
 * space: placement requirement results, satisfaction modifier explanations, trash output lines and
 * needed support services. Each Populate method clears its output list first and returns whether
 * anything was added. FindIfAllNeededServicesPresent repeats the service check but stops at the
 * first missing one.
 */
using System.Collections.Generic;
using Game.Session.Board;
using Game.Session.Entities.Config;
using Game.Systems.Requirements;
using Game.Systems.Values;

namespace Game.UI.Session.MoveIns {

// Provides logic about requirements and expenses
public static class MoveInUtil
{
    // @return true if any
    public static bool PopulateMoveInRequirements(EntityTemplate candidate,
                                                  global::Game.Session.Entities.Entity emptyspace,
                                                  FeedbackRequirementList results)
    {
        results.Clear();
        GridPos checkpos = emptyspace.components.placement.GetGridPosition();
        // FindGridCellOrNull may give null, and the cell is handed to each requirement as is.
        GridCell cell = Game.ctx.board.grid.FindGridCellOrNull(checkpos);
        PlacementRequirements reqs = candidate.placement.reqs;
        if (reqs != null) {
            // Every requirement adds an entry whether it passed or failed, so a true return means
            // at least one requirement exists, not that all of them passed.
            for (int ii = 0; ii < reqs.Count; ii++) {
                IPlacementRequirement req = reqs[ii];
                bool success = req.CanPlace(candidate, cell, checkpos);
                var results_entry = new FeedbackRequirementEntry(success, req);
                results.Add(results_entry);
            }
        }
        return results.Count > 0;
    }

    public static bool PopulateSatisfactionMods (UnitConfig unit, CommentList comments)
    {
        comments.Clear();
        if (unit.satisfaction != null && unit.satisfaction.mods != null) {
            foreach (ISmartValueModifier mod in unit.satisfaction.mods) {
                // Only modifiers that implement IMoveInExplanationProvider add a line and the
                // others are skipped, so a unit with mods can still return false.
                if (mod is IMoveInExplanationProvider) {
                    IMoveInExplanationProvider provider = mod as IMoveInExplanationProvider;
                    string key = SatisfactionUtil.GetExplanationStringKey(provider);
                    string detail = Game.serv.loc.GetValue(key);
                    comments.Add(detail);
                }
            }
        }
        return comments.Count > 0;
    }

    public static bool PopulateNeedTrash (UnitConfig unit, CommentList comments)
    {
        comments.Clear();
        if (unit.trashproduced != null) {
            foreach (var trash in unit.trashproduced) {
                // Only ProductWaste maps to the trash line; every other TrashType item shows the
                // recycling text.
                string text = (trash.item == TrashType.ProductWaste ? "ui.trashproduced.trash" : "ui.trashproduced.recycling");
                comments.Add(Services.Loc.Get(text));
            }
        }
        return comments.Count > 0;
    }

    public static bool PopulateNeedServices (EntityTemplate candidate, CommentList comments)
    {
        comments.Clear();
        List<ServiceRequestConfig> services = Game.ctx.sim.support.GetNeededServices(candidate);
        if (services != null) {
            foreach (ServiceRequestConfig requirement in services) {
                string stringkey = global::Game.Session.Sim.SupportTaskUtil.GetExplanationStringKey(requirement.tasktype);
                // A service counts as present when at least one support peep is counted for its
                // task type, which gives the happy face; zero gives the neutral face.
                bool valid = Game.ctx.board.peeppos.GetSupportPeepCounts(requirement.tasktype) > 0;
                string icon = Services.Loc.Get(valid ? "ui.face.superhappy" : "ui.face.neutral");
                comments.Add(Services.Loc.Get("ui.iconline", "icon", icon, "text", Services.Loc.Get(stringkey)));
            }
        }
        return comments.Count > 0;
    }

    public static bool FindIfAllNeededServicesPresent (EntityTemplate candidate)
    {
        List<ServiceRequestConfig> services = Game.ctx.sim.support.GetNeededServices(candidate);
        if (services != null) {
            foreach (ServiceRequestConfig requirement in services) {
                bool valid = Game.ctx.board.peeppos.GetSupportPeepCounts(requirement.tasktype) > 0;
                // Returns false at the first task type with zero support peeps, while a null or
                // empty service list yields true.
                if (!valid) return false;
            }
        }
        return true;
    }
}

} // end ns
