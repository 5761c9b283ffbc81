// Stand-in for the maker's framework: what the game's ad wrapper offers.
namespace kairo.unity.system.tapjoy.ui
{
	public interface ITapjoy
	{
		bool ShowMovie();
		bool ShowOffers();
		void CallBalance();
		int GetBalance();
		void AddBalance(int add);
		void SubBalance(int sub);
	}
}
