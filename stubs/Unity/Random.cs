// Stand-in for Unity's UnityEngine.Random: seeded pseudo-random numbers (System.Random).
namespace UnityEngine
{
	public static class Random
	{
		static System.Random random = new System.Random();

		public static void InitState(int seed) { random = new System.Random(seed); }

		// min included, max excluded
		public static int Range(int min, int max) { return random.Next(min, max); }
	}
}
