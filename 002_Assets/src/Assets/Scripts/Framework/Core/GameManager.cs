// Google Play Games; behind it a stand-in where the player is never signed in,
// so there is no achievement screen to show and nothing to unlock.
public class GameManager : Singleton<GameManager>
{
	public bool Authenticated { get; private set; }
	public bool Authenticating { get; private set; }

	public void Init()
	{
	}

	// The sign-in fails at once.
	public void SignIn()
	{
		Authenticating = false;
		Authenticated = false;
	}

	public void SignOut()
	{
		Authenticated = false;
	}

	public void ShowAchievementsUI()
	{
	}

	public void UnlockAchievement(string id)
	{
	}
}
