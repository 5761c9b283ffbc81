// Stand-in for the maker's Java layer: java.lang.Runnable.
namespace java.lang
{
	public interface JRunnable
	{
		void Run();
	}
}
