// Stand-in for the Unity engine: MonoBehaviour and its coroutines, run by the host's frames.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class MonoBehaviour : Component
	{
		private static List<IEnumerator> the_routines = new List<IEnumerator>();

		/* runs the routine at once up to its first yield */
		public void StartCoroutine(IEnumerator routine) {
			if (Step(routine)) {
				the_routines.Add(routine);
			}
		}

		/* stand-in only: the host's player loop calls it once a frame */
		public static void RunFrame() {
			foreach (IEnumerator routine in the_routines.ToArray()) {
				// a yielded WWW holds its routine until done; the stand-in's AsyncOperations finish at once
				if (routine.Current is WWW && !((WWW)routine.Current).isDone) {
					continue;
				}
				if (!Step(routine)) {
					the_routines.Remove(routine);
				}
			}
		}

		/* a routine that throws is logged and stopped */
		private static bool Step(IEnumerator routine) {
			try {
				return routine.MoveNext();
			} catch (System.Exception e) {
				Debug.LogError(e);
				return false;
			}
		}
	}
}
