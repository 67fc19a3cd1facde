/*
 * Guide gate that passes only when every listed condition passes, stopping at the first failure;
 * an empty list passes.
 */
namespace Beldera.Guide
{
	[System.Serializable]
	public class MultiCondition : GuideCondition
	{
		public GuideCondition[] conditions;

		public override bool Result()
		{
			for (int i = 0; i < conditions.Length; i++)
			{
				if (!conditions[i].Result())
					return false;
			}
			return true;
		}
	}
}
