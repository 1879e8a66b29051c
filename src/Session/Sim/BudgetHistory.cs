using System.Linq;
using MideTra.Util;
using System.Collections.Generic;
using Game.Util;

namespace Game.Session.Sim
{

// ledger for a single day, or an hour, etc.
public struct LedgerEntry
{
	public Reason r;
	public int amt;
	public int id;
	public Reason reason { get { return this.r; } }
	public int amount { get { return this.amt; } }
	public int targetid { get { return this.id; } }
};

public class DailyLedger
{
	public Money start = 0;
	public Money current = 0;
	public List<LedgerEntry> entries = new List<LedgerEntry>(1024);

	public static bool IsRevenue (Reason r) { return r == Reason.RentIncome || r == Reason.HotelRevenues || r == Reason.EventRevenues || r == Reason.OtherOneTimeRevenue; }

    public static bool IsRecurringReason (Reason r) { return r == Reason.RentIncome || r == Reason.OtherOpx || r == Reason.Utilities || r == Reason.LoanPayments; }

    public void RecordChange(int amount, Reason reason, int eid)
	{
		this.entries.Add(new LedgerEntry { amt = amount, r = reason, id = eid });
		this.current += amount;
	}

	public void Reset(Money start)
	{
		this.start = this.current = start;
		this.entries.Clear();
	}

	private Money Sum(IEnumerable<LedgerEntry> entries)
	{
		Money sum = 0;
		foreach (var r in entries) sum += r.amt;
		return sum;
	}

	public Money SumEntries()
	{
		return this.Sum(this.entries);
	}

	public Money SumRecurring()
	{
		return this.Sum(this.entries.Where(item => IsRecurringReason(item.r)));
	}

	public Money SumOneTime ()
	{
		return this.Sum(this.entries.Where(item => !IsRecurringReason(item.r)));
	}

	public Money SumByReason(Reason reason)
	{
		return this.Sum(this.entries.Where(item => item.r == reason));
	}

	public Money SumNegative()
	{
		return this.Sum(this.entries.Where(item => item.amt < 0));
	}

    public Money SumPositive()
	{
		return this.Sum(this.entries.Where(item => item.amt > 0));
	}

    // revenues
    public Money SumRevs()
	{
		return this.Sum(this.entries.Where(item => IsRevenue(item.r)));
	}
    // expenses
	public Money SumExps()
	{
		return this.Sum(this.entries.Where(item => !IsRevenue(item.r)));
	}

    public Money SumRecurRevs()
	{
		return this.Sum(this.entries.Where(item => IsRecurringReason(item.r) && IsRevenue(item.r)));
	}

	public Money SumRecurExps()
	{
		return this.Sum(this.entries.Where(item => IsRecurringReason(item.r) && !IsRevenue(item.r)));
	}

	public Money SumOtherRevs()
	{
		return this.Sum(this.entries.Where(item => !IsRecurringReason(item.r) && IsRevenue(item.r)));
	}

	public Money SumOtherExps()
	{
		return this.Sum(this.entries.Where(item => !IsRecurringReason(item.r) && !IsRevenue(item.r)));
	}

    // get max between sum of revenue vs sum of expenses
    // output always the numeric one, don't print negative sign
    public Money GetLargerSumAbsolute()
	{
		Money max_sum = this.SumPositive();
		Money min_sum = this.SumNegative();
		return (-min_sum) > max_sum ? (-min_sum) : max_sum;
	}

} // end class


// A history of how the sim has made and lost money over recent days
//
// Format historical data so that it's easy to display a graph or
// grab other summary data.
public class BudgetHistory
{
    public readonly int HistorySize = 10;

    public List<DailyLedger> dailies = new List<DailyLedger>();

    public BudgetHistory ()
    {
        ListUtil.Add(this.dailies, () => new DailyLedger(), this.HistorySize);
    }

    public DailyLedger today { get { return dailies[0]; } }
    public DailyLedger yesterday { get { return dailies[1]; } }

    public void ResetAllHistory(Money amount)
    {
        for (int ii = 0; ii < this.dailies.Count; ii++) {
            this.dailies[ii].Reset(amount);
        }
    }
    // when a new day starts, carry over money accounting
    // and reuse the oldest ledger as the new one
    public void SwitchToNextDay()
    {
        DailyLedger newd = dailies.RemoveLast();
        newd.Reset(today.current);
        dailies.Insert(0, newd);
    }

    // Report change in cash AND how it happened
    public void RecordChange(Money amount, Reason reason, int eid)
    {
        today.RecordChange((int)amount, reason, eid);
    }
};

} // end ns
