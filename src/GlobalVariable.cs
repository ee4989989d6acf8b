/// <summary>
/// State shared between the run's scripts.
/// </summary>
public class GlobalVariable {

	public static float angle;      // the steering wheel's angle in degrees

	public static bool isFailed;
	public static bool isPause;
}
