/*
 * Plain data holders describing how an animation is started: a condition (a trigger name or a
 * float value), a layer, a state hash and a delay.
 */
namespace WVisualization
{
	public class AnimationCreateTriggerCondition : IAnimationCreateCondition
	{
		public string TriggerName = string.Empty;
	}

	public class AnimationCreateFloatCondition : IAnimationCreateCondition
	{
		public float FloatValue = 0f;
	}

	public class AnimationCreateInfo<T> where T : IAnimationCreateCondition
	{
		public static AnimationCreateInfo<T> Empty = new AnimationCreateInfo<T>();

		public T Condition;
		public int LayerIndex = 0;
		public int StateFullNameHash;
		public float Delay;
	}
}
