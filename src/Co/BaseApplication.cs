using UnityEngine;

namespace Co
{
	/// <summary>
	/// The application's root behaviour; popups are put on its MainCanvas.
	/// </summary>
	public class BaseApplication : MonoBehaviour
	{
		private static BaseApplication mInstance;
		public GameObject MainCanvas;

		public static BaseApplication GetInstance()
		{
			return mInstance;
		}

		private void Awake()
		{
			mInstance = this;
		}
	}
}
