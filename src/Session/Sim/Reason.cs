/*
 * Finance categories for revenues and expenses. The values are implicit, so reordering the members
 * changes the number of each category.
 */
namespace Game.Session.Sim
{
    public enum Reason
    {
        RentIncome,
        Unused,
        OtherOneTimeRevenue,
        OtherOpx,
        BuildCost,
        Utilities,
        OtherOneTimeExpense,
        LoanPayments,
        Renovations,
        HotelRevenues,
        EventRevenues,
        EventBookingExpense,
        kDebugAdd,
        kDebugRemove
    }
}
