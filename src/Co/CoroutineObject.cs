using UnityEngine;

namespace Co
{
	/// <summary>
	/// Runs the coroutines that must outlive a popup; it makes its own GameObject when there is none.
	/// </summary>
	public class CoroutineObject : MonoBehaviour
	{
		private static CoroutineObject mInstance;

		public static CoroutineObject GetInstance()
		{
			if (mInstance == null)
				new GameObject("CoroutineObject").AddComponent<CoroutineObject>();
			return mInstance;
		}

		private void Awake()
		{
			mInstance = this;
		}
	}
}
