// Stand-in for the Unity engine: objects, GameObject and its components.
namespace UnityEngine
{
	public class Object
	{
		private bool mDestroyed;

		/// <summary>
		/// Marks the object destroyed at once in this stub, whereas Unity delays the actual
		/// destruction until after the current frame's update loop.
		/// </summary>
		public static void Destroy(Object obj) {
			if ((object)obj != null) {
				obj.mDestroyed = true;
			}
		}

		/* a destroyed object equals null, as in Unity */
		public override bool Equals(object other) {
			return other == null ? mDestroyed : base.Equals(other);
		}

		public override int GetHashCode() {
			return base.GetHashCode();
		}

		public static bool operator ==(Object a, Object b) {
			bool aNull = (object)a == null || a.mDestroyed;
			bool bNull = (object)b == null || b.mDestroyed;
			return (aNull || bNull) ? aNull && bNull : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) {
			return !(a == b);
		}
	}

	public class GameObject : Object
	{
		public string name;

		public GameObject(string name) {
			this.name = name;
		}

		public T AddComponent<T>() where T : Component, new() {
			T component = new T();
			component.gameObject = this;
			return component;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
	}

	public class TextAsset : Object
	{
		public byte[] bytes { get; internal set; }
		public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
	}

	public class Texture2D : Object
	{
	}
}
