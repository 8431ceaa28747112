// Stand-in for the maker's utility library (TorvaRio.Debug), which no registry serves:
// only the members this library calls.
namespace TorvaRio.Debug
{
	public interface ILogger
	{
	}

	public static class Dbg
	{
		class NamedLogger : ILogger
		{
			public string Name;
		}

		public static ILogger GetLogger(string name)
		{
			return new NamedLogger { Name = name };
		}
	}
}
