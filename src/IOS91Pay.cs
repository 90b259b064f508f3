/// <summary>
/// Placeholder of the iOS 91 store's sign-in: this Android build has no 91 account.
/// </summary>
public class IOS91Pay
{
	public static bool isLogined()
	{
		return false;
	}

	public static void login()
	{
	}
}
