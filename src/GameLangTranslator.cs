/// <summary>
/// Which characters the game's font can show in a name, and the plain form of those it can show
/// another way (full-width letters and digits).
/// </summary>
public class GameLangTranslator
{
	/// <summary>CJK ideographs, and with allowSymbol the underscore.</summary>
	public static bool available(char c, bool allowSymbol)
	{
		return (c >= '\u4e00' && c <= '\u9fff') || (allowSymbol && c == '_');
	}

	/// <summary>The half-width form of a full-width letter or digit; '\0' for anything else.</summary>
	public static char translate(char c)
	{
		if ((c >= '\uff10' && c <= '\uff19') || (c >= '\uff21' && c <= '\uff3a') || (c >= '\uff41' && c <= '\uff5a'))
		{
			return (char)(c - 0xfee0);
		}
		return (char)0;
	}
}
