namespace WVisualization
{
	/// <summary>
	/// Marks a condition under which an animation is created (a trigger name, a float value, …).
	/// </summary>
	public interface IAnimationCreateCondition
	{
	}
}
