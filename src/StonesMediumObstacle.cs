/// <summary>
/// Medium stones reuse everything from large stones, including price and reward.
/// </summary>
public class StonesMediumObstacle : StonesBigObstacle {
}
