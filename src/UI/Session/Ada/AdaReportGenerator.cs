/*
 * Builds the report tables for the Ada screens. Each internal or public Get method reads live
 * simulation state and returns a ReportDataModel whose header cells set each column's index,
 * width, label and alignment. That state includes the cached unit entities, today's and
 * yesterday's money and support-task history, spawn history, hotel, prestige and event-space data.
 * Rows are appended with AddCells in display order. Several reports sort items into per-row
 * accumulators by testing config parts in a fixed order, then pass each accumulator to a matching
 * private Make overload that turns it into one row. The only static state the class writes is
 * tmp_infra, which GetInfrastructure fills and then clears within a single call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Game.Services;
using Game.Session.Board;
using Game.Session.Entities;
using Game.Session.Entities.Config;
using Game.Session.Entities.Components;
using Game.Session.Entities.Data;
using Game.Session.Sim;
using Game.Util;
using Game.Services.Settings;
using UnityEngine;
using MideTra.Math;

namespace Game.UI.Session.Ada {
    internal static class AdaReportGenerator {

        // -----------------------------------------------------------------------------------------
        #region Reports

        private static readonly RangeType[] REPORT_UTILS = new RangeType[] {
            RangeType.UtilPower, RangeType.UtilPhone, RangeType.UtilCable,
            RangeType.UtilWater, RangeType.UtilGas, RangeType.UtilHVAC}; //list of utility-providing utilities

        /// <summary>
        /// Drives the second section of GetUtilities. UtilPower rows are labelled as wiring and any
        /// other entry here is labelled as plumbing, so adding a type to this array also needs a
        /// label choice.
        /// </summary>
        private static readonly RangeType[] REPORT_CLOSETS = new RangeType[] {
            RangeType.UtilPower, RangeType.UtilWater}; // list of closets

        /// <summary>
        /// Lists one row per unit that has a workplace or residence component, with its name, rent
        /// paid, occupants, floor and age in whole days. Rows are added in the cache's enumeration
        /// order, and the report asks for no initial sort.
        /// </summary>
        internal static ReportDataModel GetTenantListing() {
            var data = new ReportDataModel(Services.Loc.Get("adarep.budget"),
                ReportDataModel.Options.InitialSortNone,
                new ReportHeaderCell(0, 30, Loc.Get("adarep.budget.name"), Loc.Get("adarep.budget.name.mo"), ReportCell.Alignment.Left),
                new ReportHeaderCell(1, 8, Loc.Get("adarep.budget.rent"), Loc.Get("adarep.budget.rent.mo")),
                new ReportHeaderCell(2, 8, Loc.Get("adarep.budget.pop"), Loc.Get("adarep.budget.pop.mo")),
                new ReportHeaderCell(3, 6, Loc.Get("adarep.budget.floor"), Loc.Get("adarep.budget.floor.mo")),
                new ReportHeaderCell(4, 6, Loc.Get("adarep.budget.age"), Loc.Get("adarep.budget.age.mo"))
            );
            // The dictionary values are enumerated directly, so nothing here may add or remove
            // cached units while the loop runs.
            var ents = Game.ctx.entityman.GetCachedUnitEntitiesUnsafe().Values;
            foreach (var ent in ents) {
                var unit = ent.components.unit;
                var work = ent.components.workplace;
                var resi = ent.components.residence;
                if (work == null && resi == null) continue; //only residents and occupiers
                // Occupancy prefers the workplace's configured worker count. The residence's
                // resident count is used only when there is no workplace, so a unit with both
                // shows its worker count.
                int numocc = work != null? work.config.GetWorkerCount() : resi != null? resi.ResidentCount : 0;
                // The floor column is the vertical grid position of the unit's placement. Age is
                // truncated to an int, so 2.9 days shows as 2.
                data.AddCells(
                    new ReportCell(30, unit.GetInstanceOrCategoryName(), ReportCell.Alignment.Left),
                    new ReportCell(8, unit.GetRentContractualActuallyPaid()),
                    new ReportCell(8, numocc),
                    new ReportCell(6, ent.data.placement.gridpos.y),
                    new ReportCell(6, (int)ent.data.unit.GetUnitAgeInDays())
                );
            }
            return data;
        }

        /// <summary>
        /// Produces five fixed rows (offices, restaurants, retail, apartments, services). Each row
        /// pairs the number of such units now cached with the money booked against them in today's
        /// history.
        /// </summary>
        internal static ReportDataModel GetTenantOverview() {
            var data = new ReportDataModel(Services.Loc.Get("adarep.tenants"),
                ReportDataModel.Options.InitialSortNone,
                new ReportHeaderCell(0, 30, Loc.Get("adarep.tenants.type"), Loc.Get("adarep.tenants.type.mo"), ReportCell.Alignment.Left),
                new ReportHeaderCell(1, 12, Loc.Get("adarep.tenants.count"), Loc.Get("adarep.tenants.count.mo")),
                new ReportHeaderCell(2, 12, Loc.Get("adarep.tenants.rent"), Loc.Get("adarep.tenants.rent.mo"))
            );

            var em = Game.ctx.entityman;
            var rOffices = new TenantRowDetail();
            var rRestaurants = new TenantRowDetail();
            var rRetail = new TenantRowDetail();
            var rApts = new TenantRowDetail();
            var rServices = new TenantRowDetail();

            // REVENUE //

            var entries = Game.ctx.sim.player.history.today.entries;
            // Only entries tied to an entity id are counted. Entries with id 0, and entries whose
            // entity can no longer be found, add nothing to any row.
            foreach (var entry in entries) {
                var amt = (Money)entry.amt;
                if (amt == (Money)0) continue;
                if (entry.id != 0) {
                    var ent = em.Find(entry.id);
                    var def = ent != null? ent.config : null; //entity may have been destroyed
                    if (def == null) continue; //skip
                    // The checks run in order, so a config with both office and residence parts is
                    // counted as an office.
                    if (def.office != null) {
                        rOffices.rents += amt;
                    } else if (def.residence != null) {
                        rApts.rents += amt;
                    } else if (def.service != null) {
                        // Service types other than these three, such as Casino, add nothing to any
                        // row in this report.
                        switch (def.service.servicetype) {
                        case ScoringType.Restaurant: rRestaurants.rents += amt; break;
                        case ScoringType.Retail: rRetail.rents += amt; break;
                        case ScoringType.Service: rServices.rents += amt; break;
                        }
                    }
                    continue;
                }
            }

            // UNIT COUNT //
            foreach (var ent in Game.ctx.entityman.GetCachedUnitEntitiesUnsafe().Values) {
                var def = ent.config;
                if (def.office != null) {
                    rOffices.count++;
                } else if (def.residence != null) {
                    rApts.count++;
                } else if (def.service != null) {
                    switch (def.service.servicetype) {
                    case ScoringType.Restaurant: rRestaurants.count++; break;
                    case ScoringType.Retail: rRetail.count++; break;
                    case ScoringType.Service: rServices.count++; break;
                    }
                }
            }
            
            // WRITE //
            data.AddCells(Make("adarep.tenants.rowoffices", rOffices));
            data.AddCells(Make("adarep.tenants.rowrestaurants", rRestaurants));
            data.AddCells(Make("adarep.tenants.rowretail", rRetail));
            data.AddCells(Make("adarep.tenants.rowapartments", rApts));
            data.AddCells(Make("adarep.tenants.rowservices", rServices));

            return data;
        }

        /// <summary>
        /// Turns one TenantRowDetail into a name, count and rent row. The widths 30, 12 and 12
        /// match the three header columns of GetTenantOverview.
        /// </summary>
        private static ReportCell[] Make(string lockey, TenantRowDetail detail) {
            return new ReportCell[] {
                new ReportCell(30, Loc.Get(lockey), ReportCell.Alignment.Left),
                new ReportCell(12, detail.count),
                new ReportCell(12, detail.rents),
            };
        }

        /// <summary>
        /// A mutable per-row accumulator. Both loops in GetTenantOverview write into the same five
        /// instances before any row is made.
        /// </summary>
        private class TenantRowDetail {
            public int count;
            public Money rents;
        }

        /// <summary>
        /// Compares yesterday with today in four rows: recurring revenues, recurring expenses,
        /// other revenues and other expenses. Yesterday comes first to match the header order of
        /// column 1 then column 2.
        /// </summary>
        internal static ReportDataModel GetBudgetOverview() {
            var data = new ReportDataModel(Services.Loc.Get("adarep.cashover"),
                ReportDataModel.Options.InitialSortNone,
                new ReportHeaderCell(0, 30, Loc.Get("adarep.cashover.trans"), Loc.Get("adarep.cashover.trans.mo"), ReportCell.Alignment.Left),
                new ReportHeaderCell(1, 15, Loc.Get("adarep.cashover.y"), Loc.Get("adarep.cashover.y.mo")),
                new ReportHeaderCell(2, 15, Loc.Get("adarep.cashover.t"), Loc.Get("adarep.cashover.t.mo"))
            );
            var td = Game.ctx.sim.player.history.today;
            var yd = Game.ctx.sim.player.history.yesterday;
            data.AddCells(new ReportCell(30, Loc.Get("adarep.cashover.rrev"), ReportCell.Alignment.Left),
                    new ReportCell(15, yd.SumRecurRevs()), new ReportCell(15, td.SumRecurRevs()));
            data.AddCells(new ReportCell(30, Loc.Get("adarep.cashover.ropx"), ReportCell.Alignment.Left),
                    new ReportCell(15, yd.SumRecurExps()), new ReportCell(15, td.SumRecurExps()));
            data.AddCells(new ReportCell(30, Loc.Get("adarep.cashover.orev"), ReportCell.Alignment.Left),
                    new ReportCell(15, yd.SumOtherRevs()), new ReportCell(15, td.SumOtherRevs()));
            data.AddCells(new ReportCell(30, Loc.Get("adarep.cashover.oexp"), ReportCell.Alignment.Left),
                    new ReportCell(15, yd.SumOtherExps()), new ReportCell(15, td.SumOtherExps()));
            return data;
        }

        /// <summary>
        /// Splits today's money history into source rows with three columns: recurring inflows,
        /// recurring outflows, and one-time amounts of either sign. Entries tied to an entity are
        /// classified by that entity's config. Entries with id 0 are classified by their reason
        /// code.
        /// </summary>
        internal static ReportDataModel GetBudgetDetails() {
            var data = new ReportDataModel(Services.Loc.Get("adarep.cashflow"),
                ReportDataModel.Options.InitialSortNone,
                new ReportHeaderCell(0, 30, Loc.Get("adarep.cashflow.source"), Loc.Get("adarep.cashflow.source.mo"), ReportCell.Alignment.Left),
                new ReportHeaderCell(1, 12, Loc.Get("adarep.cashflow.revs"), Loc.Get("adarep.cashflow.revs.mo")),
                new ReportHeaderCell(2, 12, Loc.Get("adarep.cashflow.exps"), Loc.Get("adarep.cashflow.exps.mo")),
                new ReportHeaderCell(3, 12, Loc.Get("adarep.cashflow.other"), Loc.Get("adarep.cashflow.other.mo"))
            );

            var em = Game.ctx.entityman;
            var rOffices = new BudgetDetail();
            var rRestaurants = new BudgetDetail();
            var rRetail = new BudgetDetail();
            var rApts = new BudgetDetail();
            var rServices = new BudgetDetail();
            var rArt = new BudgetDetail();
            var rInfrastructure = new BudgetDetail();
            var rUtilities = new BudgetDetail();
            var rLoans = new BudgetDetail();
            var rBuilding = new BudgetDetail();
            var rRenovations = new BudgetDetail();
            var rRooms = new BudgetDetail();
            var rCasinos = new BudgetDetail();
            var rEventsRevs = new BudgetDetail();
            var rEventsExps = new BudgetDetail();
            var rOther = new BudgetDetail();

            // REVENUE //

            var entries = Game.ctx.sim.player.history.today.entries;
            foreach (var entry in entries) {
                var amt = (Money)entry.amt;
                // Zero amounts are skipped so they never tip an AddRecurring call into either
                // column.
                if (amt == (Money)0) continue;
                if (entry.id != 0) {
                    var ent = em.Find(entry.id);
                    var def = ent != null? ent.config : null; //entity may have been destroyed
                    // An entity that has since been destroyed still has its money counted, as a
                    // one-time amount in the Other row, so the report's totals keep it.
                    if (def == null) { rOther.AddOneTime(amt); continue; } //revenue cause is missing
                    // Hotel rooms are tested first, so a room that also has office, residence or
                    // service parts is always booked as one-time room revenue.
                    if (def.hotelroom != null) {
                        rRooms.AddOneTime(amt);
                    } else if (def.office != null) {
                        rOffices.AddRecurring(amt);
                    } else if (def.residence != null) {
                        rApts.AddRecurring(amt);
                    } else if (def.service != null) {
                        switch (def.service.servicetype) {
                        case ScoringType.Restaurant: rRestaurants.AddRecurring(amt); break;
                        case ScoringType.Retail: rRetail.AddRecurring(amt); break;
                        case ScoringType.Service: rServices.AddRecurring(amt); break;
                        case ScoringType.Casino: rCasinos.AddRecurring(amt); break;
                        default: rOther.AddRecurring(amt); break;
                        }
                    } else if (def.selection.mode == SelectionMode.Deco) {
                        rArt.AddRecurring(amt);
                    } else {
                        rInfrastructure.AddRecurring(amt);
                    }
                    continue;
                }
                // Only entries with id 0 reach this switch. Loans, utilities and OtherOpx are
                // recurring and split by sign. The other reasons listed here are one-time, and
                // unlisted reasons become one-time Other.
                switch (entry.r) {
                case Reason.EventBookingExpense: rEventsExps.AddOneTime(amt); break;
                case Reason.EventRevenues: rEventsRevs.AddOneTime(amt); break;
                case Reason.HotelRevenues: rRooms.AddOneTime(amt); break;
                case Reason.BuildCost: rBuilding.AddOneTime(amt); break;
                case Reason.LoanPayments: rLoans.AddRecurring(amt); break;
                case Reason.Utilities: rUtilities.AddRecurring(amt); break;
                case Reason.OtherOpx: rOther.AddRecurring(amt); break;
                case Reason.Renovations: rRenovations.AddOneTime(amt); break;
                default: rOther.AddOneTime(amt); break;
                }
            }

            // WRITE //
            data.AddCells(Make("adarep.cashflow.rowoffices", rOffices));
            data.AddCells(Make("adarep.cashflow.rowrestaurants", rRestaurants));
            data.AddCells(Make("adarep.cashflow.rowretail", rRetail));
            data.AddCells(Make("adarep.cashflow.rowapartments", rApts));
            data.AddCells(Make("adarep.cashflow.rowservices", rServices));
            data.AddCells(Make("adarep.cashflow.rowart", rArt));
            data.AddCells(Make("adarep.cashflow.rowinfra", rInfrastructure));
            data.AddCells(Make("adarep.cashflow.rowutils", rUtilities));
            data.AddCells(Make("adarep.cashflow.rowloans", rLoans));
            data.AddCells(Make("adarep.cashflow.rowbuild", rBuilding));
            data.AddCells(Make("adarep.cashflow.rowrenov", rRenovations));
            // Hotel, casino and event amounts are still accumulated when the hotel setting is off;
            // only their rows are left out of the table.
            if (Game.settings.isEPHotelsEnabled()){
                data.AddCells(Make("adarep.cashflow.rowhotelrevs", rRooms));
                data.AddCells(Make("adarep.cashflow.rowcasinos", rCasinos));
                data.AddCells(Make("adarep.cashflow.roweventrevs", rEventsRevs));
                data.AddCells(Make("adarep.cashflow.roweventexps", rEventsExps));
            }
            // Other is written last whatever the hotel setting, so it always ends the table.
            data.AddCells(Make("adarep.cashflow.rowother", rOther));
            return data;
        }

        /// <summary>
        /// Turns one BudgetDetail into a row of name, recurring revenue, recurring cost and
        /// one-time amount. The cost column keeps the negative sign of the booked expenses.
        /// </summary>
        private static ReportCell[] Make(string lockey, BudgetDetail detail) {
            return new ReportCell[] {
                new ReportCell(30, Loc.Get(lockey), ReportCell.Alignment.Left),
                new ReportCell(12, detail.rents),
                new ReportCell(12, detail.costs),
                new ReportCell(12, detail.other),
            };
        }

        /// <summary>
        /// Routes each amount by kind. AddOneTime sums into other regardless of sign. AddRecurring
        /// splits by sign: for example +50 then -20 leaves rents 50, costs -20 and other 0.
        /// </summary>
        private class BudgetDetail {
            public Money rents;
            public Money costs;
            public Money other;
            public void AddOneTime(Money amt) {
                other += amt;
            }
            /// <summary>
            /// Zero counts as revenue here; callers skip zero amounts anyway.
            /// </summary>
            public void AddRecurring(Money amt) { //revenues/expenses
                if (amt >= (Money)0)
                    rents += amt;
                else
                    costs += amt;
            }
        }

        /// <summary>
        /// Writes one row per utility in REPORT_UTILS, then one row per closet type in
        /// REPORT_CLOSETS. Utility rows show capacity, demand, meter cost, how many units need the
        /// utility, and a status. Closet rows reuse the same columns to show how many closets
        /// provide the type.
        /// </summary>
        internal static ReportDataModel GetUtilities() {
            var data = new ReportDataModel(Loc.Get("adarep.utils"),
                ReportDataModel.Options.InitialSortNone,
                new ReportHeaderCell(0, 15, Loc.Get("adarep.utils.type"), Loc.Get("adarep.utils.type.mo"), ReportCell.Alignment.Left),
                new ReportHeaderCell(1, 10, Loc.Get("adarep.utils.cap"), Loc.Get("adarep.utils.cap.mo")),
                new ReportHeaderCell(2, 10, Loc.Get("adarep.utils.usage"), Loc.Get("adarep.utils.usage.mo")),
                new ReportHeaderCell(3, 13, Loc.Get("adarep.utils.cost"), Loc.Get("adarep.utils.cost.mo")),
                new ReportHeaderCell(4, 10, Loc.Get("adarep.utils.customers"), Loc.Get("adarep.utils.customers.mo")),
                new ReportHeaderCell(5, 10, Loc.Get("adarep.utils.status"), Loc.Get("adarep.utils.status.mo"))
            );

            var infra = Game.ctx.sim.infra;
            var ents = Game.ctx.entityman.GetCachedUnitEntitiesUnsafe().Values;
            foreach (var type in REPORT_UTILS) {
                var cap = infra.stats.GetAvailable(type);
                var need = infra.stats.GetNeeded(type);
                // Status is marked as needed only when demand strictly exceeds capacity. For
                // example, capacity 10.0 with need 12.5 is needed, while 12.5 with 12.5 is ok.
                var notmet = need > cap;
                // Counts units with a positive need for this utility, not the amount needed, so
                // one large and one small consumer both count as 1.
                var customers = ents.Select(ent => ent.components.unit.GetUtilityNeeded(type)).Where(needed => needed > 0).Count();
                // Only meter closets that provide this type contribute cost. Each closet's
                // operating expense is truncated to int before summing, so 3.7 plus 2.6 gives 5,
                // not 6.
                var cost = new Money(ents
                        .Where(ent => ent.config.closet != null && ent.config.closet.IsMeter() && ent.components.closet.ProvidesUtilityOfType(type))
                        .Select(ent => (int)ent.components.closet.GetUtilitiesOpx()).Sum());
                data.AddCells(
                    new ReportCell(15, Loc.UtilityName(type), ReportCell.Alignment.Left),
                    new ReportCell(10, cap, 1),    //trim to 1 decimal
                    new ReportCell(10, need, 1),   //trim to 1 decimal
                    new ReportCell(13, cost),
                    new ReportCell(10, customers),
                    new ReportCell(10, Loc.Get(notmet? "adarep.utils.status.needed" : "adarep.utils.status.ok"), ReportCell.Alignment.Right));
            }

            //closets
            foreach (var type in REPORT_CLOSETS) {
                // Non-meter closets are the complement of the meter filter above. The query is
                // deferred, so Count and the cost Sum each enumerate the units again.
                var amenders = ents.Where(ent => ent.config.closet != null && !ent.config.closet.IsMeter() && ent.components.closet.ProvidesUtilityOfType(type));
                var numamended = amenders.Count();
                var cost = new Money(amenders.Select(ent => (int)ent.components.closet.GetUtilitiesOpx()).Sum());
                // The capacity and usage columns both show the closet count, the customers column
                // is 0, and status is left blank because closets have no capacity to exceed.
                data.AddCells(
                    new ReportCell(15, Loc.Get(type == RangeType.UtilPower? "adarep.utils.closet.wiring" : "adarep.utils.closet.plumbing"), ReportCell.Alignment.Left),
                    new ReportCell(10, numamended),
                    new ReportCell(10, numamended),    //show number of enabled objects
                    new ReportCell(13, cost),
                    new ReportCell(10, 0),             //zero customers
                    new ReportCell(10, "", ReportCell.Alignment.Left)
                );
            }
            return data;
        }

        /// <summary>
        /// These three arrays are built once at type initialization from the enum's integer values.
        /// Business tasks are those from 20 to 39, residential from 40 to 59 and hotel from 60 to
        /// 69, all inclusive. A new SupportTaskType shows up in this report only if its value falls
        /// in one of these ranges.
        /// </summary>
        private static readonly SupportTaskType[] SERVICES_RES = ((SupportTaskType[])Enum.GetValues(typeof(SupportTaskType))).Where(type => (int)type >= 40 && (int)type <= 59).ToArray();
        private static readonly SupportTaskType[] SERVICES_BIZ = ((SupportTaskType[])Enum.GetValues(typeof(SupportTaskType))).Where(type => (int)type >= 20 && (int)type <= 39).ToArray();
        private static readonly SupportTaskType[] SERVICES_HOTEL = ((SupportTaskType[])Enum.GetValues(typeof(SupportTaskType))).Where(type => (int)type >= 60 && (int)type <= 69).ToArray();

        /// <summary>
        /// Emits one row per support task type: business types first, then residential, then hotel
        /// types when the hotel setting is enabled. Order within each group follows the enum's
        /// value order as returned by Enum.GetValues.
        /// </summary>
        internal static ReportDataModel GetServices() {
            var data = new ReportDataModel(Loc.Get("adarep.services"),
                ReportDataModel.Options.InitialSortNone,
                new ReportHeaderCell(0, 25, Loc.Get("adarep.services.name"), Loc.Get("adarep.services.name.mo"), ReportCell.Alignment.Left),
                new ReportHeaderCell(1, 8, Loc.Get("adarep.services.count"), Loc.Get("adarep.services.count.mo")),
                new ReportHeaderCell(2, 8, Loc.Get("adarep.services.calls"), Loc.Get("adarep.services.calls.mo")),
                new ReportHeaderCell(3, 8, Loc.Get("adarep.services.filled"), Loc.Get("adarep.services.filled.mo")),
                new ReportHeaderCell(4, 8, Loc.Get("adarep.services.missed"), Loc.Get("adarep.services.missed.mo")),
                new ReportHeaderCell(5, 8, Loc.Get("adarep.services.status"), Loc.Get("adarep.services.status.mo"))
            );

            foreach (var type in SERVICES_BIZ) {
                data.AddCells(Make(type));
            }
            foreach (var type in SERVICES_RES) {
                data.AddCells(Make(type));
            }
            if (Game.settings.isEPHotelsEnabled()){
                foreach (var type in SERVICES_HOTEL) {
                    // The event-performance task is the one hotel-range type that never gets a
                    // row.
                    if (type != SupportTaskType.TaskEventPerformance) {
                        data.AddCells(Make(type));
                    }
                }
            }
            return data;
        }

        /// <summary>
        /// Builds one service row. The columns are the number of provider entities, plus task
        /// counts added, completed and timed out summed over today and yesterday, plus a status
        /// comment.
        /// </summary>
        private static ReportCell[] Make(SupportTaskType type) {
            var mgr = Game.ctx.sim.support;
            // Fresh lists are passed in for the manager to fill. Only the first provider template
            // is used, to find a display name.
            var supporters = mgr.FindSupportTaskProviderEntities(type, new List<Entity>());
            var templates = mgr.FindSupportTaskProviderTemplates(type, new List<string>());
            var template = templates.Count > 0? Game.ctx.entityman.FindTemplate(templates[0]) : null;
            var curr = mgr.data.today;
            var last = mgr.data.yesterday;
            // Each count is today's plus yesterday's. For example, 3 added yesterday and 2 today
            // shows 5 calls.
            int added = curr.GetCount(SupportTaskHistory.TaskStatus.Added, type) + last.GetCount(SupportTaskHistory.TaskStatus.Added, type);
            int complete = curr.GetCount(SupportTaskHistory.TaskStatus.Completed, type) + last.GetCount(SupportTaskHistory.TaskStatus.Completed, type);
            int missing = curr.GetCount(SupportTaskHistory.TaskStatus.TimedOut, type) + last.GetCount(SupportTaskHistory.TaskStatus.TimedOut, type);
            bool avail = Game.ctx.sim.support.IsServiceUnitAvailable(type); //at least one unlocked per varietygoals
            // No comment when nothing timed out. If something timed out, the comment is add-more
            // when a provider unit is available, or needed when none is.
            var comment = missing == 0 ? string.Empty : avail == true ? Loc.Get("adarep.services.status.addmore") : Loc.Get("adarep.services.status.needed");
            // The row is still written when no template exists; it falls back to the enum's own
            // name.
            if (template == null) {
                Logger.Warning("Missing service for task type " + type);
            }
            // Takes the first non-null of the service category, the unit's category key and the
            // unit's name key, and passes it to Loc.Get below.
            var servicename = template != null ? (template.service.servicecat ?? template.unit.loccat ?? template.unit.locname) : null;
            return new ReportCell[] {
                new ReportCell(25, servicename != null ? Loc.Get(servicename) : type.ToString(), ReportCell.Alignment.Left),
                new ReportCell(8, supporters != null? supporters.Count : 0),
                new ReportCell(8, added),
                new ReportCell(8, complete),
                new ReportCell(8, missing),
                new ReportCell(8, comment, ReportCell.Alignment.Right)
            };
        }

        /// <summary>
        /// Tabulates today's non-tenant, entity-linked spending by template: how many entries each
        /// template had, their total and the average per entry. Tenants, hotel rooms and
        /// decorations are left out, so these rows hold what the budget report books as
        /// infrastructure.
        /// </summary>
        internal static ReportDataModel GetInfrastructure() {
            var data = new ReportDataModel(Loc.Get("adarep.infra"),
                ReportDataModel.Options.InitialSortNone,
                new ReportHeaderCell(0, 30, Loc.Get("adarep.infra.type"), Loc.Get("adarep.infra.type.mo"), ReportCell.Alignment.Left),
                new ReportHeaderCell(1, 13, Loc.Get("adarep.infra.count"), Loc.Get("adarep.infra.count.mo")),
                new ReportHeaderCell(2, 13, Loc.Get("adarep.infra.total"), Loc.Get("adarep.infra.total.mo")),
                new ReportHeaderCell(3, 12, Loc.Get("adarep.infra.each"), Loc.Get("adarep.infra.each.mo"))
            );

            var em = Game.ctx.entityman;
            // A zero-valued struct used as the starting value for a template not seen yet in this
            // call.
            var acc = default(InfraSpend);
            //tabulate amounts spent on one-off item infrastructure purchases today, per type
            var entries = Game.ctx.sim.player.history.today.entries;
            // Entries with id 0 and entities no longer found are ignored, so spending on
            // since-destroyed items does not appear here.
            foreach (var entry in entries) {
                var amt = (Money)entry.amt;
                if (amt == (Money)0) continue;
                if (entry.id != 0) {
                    var ent = em.Find(entry.id);
                    var cfg = ent != null? ent.config : null;
                    if (cfg == null) continue;
                    if (cfg.office != null || cfg.residence != null || cfg.service != null || cfg.hotelroom != null || cfg.selection.mode == SelectionMode.Deco) continue;
                    // InfraSpend is a value type, so Increment returns a new copy that must be
                    // written back into the dictionary for the change to persist.
                    InfraSpend one = DictionaryUtil.FindOrDefault(tmp_infra, ent.config, acc);
                    tmp_infra[ent.config] = one.Increment(amt);
                }
            }

            //write rows
            foreach (var one in tmp_infra) {
                // Row order follows the dictionary's enumeration. The average divides the total,
                // cast to int, by the count as a float, with a floor of 1: for example, three
                // entries totalling -300 give -100 each.
                data.AddCells(
                    new ReportCell(30, one.Key.unit.GetLocalizedCategoryOrName(), ReportCell.Alignment.Left),
                    new ReportCell(13, one.Value.count),   // count
                    new ReportCell(13, one.Value.spend),   // total spend
                    new ReportCell(12, new Money((int)one.Value.spend/Math.Max(1f, one.Value.count))) //average
                    );
            }

            // Clearing here keeps the static dictionary empty between calls, so the next report
            // does not add onto this one's totals.
            tmp_infra.Clear();
            return data;
        }

        /// <summary>
        /// Scratch storage reused across calls to avoid allocating a new dictionary each time.
        /// GetInfrastructure fills it and clears it again before returning.
        /// </summary>
        private static Dictionary<EntityTemplate, InfraSpend> tmp_infra = new Dictionary<EntityTemplate, InfraSpend>();

        /// <summary>
        /// Count and total spend for one template.
        /// </summary>
        private struct InfraSpend {
            public int count;
            public Money spend;
            public InfraSpend Increment(Money amt) {
                return new InfraSpend() {
                    count = this.count + 1,
                    spend = this.spend + amt
                };
            }
        }

        /// <summary>
        /// Groups people by where they live or work, plus hotel guests. Each group becomes a row
        /// with its size, happiness split and adult/child split. The Other row holds workers who
        /// fit none of the named groups.
        /// </summary>
        internal static ReportDataModel GetPopulation() {
            var data = new ReportDataModel(Loc.Get("adarep.peeps"),
                ReportDataModel.Options.InitialSortNone,
                new ReportHeaderCell(0, 15, Loc.Get("adarep.peeps.type"), Loc.Get("adarep.peeps.type.mo"), ReportCell.Alignment.Left),
                new ReportHeaderCell(1, 7, Loc.Get("adarep.peeps.count"), Loc.Get("adarep.peeps.count.mo")),
                new ReportHeaderCell(2, 13, Loc.Get("adarep.peeps.happy"), Loc.Get("adarep.peeps.happy.mo")),
                new ReportHeaderCell(3, 5, Loc.Get("adarep.peeps.ok"), Loc.Get("adarep.peeps.ok.mo")),
                new ReportHeaderCell(4, 5, Loc.Get("adarep.peeps.sad"), Loc.Get("adarep.peeps.sad.mo")),
                new ReportHeaderCell(5, 12, Loc.Get("adarep.peeps.adults"), Loc.Get("adarep.peeps.adults.mo")),
                new ReportHeaderCell(6, 10, Loc.Get("adarep.peeps.kids"), Loc.Get("adarep.peeps.kids.mo"))
            );

            // create categorized id sets
            var apts = Game.ctx.entityman.GetCachedUnitEntitiesUnsafe().Values.Where(ent => ent.data.residence != null && ent.data.residence.residents != null)
                            .SelectMany(ent => ent.data.residence.residents.peeps).Select(data => data.id).ToList();
            // Workplaces are selected by their config, and the worker lists come from their data.
            // Office and service groups below are subsets of this list.
            var allworkplaces = Game.ctx.entityman.GetCachedUnitEntitiesUnsafe().Values.Where(ent => ent.config.workplace != null).ToList();
            var allworkers = allworkplaces.SelectMany(ent => ent.data.workplace.workers).Select(data => data.id).ToList(); //all workers
            var offices = allworkplaces.Where(ent => ent.config.office != null).SelectMany(ent => ent.data.workplace.workers).Select(data => data.id).ToList();
            var restaurants = allworkplaces.Where(ent => ent.config.service != null && ent.config.service.servicetype == ScoringType.Restaurant).SelectMany(ent => ent.data.workplace.workers).Select(data => data.id).ToList();
            var retail = allworkplaces.Where(ent => ent.config.service != null && ent.config.service.servicetype == ScoringType.Retail).SelectMany(ent => ent.data.workplace.workers).Select(data => data.id).ToList();
            var services = allworkplaces.Where(ent => ent.config.service != null && ent.config.service.servicetype == ScoringType.Service).SelectMany(ent => ent.data.workplace.workers).Select(data => data.id).ToList();
            // Guests come from the peep cache rather than from units, keyed by entity id like the
            // other lists.
            var guests = Game.ctx.entityman.GetCachedPeepEntitiesUnsafe().Where(e => e.config.peep.isHotelGuest).Select(e => e.id).ToList();
            //find the remaining workers by taking the difference of the categorized sets from all workers
            var hs = new HashSet<int>(allworkers);
            // A worker who also lives in an apartment or is a hotel guest is removed here, so
            // Other only holds workers of workplaces that are not offices, restaurants, retail or
            // services. For example, 10 workers with 6 in offices, 2 in retail and 1 who is also a
            // resident leaves 1.
            hs.ExceptWith(apts);
            hs.ExceptWith(offices);
            hs.ExceptWith(restaurants);
            hs.ExceptWith(retail);
            hs.ExceptWith(services);
            hs.ExceptWith(guests);
            // The resident and worker lists are not de-duplicated the same way, so one person can
            // appear in both the apartment row and a workplace row.
            var others = hs.ToList();

            // write cells
            data.AddCells(Make(apts, "adarep.peeps.rowapartments"));
            data.AddCells(Make(offices, "adarep.peeps.rowoffices"));
            data.AddCells(Make(restaurants, "adarep.peeps.rowrestaurants"));
            data.AddCells(Make(retail, "adarep.peeps.rowretail"));
            data.AddCells(Make(services, "adarep.peeps.rowservices"));
            data.AddCells(Make(guests, "adarep.peeps.rowhotelguests"));
            data.AddCells(Make(others, "adarep.peeps.rowother"));
            return data;
        }

        /// <summary>
        /// Turns a list of peep ids into a population row. Ids whose entity is no longer found
        /// still count in the count column but not in the happiness or age columns, so those
        /// columns can sum to less than the count.
        /// </summary>
        private static ReportCell[] Make(List<int> ids, string lockey) {
            var em = Game.ctx.entityman;
            int happy = 0, ok = 0, sad = 0, adult = 0, child = 0;
            var peeps = ids.Select(em.Find).Where(e => e != null);
            foreach (var peep in peeps) {
                var h = peep.data.peep.happiness.current;
                // Happiness at or above HappinessGood counts as happy, strictly below HappinessBad
                // counts as sad, and everything between counts as ok. Every found peep lands in
                // exactly one of the three.
                if (h >= PeepConstants.HappinessGood) {
                    happy++;
                } else if (h < PeepConstants.HappinessBad) {
                    sad++;
                } else {
                    ok++;
                }
                // Adult and child are decided by the peep config's child flag, so adult + child
                // equals the number of peeps found.
                if (peep.config.peep.child) {
                    child++;
                } else {
                    adult++;
                }
            }
            return new ReportCell[] {
                new ReportCell(15, Loc.Get(lockey), ReportCell.Alignment.Left),
                new ReportCell(7, ids.Count),
                new ReportCell(13, happy),
                new ReportCell(5, ok),
                new ReportCell(5, sad),
                new ReportCell(12, adult),
                new ReportCell(10, child)
            };
        }

        /// <summary>
        /// Splits collated spawn history by the target entity's type into offices, restaurants,
        /// retail, services and art. Other is whatever remains of the grand total. Each row shows
        /// successful plus failed spawns as potential visitors and successful spawns as actual.
        /// </summary>
        internal static ReportDataModel GetVisitors() {
            var data = new ReportDataModel(Loc.Get("adarep.visitors"),
                ReportDataModel.Options.InitialSortNone,
                new ReportHeaderCell(0, 30, Loc.Get("adarep.visitors.type"), Loc.Get("adarep.visitors.type.mo"), ReportCell.Alignment.Left),
                new ReportHeaderCell(1, 15, Loc.Get("adarep.visitors.potential"), Loc.Get("adarep.visitors.potential.mo")),
                new ReportHeaderCell(2, 15, Loc.Get("adarep.visitors.actual"), Loc.Get("adarep.visitors.actual.mo"))
            );

            var spawns = Game.ctx.sim.spawners.CollateSpawnHistory();

            // The deferred filter is reused for three service subsets, and each use re-enumerates
            // the spawn data.
            var vservices = spawns.Where((entry) => (entry.Key.config.service != null));
            var sumofall = AddAll(spawns);

            var offices = AddAll(spawns.Where((entry) => (entry.Key.config.office != null)));
            var artplaces = AddAll(spawns.Where((entry) => (entry.Key.config.selection.mode == SelectionMode.Deco)));
            var restaurants = AddAll(vservices.Where((entry) => (entry.Key.config.service.servicetype == ScoringType.Restaurant)));
            var retail = AddAll(vservices.Where((entry) => (entry.Key.config.service.servicetype == ScoringType.Retail)));
            var services = AddAll(vservices.Where((entry) => (entry.Key.config.service.servicetype == ScoringType.Service)));
            // Other is derived by subtraction. For example, a total of 100 spawned, minus 30
            // offices, 10 art, 20 restaurants, 15 retail and 5 services, leaves 20 spawned in
            // Other. Failed spawns are handled the same way.
            var others = new SpawningHistoryStats {
                spawned = sumofall.spawned - (offices.spawned + artplaces.spawned + restaurants.spawned + retail.spawned + services.spawned),
                failed = sumofall.failed - (offices.failed + artplaces.failed + restaurants.failed + retail.failed + services.failed)
            };

            data.AddCells(Make(offices, "adarep.visitors.rowoffices"));
            data.AddCells(Make(restaurants, "adarep.visitors.rowrestaurants"));
            data.AddCells(Make(retail, "adarep.visitors.rowretail"));
            data.AddCells(Make(services, "adarep.visitors.rowservices"));
            data.AddCells(Make(artplaces, "adarep.visitors.rowart"));
            data.AddCells(Make(others, "adarep.visitors.rowother"));

            return data;
        }

        /// <summary>
        /// Potential counts both successful and failed spawns. For example, 8 spawned and 2 failed
        /// show 10 potential and 8 actual.
        /// </summary>
        private static ReportCell[] Make(SpawningHistoryStats stats, string lockey) {
            return new ReportCell[] {
                new ReportCell(30, Loc.Get(lockey), ReportCell.Alignment.Left),
                new ReportCell(15, stats.spawned + stats.failed),
                new ReportCell(15, stats.spawned),
            };
        }

        /// <summary>
        /// Sums the stats of every entry with SpawningHistoryStats.Add. Aggregate without a seed
        /// throws on an empty sequence, which is why the empty case returns a zero-valued struct
        /// first.
        /// </summary>
        private static SpawningHistoryStats AddAll(IEnumerable<KeyValuePair<Entity, SpawningHistoryStats>> data) {
            var e = data.GetEnumerator();
            if (!e.MoveNext()) {
                return default(SpawningHistoryStats);
            }
            return data.Select(pair => pair.Value).Aggregate(SpawningHistoryStats.Add);
        }

        /// <summary>
        /// Lists collated peep thoughts with their counts. Thoughts whose category is 0 are
        /// dropped. Negative categories get a sad marker, and positive ones get blank padding of
        /// the same width so the text column lines up.
        /// </summary>
        internal static ReportDataModel GetPeepFeedback() {

            // A fresh generator is seeded from the scenario seed on every call, so repeated builds
            // of this report start from the same random sequence when picking thought text.
            var rndr = new Xorshift(); rndr.Init(Game.ctx.scenario.rngseed * 123);
            var data = new ReportDataModel(Services.Loc.Get("adarep.feedback"),
                ReportDataModel.Options.InitialSortNone,
                new ReportHeaderCell(0, 6, Loc.Get("adarep.feedback.count"), Loc.Get("adarep.feedback.count.mo")),
                new ReportHeaderCell(1, 6, Loc.Get("adarep.feedback.type"), Loc.Get("adarep.feedback.type.mo"), ReportCell.Alignment.Left),
                new ReportHeaderCell(2, 55, Loc.Get("adarep.feedback.thought"), Loc.Get("adarep.feedback.thought.mo"), ReportCell.Alignment.Left));

            var peepman = Game.ctx.sim.peeps;
            foreach (var entry in peepman.CollatePeepThoughts()) {
                int cat = peepman.GetThoughtCategory(entry.thought);
                if (cat == 0) continue; //skip currently unsupported thoughts
                var thoughttxt = Loc.PeepThought(entry.thought, rndr);
                var thoughtpn = cat < 0 ? "  :(" : "    "; // unhappy or happy
                data.AddCells(new ReportCell(6, entry.count), new ReportCell(6, thoughtpn, ReportCell.Alignment.Left), new ReportCell(55, thoughttxt, ReportCell.Alignment.Left));
            }
            return data;
        }

        /// <summary>
        /// Lists every decoration unit with its floor, current prestige, operating expense and
        /// visitor count. The table starts sorted ascending.
        /// </summary>
        public static ReportDataModel GetArt() {
            var data = new ReportDataModel(Services.Loc.Get("adarep.art"),
                ReportDataModel.Options.InitialSortAscending,
                new ReportHeaderCell(0, 30, Loc.Get("adarep.art.name"), Loc.Get("adarep.art.name.mo"), ReportCell.Alignment.Left),
                new ReportHeaderCell(1, 7, Loc.Get("adarep.art.floor"), Loc.Get("adarep.art.floor.mo")),
                new ReportHeaderCell(2, 10, Loc.Get("adarep.art.prestige"), Loc.Get("adarep.art.prestige.mo")),
                new ReportHeaderCell(3, 10, Loc.Get("adarep.art.cost"), Loc.Get("adarep.art.cost.mo")),
                new ReportHeaderCell(4, 10, Loc.Get("adarep.art.visitors"), Loc.Get("adarep.art.visitors.mo"))
            );
            // The null check on selection guards the Deco test. Units without a selection config
            // are never listed here.
            var decorations = Game.ctx.entityman.GetCachedUnitEntitiesUnsafe().Values.Where(e => e.config.selection != null && e.config.selection.mode == SelectionMode.Deco);
            var visitmap = Game.ctx.sim.spawners.CollateSpawnByTarget();
            foreach (var ent in decorations) {
                // Decorations without a prestige component show 0, formatted to one decimal like
                // the rest.
                var prestige = ent.components.prestige != null? ent.components.prestige.FindCurrentPrestige() : 0;
                // Visitor counts are keyed by entity id. Decorations nobody has targeted show 0.
                var visitors = DictionaryUtil.FindOrDefault(visitmap, ent.id, 0);
                data.AddCells(
                    new ReportCell(30, ent.config.unit.GetLocalizedNameOrCategory(), ReportCell.Alignment.Left),
                    new ReportCell(7, ent.data.placement.gridpos.y),            // floor
                    new ReportCell(10, prestige.ToString("0.0"), ReportCell.Alignment.Right), // prestige
                    new ReportCell(10, ent.components.unit.GetOperatingExpenses()),         // operating cost; actual daily payment may differ
                    new ReportCell(10, visitors)                  // visitor count
                );
            }
            return data;
        }

        /// <summary>
        /// Shows how current prestige breaks down into five sources: population, units, grants,
        /// penalties and hotels. Each source is a one-decimal amount next to its localized
        /// description, with a one-character spacer column between them.
        /// </summary>
        public static ReportDataModel GetPrestige() {
            var data = new ReportDataModel(Loc.Get("adarep.prestige"),
                ReportDataModel.Options.InitialSortNone,
                new ReportHeaderCell(0, 10, Loc.Get("adarep.prestige.amount"), Loc.Get("adarep.prestige.amount.mo")),
                new ReportHeaderCell(1, 1, " ", Loc.Get("adarep.prestige.source.mo")),
                new ReportHeaderCell(2, 55, Loc.Get("adarep.prestige.source"), Loc.Get("adarep.prestige.source.mo"), ReportCell.Alignment.Left)
            );
            var pmd = Game.ctx.sim.prestige.data;
            // The current bucket's i2 is passed as the nextpop argument to the population line's
            // localized text.
            var bucket = Game.ctx.sim.prestige.GetCurrentPrestigeBucket();
            var components = new List<global::Game.Util.Tuple<float, string>>() {
                global::Game.Util.Tuple<float, string>.Make(pmd.frompopulation, Loc.Get("adarep.prestige.frompop", "nextpop", bucket.i2)),
                global::Game.Util.Tuple<float, string>.Make(pmd.fromunits, Loc.Get("adarep.prestige.fromunits")),
                global::Game.Util.Tuple<float, string>.Make(pmd.fromgrants, Loc.Get("adarep.prestige.fromgrants")),
                global::Game.Util.Tuple<float, string>.Make(pmd.frompenalties, Loc.Get("adarep.prestige.frompenalties")),
                global::Game.Util.Tuple<float, string>.Make(pmd.fromhotels, Loc.Get("adarep.prestige.fromhotels")),
            };

            foreach (var comp in components) {
                // Scores are preformatted strings with one decimal, so 12.34 shows as 12.3 and 5
                // shows as 5.0.
                var score = comp.i1.ToString("0.0");
                data.AddCells(new ReportCell(10, score, ReportCell.Alignment.Right), 
                    new ReportCell(1, string.Empty, ReportCell.Alignment.Left), 
                    new ReportCell(65, comp.i2, ReportCell.Alignment.Left));
            }
            return data;
        }

        /// <summary>
        /// One row per hotel room category from freshly generated stats: room count, the rate
        /// ComputeRoomRate gives for that category, and the occupied rate as a percentage.
        /// </summary>
        internal static ReportDataModel GetHotelRooms() {
            var data = new ReportDataModel(Loc.Get("adarep.hotelrooms"),
                ReportDataModel.Options.InitialSortNone,
                new ReportHeaderCell(0, 25, Loc.Get("adarep.hotelrooms.type"), Loc.Get("adarep.hotelrooms.type.mo"), ReportCell.Alignment.Left),
                new ReportHeaderCell(1, 10, Loc.Get("adarep.hotelrooms.count"), Loc.Get("adarep.hotelrooms.count.mo")),
                new ReportHeaderCell(2, 10, Loc.Get("adarep.hotelrooms.rate"), Loc.Get("adarep.hotelrooms.rate.mo")),
                new ReportHeaderCell(3, 10, Loc.Get("adarep.hotelrooms.occ"), Loc.Get("adarep.hotelrooms.occ.mo"))
            );

            var hotel = Game.ctx.sim.hotel;
            var stats = hotel.GenerateAllStats();
            foreach (var cat in stats.allcategories.Values) {
                var perday = hotel.ComputeRoomRate(cat.def);
                data.AddCells(new ReportCell(25, cat.def.GetRoomName(), ReportCell.Alignment.Left),
                    new ReportCell(10, cat.total),
                    new ReportCell(10, perday),
                    new ReportCell(10, Loc.Percentage(cat.occupiedrate), ReportCell.Alignment.Right));
            }
            return data;
        }

        /// <summary>
        /// One row per room category, with yesterday's revenue for that category and the revenue
        /// per room.
        /// </summary>
        internal static ReportDataModel GetHotelRevs() {
            var data = new ReportDataModel(Loc.Get("adarep.hotelrevs"),
                ReportDataModel.Options.InitialSortNone,
                new ReportHeaderCell(0, 25, Loc.Get("adarep.hotelrevs.type"), Loc.Get("adarep.hotelrevs.type.mo"), ReportCell.Alignment.Left),
                new ReportHeaderCell(1, 10, Loc.Get("adarep.hotelrevs.count"), Loc.Get("adarep.hotelrevs.count.mo")),
                new ReportHeaderCell(2, 10, Loc.Get("adarep.hotelrevs.rate"), Loc.Get("adarep.hotelrevs.rate.mo")),
                new ReportHeaderCell(3, 10, Loc.Get("adarep.hotelrevs.total"), Loc.Get("adarep.hotelrevs.total.mo")),
                new ReportHeaderCell(4, 12, Loc.Get("adarep.hotelrevs.each"), Loc.Get("adarep.hotelrevs.each.mo"))
            );

            var hotel = Game.ctx.sim.hotel;
            var stats = hotel.GenerateAllStats();
            foreach (var cat in stats.allcategories.Values) {
                var perday = hotel.ComputeRoomRate(cat.def);
                var rate = hotel.data.dailyrevs.GetYesterdaysRevs(cat.def);
                // Per-room revenue is yesterday's revenue divided by the room count, with 0 when
                // there are no rooms. For example, 900 over 3 rooms gives 300.
                var each = cat.total == 0? new Money(0) : new Money((float)rate / cat.total);
                data.AddCells(new ReportCell(25, cat.def.GetRoomName(), ReportCell.Alignment.Left),
                    new ReportCell(10, cat.total),
                    new ReportCell(10, perday),
                    new ReportCell(10, rate),
                    new ReportCell(12, each));
            }
            return data;
        }

        /// <summary>
        /// Counts guest ratings from today and yesterday per room category. Negative ratings are
        /// whatever is not positive, so positive + negative always equals the total shown.
        /// </summary>
        internal static ReportDataModel GetHotelRoomRatings() {
            var data = new ReportDataModel(Loc.Get("adarep.hotelroomratings"),
                ReportDataModel.Options.InitialSortNone,
                new ReportHeaderCell(0, 25, Loc.Get("adarep.hotelroomratings.type"), Loc.Get("adarep.hotelroomratings.type.mo"), ReportCell.Alignment.Left),
                new ReportHeaderCell(1, 10, Loc.Get("adarep.hotelroomratings.count"), Loc.Get("adarep.hotelroomratings.count.mo")),
                new ReportHeaderCell(2, 12, Loc.Get("adarep.hotelroomratings.total"), Loc.Get("adarep.hotelroomratings.total.mo")),
                new ReportHeaderCell(3, 7, Loc.Get("adarep.hotelroomratings.pos"), Loc.Get("adarep.hotelroomratings.pos.mo")),
                new ReportHeaderCell(4, 7, Loc.Get("adarep.hotelroomratings.neg"), Loc.Get("adarep.hotelroomratings.neg.mo"))
            );

            var hotel = Game.ctx.sim.hotel;
            var stats = hotel.GenerateAllStats();
            foreach (var cat in stats.allcategories.Values) {
                var positive = 0;
                var total = 0;
                // Both calls add into the same two counters, so a category's numbers cover two
                // days.
                AddRatings(Game.ctx.sim.hotel.data.allratings.rtstoday, cat.def, ref positive, ref total);
                AddRatings(Game.ctx.sim.hotel.data.allratings.rtsyesterday, cat.def, ref positive, ref total);
                data.AddCells(new ReportCell(25, cat.def.GetRoomName(), ReportCell.Alignment.Left),
                    new ReportCell(10, cat.total),
                    new ReportCell(12, total),
                    new ReportCell(7, positive),
                    new ReportCell(7, total - positive));
            }
            return data;
        }

        /// <summary>
        /// Scans every rating in the list and counts those whose room belongs to the given
        /// category. A rating is positive when WasPeepSatisfiedWithStay accepts its score.
        /// </summary>
        private static void AddRatings(List<HotelManager.RoomThoughts> thoughts, HotelRoomDef def, ref int positive, ref int total) {
            for (int i = 0, cnt = thoughts.Count; i < cnt; ++i) {
                var rtts = thoughts[i];
                if (RoomMatchesDef(rtts.roomid, def)) {
                    var isPositive = HotelManager.AllRatings.WasPeepSatisfiedWithStay(rtts.score);
                    ++total;
                    positive += isPositive ? 1 : 0;
                }
            }
        }

        /// <summary>
        /// Matches by comparing the room entity's template with the category's template. Ratings
        /// for rooms that no longer exist never match, so they drop out of every category.
        /// </summary>
        private static bool RoomMatchesDef(int roomid, HotelRoomDef def) {
            var hotelroom = Game.ctx.entityman.Find(roomid);
            return hotelroom != null && hotelroom.config.template == def.roomtemplate;
        }

        /// <summary>
        /// Counts identical hotel-guest thoughts across today's and yesterday's ratings and lists
        /// them most frequent first, with a blank spacer column before the text.
        /// </summary>
        internal static ReportDataModel GetHotelGuestFeedback() {
            // Seeded the same way as GetPeepFeedback, so text picked for a thought starts from the
            // same random sequence on every build.
            var rndr = new Xorshift(); rndr.Init(Game.ctx.scenario.rngseed * 123);
            var data = new ReportDataModel(Services.Loc.Get("adarep.hotelthoughts"),
                ReportDataModel.Options.InitialSortNone,
                new ReportHeaderCell(0, 6, Loc.Get("adarep.hotelthoughts.count"), Loc.Get("adarep.hotelthoughts.count.mo")),
                new ReportHeaderCell(1, 2, string.Empty, string.Empty, ReportCell.Alignment.Right), //just for space
                new ReportHeaderCell(2, 55, Loc.Get("adarep.hotelthoughts.thought"), Loc.Get("adarep.hotelthoughts.thought.mo"), ReportCell.Alignment.Left));

            var rtts = Game.ctx.sim.hotel.data.allratings.rtstoday.Concat(Game.ctx.sim.hotel.data.allratings.rtsyesterday);
            var thoughts = rtts.SelectMany(rt => rt.ths);
            // Grouping on the thought value itself merges equal thoughts from any room or day into
            // one count.
            var collated = thoughts.GroupBy(th => th).ToDictionary(th => th.Key, th => th.Count());

            // Ties keep the dictionary's order, because OrderByDescending is a stable sort.
            var orderedbycount = collated.OrderByDescending(entry => entry.Value);

            foreach (var entry in orderedbycount) {
                // The text can be null for a thought with no hotel wording; the row is still added
                // with that value.
                var thoughttxt = Loc.PeepThoughtHotelOrNull(entry.Key, rndr);
                var count = entry.Value;
                data.AddCells(new ReportCell(6, count), new ReportCell(2, string.Empty, ReportCell.Alignment.Left), new ReportCell(55, thoughttxt, ReportCell.Alignment.Left));
            }
            return data;
        }

        /// <summary>
        /// Lists every event space with its floor, name, status and current performer, initially
        /// sorted descending. Ids that no longer resolve to an entity are skipped.
        /// </summary>
        internal static ReportDataModel GetEventRooms() {
            var data = new ReportDataModel(Loc.Get("adarep.eventrooms"),
                ReportDataModel.Options.InitialSortDescending,
                new ReportHeaderCell(0, 5, Loc.Get("adarep.eventrooms.floor"), Loc.Get("adarep.eventrooms.floor.mo")),
                new ReportHeaderCell(1, 2, string.Empty, string.Empty, ReportCell.Alignment.Right), //just for space
                new ReportHeaderCell(2, 30, Loc.Get("adarep.eventrooms.name"), Loc.Get("adarep.eventrooms.name.mo"), ReportCell.Alignment.Left),
                new ReportHeaderCell(3, 15, Loc.Get("adarep.eventrooms.status"), Loc.Get("adarep.eventrooms.status.mo"), ReportCell.Alignment.Left),
                new ReportHeaderCell(4, 15, Loc.Get("adarep.eventrooms.usedby"), Loc.Get("adarep.eventrooms.usedby.mo"), ReportCell.Alignment.Left));

            var ents = Game.ctx.sim.eventspaces.GetAllEventSpacesUnsafe();
            foreach (var entid in ents) {
                var ent = Game.ctx.entityman.Find(entid);
                if (ent != null) {
                    var state = ent.components.eventspace.GetCurrentState();
                    var rcrd = Game.ctx.sim.eventspaces.FindRecordForEventSpace(ent); //may be null
                    // The performer name is left blank when there is no record, no performer id,
                    // or the performer entity is gone.
                    var performer = rcrd != null && rcrd.peepid != 0 ? Game.ctx.entityman.Find(rcrd.peepid) : null;
                    var performername = performer != null ? performer.data.peep.name : string.Empty;
                    // Status is chosen in priority order: active, then booked, then ready, then
                    // not ready. For example, a ready space with a booked record shows booked.
                    var statusname = state == EventSpaceComponent.State.Active ? "adarep.eventrooms.status.active" :
                        rcrd != null && rcrd.isBooked ? "adarep.eventrooms.status.booked" :
                        state == EventSpaceComponent.State.Ready ? "adarep.eventrooms.status.ready" :
                        "adarep.eventrooms.status.notready";
                    data.AddCells(
                        new ReportCell(5, ent.data.placement.gridpos.y), // floor
                        new ReportCell(2, string.Empty, ReportCell.Alignment.Left), //just for space
                        new ReportCell(30, ent.components.unit.GetInstanceOrCategoryName(), ReportCell.Alignment.Left),
                        new ReportCell(15, Loc.Get(statusname), ReportCell.Alignment.Left), // status
                        new ReportCell(15, performername, ReportCell.Alignment.Left)         // performer
                    );
                }
            }
            return data;
        }

        /// <summary>
        /// Lists every event space with its booked performer, the effective ticket range and the
        /// per-peep ticket revenue, plus the space's name and floor. The table starts sorted
        /// ascending.
        /// </summary>
        internal static ReportDataModel GetEventDetails() {
            var data = new ReportDataModel(Loc.Get("adarep.eventdetails"),
                ReportDataModel.Options.InitialSortAscending,
                new ReportHeaderCell(0, 15, Loc.Get("adarep.eventdetails.performer"), Loc.Get("adarep.eventdetails.performer.mo"), ReportCell.Alignment.Left),
                new ReportHeaderCell(1, 10, Loc.Get("adarep.eventdetails.tickets"), Loc.Get("adarep.eventdetails.tickets.mo"), ReportCell.Alignment.Right),
                new ReportHeaderCell(2, 10, Loc.Get("adarep.eventdetails.ticketcost"), Loc.Get("adarep.eventdetails.ticketcost.mo"), ReportCell.Alignment.Right),
                new ReportHeaderCell(3, 4, string.Empty, string.Empty, ReportCell.Alignment.Right), //just for space
                new ReportHeaderCell(4, 25, Loc.Get("adarep.eventdetails.spacename"), Loc.Get("adarep.eventdetails.spacename.mo"), ReportCell.Alignment.Left),
                new ReportHeaderCell(5, 5, Loc.Get("adarep.eventdetails.spacefloor"), Loc.Get("adarep.eventdetails.spacefloor.mo"), ReportCell.Alignment.Right));

            var ents = Game.ctx.sim.eventspaces.GetAllEventSpacesUnsafe();
            foreach (var entid in ents) {
                var ent = Game.ctx.entityman.Find(entid);
                if (ent != null) {
                    // These defaults stay in the row when no performer is found: the localized
                    // empty label and blank ticket and cost cells.
                    var perfname = Loc.Get("adarep.eventdetails.performer.empty");
                    var perftix = string.Empty;
                    var perfcost = string.Empty;
                    var rcrd = Game.ctx.sim.eventspaces.FindRecordForEventSpace(ent);
                    var perf = rcrd != null && rcrd.peepid != 0? Game.ctx.entityman.Find(rcrd.peepid) : null;
                    if (perf != null) {
                        // The effective range's from and to values are passed as min and max to
                        // the localized ticket text, and the revenue is formatted with MoneyAda.
                        var ticks = rcrd.GetPeepRangeEffective();
                        perfname = perf.data.peep.name;
                        perftix = Loc.Get("adarep.eventdetails.tickets.value", "min", ticks.from, "max", ticks.to);
                        perfcost = Loc.MoneyAda(rcrd.GetPeepTicketRev());
                    }
                    data.AddCells(
                        new ReportCell(15, perfname, ReportCell.Alignment.Left), // performer
                        new ReportCell(10, perftix, ReportCell.Alignment.Right), // tickets
                        new ReportCell(10, perfcost, ReportCell.Alignment.Right), // income
                        new ReportCell(4, string.Empty, ReportCell.Alignment.Left), //just for space
                        new ReportCell(25, ent.components.unit.GetInstanceOrCategoryName(), ReportCell.Alignment.Left),
                        new ReportCell(5, ent.data.placement.gridpos.y) // floor
                    );
                }
            }
            return data;
        }

        #endregion

    }

}
