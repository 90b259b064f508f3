/// <summary>
/// Helpers of the progress bars.
/// </summary>
public class GuiProgressBar
{
	/// <summary>cur / max as a fraction, 0 when max is not positive.</summary>
	public static float safeDiv(int cur, int max)
	{
		return max > 0 ? (float)cur / max : 0f;
	}
}
