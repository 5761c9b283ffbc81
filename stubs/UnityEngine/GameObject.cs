// Stand-in for the engine: a named object of the scene carrying components.
using System.Collections.Generic;

namespace UnityEngine
{
	public class GameObject
	{
		public static readonly List<GameObject> scene_ = new List<GameObject>();
		public string name;
		public readonly List<MonoBehaviour> components_ = new List<MonoBehaviour>();

		public GameObject(string name)
		{
			this.name = name;
			scene_.Add(this);
		}

		public T AddComponent<T>() where T : MonoBehaviour, new()
		{
			T c = new T();
			c.gameObject = this;
			components_.Add(c);
			return c;
		}

		public T GetComponent<T>() where T : MonoBehaviour
		{
			foreach (MonoBehaviour c in components_)
			{
				if (c is T t) return t;
			}
			return null;
		}

		public static GameObject Find(string name)
		{
			// Matches the exact name only, and the first object created wins; Unity also accepts
			// hierarchy paths and skips inactive objects.
			return scene_.Find(o => o.name == name);
		}
	}
}
