// Stand-in for the maker's framework: one of the maker's apps in the cross-promotion list.
namespace kairo.unity.system.appli
{
	public class GameAppli
	{
		public int Pid;
		public string AndPkg;
		public string Name;
	}
}
