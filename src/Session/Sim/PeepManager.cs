using System;
using System.Collections.Generic;
using Game.Session.Board;
using Game.Session.Entities;
using Game.Session.Entities.Config;
using Game.Session.Entities.Data;
using Game.Util;
using UnityEngine;

namespace Game.Session.Sim
{

// data needed to organize peeps into work/home environments.
public class WorkerInstance {
    public int id; // entityid
    public int workid;
    public int homeid; // moved here b.c. UI wants worker data widely available, and homeid is also an attribute of a resident.
    public int visitid; // points to customerids, actually.
}

// Manages attributes shared across all peeps.
public class PeepManager : SubManager<SimManager>
{
    public void Initialize (SimManager manager) {}
    public void Release () {}

    private MideTra.Math.IRandom GetRng ()
    {
        return Game.ctx.sim.player.GetRng("peepmgr");
    }

    public bool KillAndRemovePeep (int id) {
        return RemovePeep(id, playerInitiated:true);
    }

    // mark peep as gone, but don't remove from UI.
    public void KillPeepAtShutdown(int id) {
        RemovePeep(id, playerInitiated:false); // sending the messages is fine
    }

    // Call when you want to deal with resident or patron absences
    //
    // Interrupts their current script (if any).
    public void InterruptPeep (int id)
    {
        Entity peep = Game.ctx.entityman.Find(id);
        if (peep != null) {
            peep.components.script.Abort(true);
        }
    }

    public Entity SpawnVisitor (string template, int spawnerid, int visitid, float xGridOffset=0)
    {
        Entity spawner = Game.ctx.entityman.Find(spawnerid);
        GridPosF gridpos = (GridPosF)spawner.components.placement.GetGridPosition();
        gridpos.x += xGridOffset;
        Action<Entity> customCfgProc = delegate(Entity e) {
            if (e != null) {
                CustomizeHelper(e, 0, 0, 0, visitid, spawnerid);
                CustomizeAppearance(e, PeepData.MakeRandomGender(GetRng()));
            } else {
                Logger.Warning("Can't spawn visitor with unknown template " + template);
            }
        };
        Entity peep = SpawnHelper(template, customCfgProc, gridpos);
        return peep;
    }

    // Currently only differs from visitor in terms of spawning, not otherwise behaviorally
    public Entity SpawnHotelGuest(string template, int frontdesk)
    {
        Action<Entity> customCfgProc = delegate(Entity e) {
            if (e != null) {
                CustomizeHelper(e, 0, 0, 0, visitid:frontdesk);
                CustomizeAppearance(e, PeepData.MakeRandomGender(GetRng()));
            } else {
                Logger.Warning("Can't spawn visitor with unknown template " + template);
            }
        };
        Entity peep = SpawnHelper(template, customCfgProc);
        return peep;
    }

    public Entity SpawnResident (Entity home, ResidentData res, int index)
    {
        string template = res.tmpl;
        Action<Entity> customCfgProc = delegate(Entity e) {
            if (e != null) {
                CustomizeHelper(e, 0, home.id, index);
                CustomizeAppearance(e, res.gender);
            } else {
                Logger.Warning("Can't spawn resident with unknown template " + template);
            }
        };
        Entity peep = SpawnHelper(template, customCfgProc);
        return peep;
    }

    public bool RemoveResident(ResidentData data, bool playerInitiated)
    {
        return RemovePeep(data.id, playerInitiated);
    }

    // Customize peep with three variables: employer id, spawn index, and id
    public Entity SpawnWorker (Entity work, int index)
    {
        int ticket = index % work.config.workplace.workertemplates.Count;
        string template = work.config.workplace.workertemplates[ticket];
        Action<Entity> customCfgProc = delegate(Entity e) {
            if (e != null) {
                CustomizeHelper(e, work.id, 0, index);
                CustomizeAppearance(e, PeepData.MakeRandomGender(work.data.ident.rng));
            } else {
                Logger.Warning("Can't spawn worker with unknown template " + template);
            }
        };
        Entity peep = SpawnHelper(template, customCfgProc);
        return peep;
    }

    // Remove this peepid from sim
    public bool FireWorker (WorkerInstance data, bool playerInitiated)
    {
        return RemovePeep(data.id, playerInitiated);
    }

