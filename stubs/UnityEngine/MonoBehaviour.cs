// Stand-in for the engine: a component script; the host's player loop calls its Awake, Start and Update.
namespace UnityEngine
{
	public class MonoBehaviour
	{
		public GameObject gameObject;
	}
}
