// Stand-in for the Unity engine: Application, NetworkReachability and Debug.
namespace UnityEngine
{
	public enum NetworkReachability
	{
		NotReachable,
		ReachableViaCarrierDataNetwork,
		ReachableViaLocalAreaNetwork
	}

	public static class Application
	{
		/* settable in the stand-in */
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

		/* prints the call that a WebGL page would get */
		public static void ExternalCall(string functionName, params object[] args) {
			System.Console.WriteLine("ExternalCall " + functionName + "(" + string.Join(", ", args) + ")");
		}
	}

	public static class Debug
	{
		public static void LogError(object message) {
			System.Console.Error.WriteLine(message);
		}

		public static void LogErrorFormat(string format, params object[] args) {
			LogError(string.Format(format, args));
		}
	}
}
