// Int constants the game switches on or compares with ints.

// SaveManager.saveMode results; LOAD is what SaveManager.Load sets on success.
public static class SaveMode
{
	public const int BAD_TRY = 1;
	public const int LOAD = 2;
	public const int ERROR = 3;
	public const int NOFREE = 4;
}

public static class ChallengeTypes
{
	// The tutorial dummy is the one level without a challenge.
	public const int NONE = (int)CHALLENGES.C0_Tutorial;
}
