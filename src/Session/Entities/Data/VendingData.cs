/*
 * Saved state of a vending machine (layoutname is legacy, moved to the layout switcher), and the
 * index of the next vending layout handed out.
 */
namespace Game.Session.Entities.Data
{
    public class VendingData
    {
        public static int vendingindex;

        public string layoutname;
    }
}
