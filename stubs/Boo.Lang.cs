// Stand-in for the Boo.Lang runtime, which NuGet does not serve: only the operator the scripts call.
namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		public static string op_Addition(string lhs, object rhs) { return lhs + rhs; }
	}
}
