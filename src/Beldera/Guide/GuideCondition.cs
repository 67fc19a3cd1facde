/*
 * Base for guide step gates: each subclass's Result decides whether a waiting step may show.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Beldera.Guide
{
	public abstract class GuideCondition : MonoBehaviour
	{
		public abstract bool Result();
	}
}
