/*
 * Builds localization keys from a token type's lowercased enum name and resolves them through
 * Services.Loc as a plain label, a pluralized count or a count with an icon. All three methods
 * share one static StringBuilder, so each one appends its key and takes it out with
 * ToStringAndReset within the same call.
 */
using System.Text;
using Game.Util;

namespace Game.Session.Sim
{

public static class TokenUtil
{
    private static StringBuilder _sb = new StringBuilder();

    public static string GetTokenLoc (TokenType type)
    {
        _sb.Append("ui.token.");
        _sb.Append(type.ToString().ToLowerInvariant());
        return Services.Loc.Get(_sb.ToStringAndReset());
    }

    public static string GetTokenNumLoc (TokenType type, int qty, bool prependPlus)
    {
        _sb.Append("ui.token.");
        _sb.Append(type.ToString().ToLowerInvariant());
        _sb.Append(".num");
        string numstr = Services.Loc.FormatNumber(qty);
        // For example, qty 3 with prependPlus gives "+3", while 0 or -2 keeps the plain formatted
        // number.
        string num = (qty > 0 && prependPlus) ? "+" + numstr : numstr;
        return Services.Loc.GetPluralized(_sb.ToStringAndReset(), qty, "num", num);
    }

    public static string GetTokenNumWithIcon (TokenType type, int qty)
    {
        _sb.Append("ui.withicon.");
        _sb.Append(type.ToString().ToLowerInvariant());
        return Services.Loc.Get(_sb.ToStringAndReset(), "x", qty);
    }
}

} // end ns