    // whether or not stats are recorded is set by playerInitiated parameter
    private bool RemovePeep(int id, bool playerInitiated)
    {
        Entity peep = Game.ctx.entityman.Find(id);
        if (peep != null) {
            Game.ctx.board.DestroyEntity(peep, playerInitiated, "remove-peep");
            return true;
        }
        return false;
    }

    public WorkerInstance MakeWorkerData (Entity peep, Entity workplace, Entity home)
    {
        return new WorkerInstance() {
            id = peep.id,
            workid = (workplace != null ? workplace.id : 0),
            homeid = (home != null ? home.id : 0)
        };
    }

    private Entity SpawnHelper (string template, Action<Entity> proc, GridPos? spawnpos=null)
    {
        return SpawnHelper(template, proc, (GridPosF)(spawnpos.HasValue ? spawnpos.Value : Game.ctx.sim.spawners.GetDefaultSpawnPoint()));
    }

    private Entity SpawnHelper(string template, Action<Entity> proc, GridPosF spawnpos)
    {
        EntityTemplate tmpl = Game.ctx.entityman.FindTemplate(template);
        if (tmpl == null) return null;
        GridPosF gridpos = spawnpos;
        Entity peep = Game.ctx.board.CreateEntity(tmpl, gridpos, useSpawnPointForSoundPos:true, initProc:proc);
        peep.components.peep.PlayAnimation(PeepAnim.PeepDefault, false, false);
        return peep;
    }

    // Potentially all the bits and pieces to create a sense of individuality for the peeps.
    // Needs to be symmetric with relevant saving&loading but does not need to be deterministic
    private void CustomizeHelper(Entity peep, int workid, int homeid, int index, int visitid=0, int spawnerid=0)
    {
        PeepData data = peep.data.peep;
        data.workid = workid;
        data.homeid = homeid;
        data.workstation = index;
        data.visitid = visitid;
        data.spawnerid = spawnerid;
    }

    private void CustomizeAppearance(Entity peep, Gender gender, int age=0)
    {
        PeepData data = peep.data.peep;
        data.gender = gender;
        data.age = 0; // unused by nowadays
        data.SetNameEscaped(Services.Loc.Get(gender == Gender.F ? "firstname.f" : "firstname.m"));
        peep.components.peep.RefreshSpritePalette(true);
    }

    // Compile a list of the most common thoughts among peeps to be shown in the UI
    // OPT - This could be a very expensive function that needs some optimization someday
    public List<ThoughtEntry> CollatePeepThoughts()
    {
        Dictionary<PeepThought, HashSet<int>> unordered = new Dictionary<PeepThought, HashSet<int>>();
        foreach (Entity e in Game.ctx.entityman.GetCachedPeepEntitiesUnsafe()) {
            if (e.components.peep != null) {
                foreach (PeepLogEntry log in e.data.peep.log) {
                    DictionaryUtil.Add(unordered, log.thought, e.id);
                }
            }
        }
        List<ThoughtEntry> result = new List<ThoughtEntry>();
        foreach (var kvp in unordered) {
            if (kvp.Value.Count > 0)
            result.Add(new ThoughtEntry() {
                thought = kvp.Key,
                count = kvp.Value.Count,
            });
        }
        result.Sort(ThoughtEntry.Sort); // Could add a second criteria here so equal values are stable
        return result;
    }

    public struct ThoughtEntry : IEquatable<ThoughtEntry>
    {
        public PeepThought thought;
        public int count;

        public static int Sort (ThoughtEntry a, ThoughtEntry b)
        {
            return b.count - a.count; // decreasing count
        }

        public bool Equals(ThoughtEntry other)
        {
            return thought == other.thought &&
                    count == other.count;
        }

        public override bool Equals(object obj) {
            if (obj == null || !(obj is ThoughtEntry)) return false;
            var other = (ThoughtEntry)obj;
            return Equals(other);
        }

        public override int GetHashCode() {
            return (int)thought << 8 + count;
        }
    }

    public int GetThoughtCategory(PeepThought thought)
    {
        if (thought >= PeepThought.Pos_Thought) return 1;
        if (thought <= PeepThought.Neg_Thought) return -1;
        return 0;
    }
}

} // end ns
