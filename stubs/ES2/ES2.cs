// Stand-in for Easy Save 2 (ES2): the static entry class; the game only sets useDevStage (editor builds).
public static class ES2
{
	public static bool useDevStage;
}
