using UnityEngine;

namespace Beldera.Common
{
	public static class ApplicationUtil
	{
		/// <summary>
		/// The platform the build targets: the store its links lead to.
		/// </summary>
		public static RuntimePlatform TargetPlatform
		{
			get { return Application.platform; }
		}
	}
}
