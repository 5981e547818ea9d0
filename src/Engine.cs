using UnityEngine;

namespace ZalvaNo
{
	/*
	 * Engine : root of the framework
	 * owns the GameObject that the framework's components live on
	 */
	public class Engine
	{
		private static Engine the_instance;
		public static Engine Instance {
			get {
				if (null == the_instance) {
					the_instance = new Engine();
				}
				return the_instance;
			}
		}

		private GameObject mGameObject;

		private bool mInitialed;
		public bool IsInitialed { get { return mInitialed; } }

		public void Init() {
			mGameObject = new GameObject("Engine");
			mInitialed = true;
		}

		public GameObject GetGameObject() {
			return mGameObject;
		}
	}
}
